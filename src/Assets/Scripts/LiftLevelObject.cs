/*
 * Moves an object along its local up axis by LiftHeight, reversing direction after each trip, and
 * plays start, loop and end sounds. StartLift fixes the start and target positions. Update
 * interpolates between them over 1/MoveSpeed seconds and flips the direction on arrival. With
 * Returning set, a player-triggered trip schedules a timed second call that sends the lift back.
 */
using UnityEngine;

public class LiftLevelObject : MonoBehaviour
{
    public float LiftHeight = 4.0f;
    public float MoveSpeed = 0.5f;

    public bool Returning = false;
    public float ReturnTime = 2.0f;

    public bool OneShot = false;

    public AudioClip SFXLiftStart;
    public AudioClip SFXLiftLoop;
    public AudioClip SFXLiftEnd;

    private Vector3 TargetPos;
    private Vector3 StartMovePos;
    private float Moving = 0.0f;
    private bool Direction = false;
    /// <summary>
    /// Counts every started trip, timed returns included; with OneShot set, any call after the
    /// first returns early, the timed return as well.
    /// </summary>
    private int TriggeredCount = 0;
    private float ReturnTimer;

    private AudioSource LiftStartEndSFX;
    private AudioSource LiftLoopSFX;

    void Awake()
    {
        LiftStartEndSFX = HelperFunctions.CreateAudioSource(this.gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
        LiftLoopSFX = HelperFunctions.CreateAudioSource(this.gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
        LiftLoopSFX.clip = SFXLiftLoop;
        LiftLoopSFX.loop = true;
    }

    public void StartLift(bool playerTriggered)
    {
        if (OneShot && TriggeredCount > 0) return;

        LiftStartEndSFX.PlayOneShot(SFXLiftStart);
        LiftLoopSFX.Play();

        StartMovePos = transform.localPosition;

        if (Direction)
            TargetPos = StartMovePos + (-transform.up * LiftHeight);
        else
            TargetPos = StartMovePos + (transform.up * LiftHeight);

        if (playerTriggered && Returning)
        {
            // Covers the trip plus the wait: with MoveSpeed 0.5 and ReturnTime 2, the return
            // starts 2 + 2 = 4 seconds after the trigger, which is 2 seconds after arrival.
            ReturnTimer = ReturnTime + 1.0f / MoveSpeed;
        }

        ++TriggeredCount;
        Moving = 1.0f;
    }

    public bool IsMoving()
    {
        return Moving > 0.0f;
    }
	
    void Update()
    {
        if (Moving > 0.0f)
        {
            float change = MoveSpeed * Time.deltaTime;
            Moving -= change;
            
            if (Moving > 0.0f)
            {
                // Moving counts down from 1 to 0, so the lerp runs from StartMovePos towards
                // TargetPos.
                transform.localPosition = Vector3.Lerp(TargetPos, StartMovePos, Moving);
            }
            else
            {
                Direction = !Direction;
                Moving = 0.0f;
                transform.localPosition = TargetPos;
                LiftStartEndSFX.PlayOneShot(SFXLiftEnd);
                LiftLoopSFX.Stop();
            }
        }

        if (ReturnTimer > 0.0f)
        {
            ReturnTimer -= Time.deltaTime;
            if (ReturnTimer <= 0.0f)
                StartLift(false);
        }
    }
}
