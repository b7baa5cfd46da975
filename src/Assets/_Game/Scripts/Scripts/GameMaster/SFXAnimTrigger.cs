/*
 * Creates an audio source routed to the SFX mixer group in Awake, then plays a random clip from
 * SFXSounds at a given volume, or one clip picked by index.
 */
using UnityEngine;

public class SFXAnimTrigger : MonoBehaviour
{
	public AudioClip[] 	SFXSounds;
	AudioSource 		TheAudioSource;
	
	public void PlaySFX(float volume)
	{
		TheAudioSource.volume = volume;
		HelperFunctions.PlayRandomSound(TheAudioSource, SFXSounds);
	}
	
	public void PlayIndexedSFX(int index)
	{
		TheAudioSource.PlayOneShot(SFXSounds[index]);
	}
	
	void Awake()
	{
		TheAudioSource = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
	}
}
