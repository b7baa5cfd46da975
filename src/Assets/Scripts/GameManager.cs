/*
 * Per-scene singleton that drives the camera, times the level, queues the next level load, tracks
 * objects that should stop characters, and forwards magnet requests to the FlyingMagnet component.
 * Awake sets the instance, fades the vignette in from its reset state, records the camera's
 * starting direction and starts theme music. With no GameMaster present, Start begins the level
 * itself. Camera moves run as a coroutine that any new target or offset replaces.
 */
using UnityEngine;
using System.Collections;

public class GameManager : MonoBehaviour
{
	public GameObject LevelObj;

	public bool StopCharacters;

	public Transform FlyingMagnet;

	GameObject CurrentInteractingObj;
	ActionLevelObject CurrentActionObj;
	Transform CurrentCameraTarget;
	public float CameraDist = 15.0f;

	// Level time
	float QueueLoadNextLevelTimer;
	float LevelTimer;
	bool LevelTimerOn;

	public float LevelCompleteTime;
	public float PreviousCompleteTime;
	public int AwardPoints;

	public float PressForce = 1.0f;
	public float CurrentVignettePower = 1.5f;

	Vector3 StartCameraDir;
	float CameraTransitionDuration = 2.5f;
	Vector3 CamVel = Vector3.zero;
	Vector3 TargetCameraPos;
	Coroutine CameraMove;

	AudioSource EditorMusic;

	public VignetteController Vignette;

	public static GameManager instance { get; private set; }

	/// <summary>
	/// Smooth-damps toward TargetCameraPos, using the duration as smooth time. It runs for three
	/// times that duration so the camera can settle. E.g. duration 2.5 runs for 7.5 seconds.
	/// </summary>
	IEnumerator CameraTransition()
	{
		float Timer = 0.0f;
		while ( Timer < CameraTransitionDuration * 3.0f )
		{
			Timer += Time.deltaTime;

			transform.position = Vector3.SmoothDamp( transform.position, TargetCameraPos, ref CamVel, CameraTransitionDuration );
			yield return null;
		}
	}

	// Update is called once per frame
	void Update()
	{
		// Queue up next level
		if ( QueueLoadNextLevelTimer > 0.0f && GameMaster.instance )
		{
			// Loads once the timer drops below zero, then clears it so it does not load again.
			QueueLoadNextLevelTimer -= Time.deltaTime;
			if ( QueueLoadNextLevelTimer < 0.0f )
			{
				GameMaster.instance.LoadNextLevel();
				QueueLoadNextLevelTimer = 0.0f;
			}
		}

		// Update time
		if ( LevelTimerOn )
		{
			LevelTimer += Time.deltaTime;

			if ( GameMaster.instance )
			{
				GameMaster.instance.UpdateLevelTime( LevelTimer );
			}
		}
	}

	public void StartLevelTimer()
	{
		LevelTimer = 0.0f;
		LevelTimerOn = true;
	}

	/// <summary>
	/// Passing true pauses the timer and false resumes it.
	/// </summary>
	public void PauseLevelTimer( bool OnOff )
	{
		LevelTimerOn = !OnOff;
	}

	/// <summary>
	/// Stops the timer and stores the completion time. For level indices above zero it saves the
	/// time, awards points from the previous and new times, and sets PendingUpgrade if the points
	/// raised the upgrade level.
	/// </summary>
	public void CaptureLevelTimer()
	{
		LevelCompleteTime = LevelTimer;
		LevelTimerOn = false;

		if ( GameMaster.instance && GameMaster.instance.GetCurrentLevelIndex() > 0 )
		{
			PreviousCompleteTime = GameMaster.instance.SaveCurrentLevelTime( LevelCompleteTime ); // Returns the previous time

			int PrevUpgradeLevel = GameMaster.instance.GetCurrentUpgradeLevel();
			AwardPoints = GameMaster.instance.CalculatePoints( PreviousCompleteTime, LevelCompleteTime );
			SaveLoad.instance.AddPoints( AwardPoints );
			int NewUpgradeLevel = GameMaster.instance.GetCurrentUpgradeLevel();

			if ( NewUpgradeLevel > PrevUpgradeLevel )
			{
				GameMaster.instance.PendingUpgrade = true;
			}
			else
			{
				GameMaster.instance.PendingUpgrade = false;
			}
		}

	}
	public void SetCameraTarget( Transform trans, float transDuration, bool force = false )
	{
		// Check first
		if ( CurrentCameraTarget != trans || force )
		{
			CurrentCameraTarget = trans;
			CameraTransitionDuration = transDuration;

			// Puts the camera CameraDist behind the target along its starting facing direction.
			TargetCameraPos = CurrentCameraTarget.position + -StartCameraDir * CameraDist;

			// Stops the running move so two coroutines never fight over the position.
			if ( CameraMove != null )
				StopCoroutine( CameraMove );
			CameraMove = StartCoroutine( CameraTransition() );
		}
	}

