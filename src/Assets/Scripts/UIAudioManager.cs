/*
 * Plays short interface sounds through one AudioSource owned by whichever instance last ran Awake.
 * The static PlayUIAudio does nothing when no instance exists. PlaySound needs Start to have
 * created the source first.
 */
using UnityEngine;

public class UIAudioManager : MonoBehaviour 
{
	public enum UISound
	{
		Soft,
		Hard,
		Back,
		Expand,
		Begin
	}

	private static UIAudioManager _instance;
	public static UIAudioManager instance
	{
		get
		{
			return(_instance);
		}
	}
	
	public AudioClip 	SFXSoft;
	public AudioClip 	SFXHard;
	public AudioClip	SFXBack;
	public AudioClip	SFXExpand;
	public AudioClip	SFXBegin;

	private AudioSource Source;

	void Awake()
	{
		_instance = this;
	}
		
	// Use this for initialization
	void Start () 
	{
		Source = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		// Ignoring listener pause keeps menu sounds audible while the game's audio listener is
		// paused.
		Source.ignoreListenerPause = true;
	}


	public static void PlayUIAudio(UISound soundID)
	{
		if(instance)
		{
			instance.PlaySound(soundID);
		}
	}
	
	public void PlaySound(UISound soundID)
	{
		Source.outputAudioMixerGroup = GameMaster.instance.MixerSFXGroup;
	
		switch(soundID)
		{
			case UISound.Soft:
				Source.PlayOneShot(SFXSoft);
				break;
				
			case UISound.Hard:
				Source.PlayOneShot(SFXHard);
				break;
				
			case UISound.Back:
				Source.PlayOneShot(SFXBack);
				break;			
				
			case UISound.Expand:
				Source.PlayOneShot(SFXExpand);
				break;
				
			case UISound.Begin:
				Source.PlayOneShot(SFXBegin);
				break;
		}
	}
}
