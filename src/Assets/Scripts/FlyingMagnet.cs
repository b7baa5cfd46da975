/*
 * Flies a magnet that carries the player into a level (drop-off) and out of it (exit), driven by a
 * state machine that Update advances each frame. DropOffWithFlyingMagnet or ExitWithFlyingMagnet
 * picks the player and the starting state. Update then smooth-damps the magnet toward the current
 * state's target, runs that state's timer and animation, and calls back into the player. Waypoint
 * positions are cached once in Awake, so moving the waypoint transforms later has no effect.
 * Velocity is shared by every movement phase.
 */
using UnityEngine;

public class FlyingMagnet : MonoBehaviour
{
	enum MagnetState
	{
		Invalid,
		DropOffStart,
		DropOffEnd,
		Idle,
		WaitExitStart,
		ExitStart,
		ExitEnd,
	};
	/// <summary>
	/// Invalid means idle: Update does nothing until a public call sets a new state.
	/// </summary>
	MagnetState State;
	/// <summary>
	/// When set, this magnet only handles exits: it starts inactive and refuses drop-offs.
	/// </summary>
	public bool ExitOnly;

	public Transform AttachObj;
	public Transform DropStart;
	public Transform DropFinish;
	public Transform ExitStart;
	public Transform ExitFinish;

	public Animator Anim;
	public AudioClip SFXDropingOff;

	public float AttachTime = 2.0f;
	public float DropOffTime = 0.5f;
	public float ExitWaitTime = 1.0f;

	bool HasPickedUp;
	/// <summary>
	/// SmoothDamp velocity, carried over between phases rather than reset.
	/// </summary>
	Vector3 Velocity = Vector3.zero;

	public float SmoothTime = 0.3f;
	public float DistCheck = 0.005f;

	public float ChargeDownDist = 5.0f;
	bool ChargingDown;

	PlayerScript Player;
	float Timer;

	Vector3 DropStartPos;
	Vector3 DropFinishPos;
	Vector3 ExitStartPos;
	Vector3 ExitFinishPos;
	Vector3 PlayerStartPos;
	/// <summary>
	/// Squared threshold so HasReachedTarget can skip a square root.
	/// </summary>
	float DistCheckSq;

	AudioSource OneShotSFX;

	// Public Methods
	public bool DropOffWithFlyingMagnet( PlayerScript player )
	{
		if ( !ExitOnly )
		{
			Player = player;

			// Set us up
			PlayerStartPos = player.transform.position;

			transform.position = DropStartPos;

			Player.transform.position = transform.position;
			Player.transform.SetParent( AttachObj );

			State = MagnetState.DropOffStart;

			Player.SetOnMagnet();

			HasPickedUp = true;

			if ( DropStart )
			{
				OneShotSFX.clip = SFXDropingOff;
				OneShotSFX.Play();
			}

			return true;
		}

		return false;
	}

	/// <summary>
	/// Starts the exit sequence: the magnet waits ExitWaitTime at the exit start, flies to the
	/// player, waits AttachTime, then lifts off toward the exit finish.
	/// </summary>
	public void ExitWithFlyingMagnet( PlayerScript player )
	{
		if ( ExitOnly )
		{
			gameObject.SetActive( true );
		}

		Anim.SetInteger( "AnimState", 0 );
		HasPickedUp = false;

		Player = player;
		State = MagnetState.WaitExitStart;
		Timer = ExitWaitTime;
		
		// Set us up
		transform.position = ExitStartPos;
		transform.rotation = player.transform.rotation;
	}

	void Awake()
	{
		DistCheckSq = ( DistCheck * DistCheck );

		if ( DropStart )
		{
			DropStartPos = DropStart.position;
		}

		if ( DropFinish )
		{
			DropFinishPos = DropFinish.position;
		}

		if ( ExitStart )
		{
			ExitStartPos = ExitStart.position;
		}

		if ( ExitFinish )
		{
			ExitFinishPos = ExitFinish.position;
		}

		// Deactivating an ExitOnly magnet does not stop the rest of Awake, so the audio source is
		// still created.
		State = MagnetState.Invalid;

		// Turn off
		if ( ExitOnly )
		{
			gameObject.SetActive( false );
		}

		OneShotSFX = HelperFunctions.CreateAudioSource( gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX );
	}

