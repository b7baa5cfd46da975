using UnityEngine;

/// <summary>
/// A level trigger. Button, DualStateSwitch and PressurePad fire ActionLevelObject actions through
/// CharacterReached/CharacterRemoved. LoadNextLevel and ShowResults react only to OnTriggerEnter.
/// </summary>
public class TriggerLevelObject : MonoBehaviour 
{
	public enum TriggerType
	{
		Button,
		DualStateSwitch,
		PressurePad,
		LoadNextLevel,
		ShowResults
	}

	public enum ReverseAction
	{
		DontApply,
		ForceReverse,
		ForceNoReverse
	}
	
	public TriggerType Type;
	public ActionLevelObject ActivateWhenTurnedOn;
	public ActionLevelObject ActivateWhenTurnedOff;
	public ReverseAction ForceReverseAction;
	public bool OffIsOnActionInReverse = true;
	public bool OneShot = true;
	public int ActivateTriggerCount = 1;
	public int ActionIndex;
	public float ButtonTimer;
	public GameObject ButtonMesh;
	public AudioClip SFXWhenTrigged;
	
	private int 		CharacterReachCounter;
	private int 		ActivateCounter;
	private bool 		isOn;
	private float 		CountdownTimer;
	private AudioSource OneShotSFX;

	//Called from TriggerArea
	//They have already checked the collider is a player
	public void CharacterReached(PlayerScript player)
	{
		//We need to make sure the player is in line vector-wise with the button as well
		if(IsOnButton(player))
		{
			// CharacterReachCounter tracks players currently on the trigger. ActivateCounter only
			// ever grows, so with ActivateTriggerCount = 3 the third contact is the first to turn
			// it on.
			CharacterReachCounter+= 1;
			ActivateCounter+= 1;
			
			//contact with button will toggle
			if(Type == TriggerType.Button)
			{
				if(ActivateCounter >= ActivateTriggerCount)
				{
					TurnOn();
				}
			}
			else if(Type == TriggerType.DualStateSwitch)
			{
				// A switch ignores ActivateTriggerCount and flips state on every contact.
				if(isOn)
				{
					TurnOff();
				}
				else
				{
					TurnOn();
				}
			}
			else if(Type == TriggerType.PressurePad)
			{
				if(ActivateCounter >= ActivateTriggerCount)
				{
					// Stepped back on: cancel the close countdown
					CountdownTimer = 0.0f;
					TurnOn();
				}
			}		
		}
	}
	
	
	//Called from TriggerArea
	//They have already checked the collider is a player
	public void CharacterRemoved(PlayerScript player)
	{
		//We need to make sure the player is in line vector-wise with the button as well		
		if(IsOnButton(player))
		{
			// Nothing stops this going negative. The pad test below uses <= 0, so a negative count
			// still starts the countdown.
			CharacterReachCounter-= 1;
			
			//contact with button will toggle
			if(Type == TriggerType.Button)
			{
				//do nothing
			}
			else if(Type == TriggerType.DualStateSwitch)
			{
				//do nothing
	
			}
			else if(Type == TriggerType.PressurePad)
			{
				//only kick off a close timer for the button if they're all off it
				if(CharacterReachCounter <= 0)
				{
					//Do it in 1/4 second
					CountdownTimer = 0.25f;
				}
			}			
		}
	}

	//Called when the player has been detected as touching the object
	//We cannot use the usual isTrigger to detect if the player reaches here
	//as due to shadow concerns the capsuleCollider doesn't exactly match the player mesh
	private bool IsOnButton(PlayerScript player)
	{
		//We need to make sure the player is in line vector-wise with the button as well
		if(ButtonMesh)
		{
			Vector3 toButton = transform.position - ButtonMesh.transform.position;
			toButton.Normalize();
			
			Vector3 toPlayer = transform.position - player.transform.position;
			toPlayer.Normalize();
			
			// Both vectors are normalised, so dot >= 0.8 means the player lies within about 37
			// degrees (acos 0.8) of the direction of ButtonMesh, as seen from this object. Without
			// a ButtonMesh every player counts.
			float dot = Vector3.Dot(toButton, toPlayer);
			
			if(dot < 0.8f)
			{
				return(false);
			}
		}

		return(true);
	}
	
