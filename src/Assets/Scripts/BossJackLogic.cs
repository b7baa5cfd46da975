using UnityEngine;

/// <summary>
/// Jack in the box boss.
/// Sits beside the JackBoss action, which calls JackBoxStart once the crank has been wound to its end
/// </summary>
public class BossJackLogic : MonoBehaviour
{
	public ActionLevelObject JackAnim;	// The jack springing out of the box
	public AudioClip SFXJackOut;		// Sound of the jack springing out

	AudioSource JackSFX;

	void Awake()
	{
		JackSFX = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
	}

	// The jack springs out
	public void JackBoxStart()
	{
		JackSFX.PlayOneShot(SFXJackOut);
		JackAnim.DoAction();
	}
}
