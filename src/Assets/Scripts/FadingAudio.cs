/*
 * Fades a clip in or out. PlaySound and StopSound only set a target volume of 1 or 0. Update ramps
 * the volume toward that target, starting playback when fading in, and pausing a looping clip or
 * stopping a one-shot clip once silence is reached.
 */
using UnityEngine.Assertions;
using UnityEngine;

public class FadingAudio : MonoBehaviour {
	public AudioClip TheAudioClip;
	float TargetVolume = 1.0f;
	public float FadeInScalar = 2.0f;
	public float FadeOutScalar = 2.5f;
	public bool Looping = true;
	AudioSource TheAudioSource;
	float CurrentVolume = 0.0f;
	bool PlayingClip = false;

	public void PlaySound() {
		TargetVolume = 1.0f;
	}

	public void StopSound() {
		TargetVolume = 0.0f;
	}

	void Start() {
		TheAudioSource = HelperFunctions.CreateAudioSource (gameObject,HelperFunctions.MixerGroup.AudioGroup_SFX);
		TheAudioSource.clip = TheAudioClip;
		// A looping clip is started then paused so that later fades only need UnPause.
		if (Looping) {
			TheAudioSource.Play ();
			TheAudioSource.Pause ();
			TheAudioSource.loop = true;
		}
		CurrentVolume = 0.0f;
		// The object always starts silent, whatever the field's initial value.
		TargetVolume = 0.0f;
	}
		
	void Update () {
		// Exact equality is reliable because both ramps clamp CurrentVolume to the target.
		if (CurrentVolume != TargetVolume) {
			if (TargetVolume > CurrentVolume) {
				if (!PlayingClip) {
					if (Looping) {
						TheAudioSource.UnPause ();
					} else {
						TheAudioSource.Play ();
					}
					PlayingClip = true;
				}
				
				// With FadeInScalar 2, full volume takes 0.5 seconds; with FadeOutScalar 2.5,
				// silence takes 0.4 seconds.
				CurrentVolume += Time.deltaTime * FadeInScalar;
				TheAudioSource.volume = CurrentVolume;
				if (CurrentVolume >= TargetVolume) {
					CurrentVolume = TargetVolume;
					TheAudioSource.volume = TargetVolume;
				} 					
			} else {
				CurrentVolume -= Time.deltaTime * FadeOutScalar;
				TheAudioSource.volume = CurrentVolume;
				if (CurrentVolume <= TargetVolume) {
					CurrentVolume = TargetVolume;
					TheAudioSource.volume = TargetVolume;
					
					if (Looping) {
						TheAudioSource.Pause ();
					} else {
						TheAudioSource.Stop ();
					}
					PlayingClip = false;
				} 
			}
		}
	}
}