	// Update is called once per frame
	void Update()
	{
		// Both public entry points set Player, so a magnet that was never called stays still.
		if ( Player == null )
		{
			return;
		}

		if ( State == MagnetState.Invalid )
		{
			return;
		}

		bool UpdatePos = false;
		Vector3 CurrentPosition = transform.position;
		Vector3 TargetPosition = Vector3.zero;
		switch ( State )
		{
			case MagnetState.DropOffStart:
				UpdatePos = true;
				TargetPosition = PlayerStartPos;
				break;

			case MagnetState.DropOffEnd:
				UpdatePos = true;
				TargetPosition = DropFinishPos;
				break;

			case MagnetState.ExitStart:
				UpdatePos = true;
				// Re-read every frame, so the magnet follows a player who is still moving.
				TargetPosition = Player.transform.position;
				break;

			case MagnetState.ExitEnd:
				UpdatePos = true;
				TargetPosition = ExitFinishPos;
				break;
		}

		bool HasReached = false;
		if ( UpdatePos )
		{
			transform.position = Vector3.SmoothDamp( CurrentPosition, TargetPosition, ref Velocity, SmoothTime );

			if ( HasReachedTarget( transform.position, TargetPosition ) )
			{
				HasReached = true;
			}
		}



		// Anim Ready
		switch ( State )
		{
			// On arrival, the first frame plays the drop animation and starts DropOffTime. Later
			// frames count it down, then release the player and fly to DropFinish. A DropOffTime
			// of zero or less leaves the magnet in this state.
			case MagnetState.DropOffStart:
				if ( HasReached )
				{
					if ( HasPickedUp )
					{
						Anim.SetInteger( "AnimState", 1 );
						if ( Player != null )
						{
							Player.MagnetDropOff();
						}
						HasPickedUp = false;
						Timer = DropOffTime;
					}
					else
					{
						if ( Timer > 0.0f )
						{
							Timer -= Time.deltaTime;
							if ( Timer <= 0.0f )
							{
								Anim.SetInteger( "AnimState", 0 );

								if ( Player != null )
								{
									Player.MagnetDropped();
								}

								State = MagnetState.DropOffEnd;
							}
						}
					}
				}
				break;

			case MagnetState.DropOffEnd:
				if ( HasReached )
				{
					State = MagnetState.Invalid;
					HasPickedUp = false;
				}
				break;

			case MagnetState.WaitExitStart:
				if ( Timer > 0.0f )
				{
					Timer -= Time.deltaTime;
					if ( Timer <= 0.0f )
					{
						State = MagnetState.ExitStart;
						Timer = 0.0f;
					}
				}
				break;

			// Phase one flies to the player and starts AttachTime. Phase two counts it down,
			// parents the player, and lifts off; savable levels show results at lift-off.
			case MagnetState.ExitStart:
				if ( HasPickedUp == false ) 
				{
					// Get to player
					if ( HasReached )
					{
						Anim.SetInteger( "AnimState", 1 );
						HasPickedUp = true;
						Timer = AttachTime;

						if ( Player != null )
						{
							Player.MagnetArrived();
						}
					}
				}
				else
				{
					// Wait till we pick up the player
					if ( Timer > 0.0f )
					{
						Timer -= Time.deltaTime;
						if ( Timer <= 0.0f )
						{
							// Lift off
							Player.transform.SetParent( AttachObj );

							State = MagnetState.ExitEnd;
							HasReached = false;

							Anim.SetInteger( "AnimState", 0 );

							if ( GameMaster.instance && GameMaster.instance.IsCurrentlLevelSavable() )
							{
								GameMaster.instance.ShowResultsScreen();
							}
						}
					}
				}
				break;

			case MagnetState.ExitEnd:
				// Non-savable levels move on only once the magnet reaches the exit finish.
				if ( HasReached )
				{
					if ( GameMaster.instance && !GameMaster.instance.IsCurrentlLevelSavable() )
					{
						GameManager.instance.FadeAndLoadNextLevel();
					}

					Debug.Log( "Reached ExitEnd target" );


					State = MagnetState.Invalid;
					HasPickedUp = false;
				}
				break;
		}
	}

	/// <summary>
	/// True when within DistCheck of the target, e.g. 0.005 gives a squared limit of 0.000025.
	/// </summary>
	bool HasReachedTarget( Vector3 pos, Vector3 target )
	{
		Vector3 LengthVect = pos - target;
		float MagSq = Vector3.SqrMagnitude( LengthVect );
		if ( MagSq <= DistCheckSq )
		{
			return true;
		}

		return false;
	}

	/// <summary>
	/// Assigns the player and activates the object without changing State, so the magnet stays
	/// idle.
	/// </summary>
	public void SetPlayer( PlayerScript player )
	{
		Player = player;

		gameObject.SetActive( true );
	}
}