	public void SetCameraOffset( Vector3 offset, float transDuration )
	{
		CameraTransitionDuration = transDuration;

		// Relative to where the camera is now, not to its target.
		TargetCameraPos = transform.position + offset;	

		if ( CameraMove != null )
			StopCoroutine( CameraMove );
		CameraMove = StartCoroutine( CameraTransition() );
	}

	void Awake()
	{
		instance = this;

		// Get vignette
		Vignette = gameObject.GetComponentInChildren<VignetteController>();
		if ( Vignette )
		{
			Vignette.SetWash( 0.0f );
		}

		// Captured once, so all later targets keep this viewing angle.
		StartCameraDir = transform.localRotation * Vector3.forward;

		// Check if camera target is set up
		if ( CurrentCameraTarget != null )
		{
			SetCameraTarget( CurrentCameraTarget, 1.0f, true );
		}

		// Check theme
		LevelManager LevelInfo = LevelObj.GetComponent<LevelManager>();
		if ( LevelInfo && LevelInfo.Theme.ThemeMusic && GameMaster.instance )
		{
			if ( LevelInfo.PlayThemeMusic )
			{
				GameMaster.instance.PlayThemeMusic( LevelInfo.Theme.ThemeMusic );
			}
			else
			{
				GameMaster.instance.StopThemeMusic();
			}
		}
	}

	// Use this for initialization
	void Start()
	{
		// Scene running from standalone, kick it off here
		if ( GameMaster.instance == null )
		{
			StartTheLevel();
		}

	}

	public void SetCurrentInteractingObject( GameObject obj )
	{
		CurrentInteractingObj = obj;
	}

	/// <summary>
	/// Clears only if obj is still current, so a late notice from an older object leaves the newer
	/// one set.
	/// </summary>
	public void InteractingObjectStoppedMoving( GameObject obj )
	{
		if ( CurrentInteractingObj == obj )
		{
			SetCurrentInteractingObject( null );
		}
	}

	public InteractLevelObject GetCurrentMovingObject()
	{
		if ( CurrentInteractingObj )
		{
			return CurrentInteractingObj.GetComponent<InteractLevelObject>();
		}

		return null;
	}

	public bool IsInteracting()
	{
		if ( CurrentInteractingObj )
		{
			InteractLevelObject info = CurrentInteractingObj.GetComponent<InteractLevelObject>();
			if ( info )
			{
				return info.Moving();
			}
		}

		return false;
	}

	/// <summary>
	/// True while an interacting object is moving or an action object is set. StopCharacters also
	/// counts unless IgnorePressed is true.
	/// </summary>
	public bool ShouldStopAllCharacters( bool IgnorePressed )
	{
		if ( IsInteracting() )
		{
			return true;
		}

		if ( !IgnorePressed && StopCharacters )
		{
			return true;
		}

		if (CurrentActionObj != null )
		{
			return true;
		}

		return false;
	}
	
	/// <summary>
	/// The same checks as ShouldStopAllCharacters, without StopCharacters.
	/// </summary>
	public bool AllowUnPauseOnForceTouch()
	{
		if ( IsInteracting() )
		{
			return false;
		}
		
		if ( CurrentActionObj != null )
		{
			return false;
		}
		
		return true;
	}

	public void SetCurrentActionObject( ActionLevelObject obj )
	{
		CurrentActionObj = obj;
	}

	public bool DropOffWithFlyingMagnet( PlayerScript player )
	{
		if ( FlyingMagnet )
		{
			return FlyingMagnet.GetComponent<FlyingMagnet>().DropOffWithFlyingMagnet( player );
		}
		return false;
	}

	public void ExitWithFlyingMagnet( PlayerScript player )
	{
		if ( FlyingMagnet )
		{
			FlyingMagnet.GetComponent<FlyingMagnet>().ExitWithFlyingMagnet( player );
		}
	}

	/// <summary>
	/// Gives the fade one second before Update loads the next level. This needs a GameMaster;
	/// without one the load never happens.
	/// </summary>
	public void FadeAndLoadNextLevel()
	{
		Vignette.FadeToBlack();

		QueueLoadNextLevelTimer = 1.0f;
	}

	public void StartTheLevel()
	{
		LevelManager LevelInfo = LevelObj.GetComponent<LevelManager>();
		LevelInfo.StartPlayers();
		
		if ( Vignette )
		{
			Vignette.FadeFromWash();
		}
	}

	public void PlayMofit()
	{
		MotifPlayer Player = gameObject.GetComponent<MotifPlayer>();
		if ( Player )
		{
			Player.ForcePlayMotif( 2.0f );
		}
	}
}
