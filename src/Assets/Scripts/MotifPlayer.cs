/*
 * Plays a random clip from SFXMofits through a music-group audio source at random intervals, and
 * lets other code trigger one at once.
 */
using UnityEngine;
using System;

public class MotifPlayer : MonoBehaviour
{
    public AudioClip[] SFXMofits;

    public float TimeBetweenMofits = 12.0f;
    public float RandomTimeBetweenMofits = 10.0f;

    private AudioSource SFXPlayer;
    private float Timer;
    public float Volume = 0.65f;

    void Awake()
    {
        Timer = GetRandomTime();
        SFXPlayer = HelperFunctions.CreateAudioSource(this.gameObject, HelperFunctions.MixerGroup.AudioGroup_Music);
        SFXPlayer.volume = Volume;
    }

    float GetRandomTime()
    {
        // Random.value lies in 0..1, so the defaults give a wait of 12 to 22 seconds.
        return TimeBetweenMofits + UnityEngine.Random.value * RandomTimeBetweenMofits;
    }
	
    void Update()
    {
        Timer -= Time.deltaTime;
        if (Timer <= 0.0f)
        {
            ForcePlayMotif(Volume);
            Timer = GetRandomTime();
        }
    }

    public void ForcePlayMotif(float vol)
    {
        // The int overload of Random.Range excludes its upper bound, so the result is always a
        // valid index.
        int sfx = UnityEngine.Random.Range(0, SFXMofits.Length);

        SFXPlayer.clip = SFXMofits[sfx];
        // The volume passed in stays on the source until the next call changes it.
        SFXPlayer.volume = vol;
        SFXPlayer.Play();
    }
}
