using UnityEngine;
using System;
using UnityEngine.Audio;


/// <summary>
/// Place for any generic helper functions and utilities
/// </summary>
public class HelperFunctions : MonoBehaviour 
{
	public enum MixerGroup
	{
		AudioGroup_SFX,
		AudioGroup_Music,
	};

	/// <summary>
	/// Creates an audio source effect we can use with a sound pool
	/// </summary>
	/// <returns>The audio source.</returns>
	/// <param name="gameObj">Game object.</param>
	public static AudioSource CreateAudioSource(GameObject gameObj, MixerGroup group)
	{
		// Load in the sound effects for more responsive sound
		AudioSource audioSource = gameObj.AddComponent<AudioSource>();

		// Without a GameMaster the source gets no mixer group. Any group other than SFX is routed
		// to music.
		if(GameMaster.instance)
		{
			// Look for the audio group
			if(group == MixerGroup.AudioGroup_SFX)
			{
				audioSource.outputAudioMixerGroup = GameMaster.instance.MixerSFXGroup;
			}
			else
			{
				// Music
				audioSource.outputAudioMixerGroup = GameMaster.instance.MixerMusicGroup;
			}
		}
		return audioSource;
	}

	/// <summary>
	/// The integer Random.Range excludes its upper bound, so every index is valid; an empty array
	/// throws.
	/// </summary>
	public static void PlayRandomSound(AudioSource audioSource, AudioClip[] clipArray )
	{
		// Make sure we have an object here
		if(audioSource)
		{	
			// Need an intgral value so cast
			int clipIndex = UnityEngine.Random.Range
				(0, clipArray.Length );
			
			// Play in the audio source
			audioSource.PlayOneShot(clipArray[clipIndex]);
		}
	}

	// Standardised way of composing a time string across the game
	public static string ComposeTimeString(float time)
	{
		// Convert seconds to minutes and seconds
		int seconds = Mathf.FloorToInt(time);
		// 125.7 s gives "02:05", and minutes above 99 print in full.
		int minutes = seconds / 60;
		int remainingSec = seconds % 60;
		return string.Format("{0:00}:{1:00}", minutes, remainingSec);
	}

	/// <summary>
	/// Convert seconds to a 0-maxScore number
	/// 
	/// result can readily be rounde to an integer
	/// </summary>
	/// <returns>score</returns>
	/// <param name="time">Time in s.</param>
	/// <param name="maxTime">Max time.</param>
	/// <param name="maxScore">Max score.</param>
	public static int TimeToScore(float time, int maxTime, int maxScore)
	{
		// Need to beat NinjaTime
		if( time < maxTime)
		{
			// maxScore should always multiply by over 1 time ratio
			float timeScore = ((1.0f - (time/maxTime)) * maxScore);
			// The falloff is linear: 30 s against maxTime 60 and maxScore 10 gives 5, 0 s gives
			// maxScore, and maxTime or longer gives 0.
			return Mathf.FloorToInt(timeScore);
		}
		return 0;
	}
}
