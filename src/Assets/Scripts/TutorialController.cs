/*
 * Shows and hides an animated finger hint, with matching info text, for each tutorial step. A
 * caller passes a step index to DoAction: steps 0, 2 and 4 show the finger with a localisation key
 * and a hold or turn mode, and steps 1, 3 and 5 hide it. The FingerOn flag lets the hide animation
 * play only after a show. Start must cache the Animation and HUDFinger components before the first
 * DoAction call.
 */
using UnityEngine;

public class TutorialController : MonoBehaviour 
{	
	public GameObject TheFinger;
	public AnimationClip ShowFingerAnim;
	public AnimationClip HideFingerAnim;

	private Animation AnimComp;
	private HUDFinger FingerComp;
	
	private bool FingerOn;
	private int  StepCounter;

	//Called from level script to inform hints that we are ready to move to the next step
	public void DoAction(int index)
	{
		// Only indexes 0 to 5 change what is shown; any other index just logs.
		StepCounter = index;
		
		if(StepCounter == 0)
		{
			//setup tutorial
			ShowFinger("TUT.TAPHOLD", true);
		}	
		else if(StepCounter == 1)
		{
			HideFinger();
		}
		else if(StepCounter == 2)
		{
			//setup tutorial
			if(ForceTouchPlugin.IsTracking())
			{
				// Step 2 uses the force-touch hint only while force tracking is active, otherwise
				// the plain tap-and-hold key.
				ShowFinger("TUT.3DTOUCH", true);
			}
			else
			{
				ShowFinger("TUT.TAPHOLD", true);
			}
		}		
		else if(StepCounter == 3)
		{
			HideFinger();
		}
		else if(StepCounter == 4)
		{
			//setup tutorial
			ShowFinger("TUT.TAPTURN", false);
		}
		else if(StepCounter == 5)
		{
			HideFinger();
		}

		Debug.Log("Tutorial Action" + StepCounter);
		
		StepCounter++;
	}
	
	private void ShowFinger(string message, bool hold)
	{
		AnimComp.clip = ShowFingerAnim;
		AnimComp.Play();
		
		TheFinger.SetActive(true);
		
		if(hold)
		{
			FingerComp.SetMode(0);
		}
		else
		{
			FingerComp.SetMode(1);
		}
		
		GameMaster master = GameMaster.instance;
		if(master)
		{
			master.ShowInfoText(message, false);
		}
		
		FingerOn = true;
	}
	
	private void HideFinger()
	{
		if(FingerOn)
		{
			AnimComp.clip = HideFingerAnim;
			AnimComp.Play();
			
			FingerOn = false;
		}
		
		GameMaster master = GameMaster.instance;
		if(master)
		{
			master.HideInfoText(false);
		}
	}

	void Start()
	{
		AnimComp = this.GetComponent<Animation>();
		FingerComp = this.GetComponent<HUDFinger>();
	}

	
	// Update is called once per frame
	void Update () 
	{
	
	}
}
