using UnityEngine;

public class HUDRipple : MonoBehaviour {

	// The Hud Finger to catch events
	public HUDFinger TheFinger;
	
	// Called by an animation event not by anything else!
	public void StartRipple()
	{
		// Animation events reach only the animated object's scripts, so this relays the event to
		// the finger.
		TheFinger.StartRipple();
	}
}