	void Awake()
	{
		OneShotSFX = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
	}
	
	// Use this for initialization
	void Start () 
	{
		isOn = false;
	}
	
	// Update is called once per frame
	void Update () 
	{
		//Button timer
		if(isOn)
		{
			// The countdown only runs while on. TurnOn starts it from ButtonTimer, or the pad
			// starts it with 0.25 s when the last player steps off.
			if(CountdownTimer > 0.0f)
			{
				CountdownTimer -= Time.deltaTime;
				
				if(CountdownTimer <= 0.0f)
				{					
					TurnOff();
				}
			}
		}
	}
	
	private void TurnOn()
	{
		if(!isOn)
		{			
			//play a sound if we have one
			if(SFXWhenTrigged)
			{
				OneShotSFX.PlayOneShot(SFXWhenTrigged);
			}

			if(ActivateWhenTurnedOn != null)
			{
				//Do we want to force the reverse state, to always be on or off whenever someone steps on us, or leaves us?
				//This is a neater solution than setting a bool on the action class, which gets overwritten constantly by	
				//the state of the next button that hits it
				if(ForceReverseAction == ReverseAction.ForceNoReverse)
				{
					ActivateWhenTurnedOn.Reverse = false;
				}
				else if(ForceReverseAction == ReverseAction.ForceReverse)
				{
					ActivateWhenTurnedOn.Reverse = true;
				}
				
				ActivateWhenTurnedOn.DoAction(ActionIndex);	
			}
			
			
			// A Button that is not OneShot never sets isOn, so each qualifying contact fires the
			// on action again and TurnOff never runs for it.
			if((Type == TriggerType.Button) && (OneShot))
			{
				if(ButtonMesh)
				{
					ButtonMesh.SetActive(false);
				}
				
				isOn = true;
			}
			
			if(Type == TriggerType.DualStateSwitch || Type == TriggerType.PressurePad)
			{
				isOn = true;
			}
			
			if(ButtonTimer > 0.0f)
			{
				CountdownTimer = ButtonTimer;			
			}
		}
	}
	
	private void TurnOff()
	{
		if(isOn)
		{
			if(SFXWhenTrigged)
			{
				OneShotSFX.PlayOneShot(SFXWhenTrigged);
			}
			
			if(ActivateWhenTurnedOff != null)
			{
				if(OffIsOnActionInReverse)
				{
					ActivateWhenTurnedOff.DoActionInReverse();
				}
				else
				{
					ActivateWhenTurnedOff.DoAction(ActionIndex);
				}
				
			}
			else
			{
				// With no off action set, the on action is played in reverse instead.
				if(OffIsOnActionInReverse && ActivateWhenTurnedOn)
				{
					ActivateWhenTurnedOn.DoActionInReverse();
				}
			}
			
			isOn = false;
		}
	}
	
	
	//For checking winning hitting level points
	void OnTriggerEnter(Collider other) 
	{
		if(other.tag == "Player")
		{
			// This shares CharacterReachCounter with CharacterReached and never decrements it, so
			// the level load or results screen fires only on the first entry.
			CharacterReachCounter += 1;

			if(Type == TriggerType.LoadNextLevel)
			{
				if(CharacterReachCounter == 1)
				{
					GameManager.instance.FadeAndLoadNextLevel();
				}
			}			
			else if(Type == TriggerType.ShowResults)
			{
				if(CharacterReachCounter == 1)
				{
					if(ActivateWhenTurnedOn)
					{
						ActivateWhenTurnedOn.DoAction(0);
						
						//move the player into the lift with all the idle animations disabled
						PlayerScript player = other.GetComponent<PlayerScript>();
						if(player)
						{
							player.transform.parent = ActivateWhenTurnedOn.transform;
							player.PlayerExistingLevelWithoutMagnet();
						}
					}
					
					if(GameMaster.instance && GameMaster.instance.IsCurrentlLevelSavable())
					{							
						//we must save the timer now as the GameManager is about to be destroyed
						GameManager.instance.CaptureLevelTimer();
						GameMaster.instance.ShowResultsScreen();
					}
					
				}
			}
		}
	}
}
