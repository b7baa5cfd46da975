using UnityEngine;

public class HUDFinger : MonoBehaviour
{
	public Transform RippleMesh;	// the ripple animation
	public Animator AnimComp;		// the animation component
	
	public float RippleTime = 2.0f;	// animation time in seconds
	public float RippleScale = 2.0f; // How far the ripple grows
	private float RippleTimer;
	private Material RippleShader;

	// Use this for initialization
	void Start () 
	{
		// make sure that we always start off zero
		RippleTimer = 0.0f;

		// Ugly, but store the ripple shader/material so we can change color as it fades
		MeshRenderer mr = RippleMesh.GetComponent<MeshRenderer>();
		// The shared material is changed in place, so the fade also shows on other renderers that
		// use it.
		RippleShader = mr.sharedMaterial;
	}
	
	// Update is called once per frame
	void Update () 
	{
		// Do the animation man
		if(RippleTimer > 0.0f)
		{
			// Scale are percent left to circle, so scale shrinks at end
			float progress = RippleTimer/RippleTime;

			// The ripple grows while it fades: with RippleTime 2 and 0.5 s left, progress is 0.25,
			// giving scale 1.5 at RippleScale 2 and alpha 0.25.
			float rippleScale = RippleScale * (1.0f - progress);
			RippleMesh.localScale = new Vector3(rippleScale, rippleScale, rippleScale);

			RippleTimer -= Time.deltaTime;

			if(RippleTimer <= 0.0f ) 
			{
				// The last frame has alpha 0, so the ripple ends invisible.
				progress = 0.0f;
			}

			RippleShader.SetColor( "_Color", new Color(1.0f, 1.0f, 1.0f, progress) );
		}
	}
	
	/// <summary>
	/// Called by the UI Controller
	/// </summary>
	/// <param name="mode">Mode.</param>
	public void SetMode(int mode)
	{
		// This is cleared on every call; modes other than 0 and 1 change nothing else.
		AnimComp.SetBool("FinishedHold", false);
		// Just accept the hi index. Not foolproof
		if(mode == 0)
		{
			AnimComp.SetBool("HoldDown", true);
		}
		else if ( mode == 1)
		{
			// This is the complete 
			AnimComp.SetBool("HoldDown", false);
		}
	}
	
	/// <summary>
	/// Called by an animation event not by anything else!
	/// </summary>
	public void FinishedHold()
	{
		AnimComp.SetBool("FinishedHold", true);

	}	

	/// <summary>
	/// Called by an animation event to start the ripple animation
	/// </summary>
	public void StartRipple()
	{
		RippleTimer = RippleTime;
	}
}
