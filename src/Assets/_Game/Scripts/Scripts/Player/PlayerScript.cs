/*
 * Moves a character (the player or a killer) from tile to tile. Each step sets StartMovePos and
 * TargetPos and puts Moving at 1, and Update counts Moving down and lerps between the two points.
 * When a step ends, the character reacts to the tile it reached (lift, exit, trigger, teleport)
 * and then looks for the next step in the order forward, left, right, back. IsNewPositionValid
 * finds tiles by casting a camera ray through the probe point's screen position, so tiles that
 * line up on screen count as neighbours. Pausing follows GameManager (touch pressure), moving
 * lifts and a toggled override, and PlayerState decides which parts of Update run. GameManager's
 * flying-magnet callbacks start and end the level, shields absorb kills, and a death reloads the
 * scene.
 */
using UnityEngine;
using System.Collections;

public class PlayerScript : MonoBehaviour
{
	/// <summary>
	/// Update returns early for Dead and WaitingForMagnet. Only Walking advances a step and picks
	/// the next one. PausePlayer switches between Walking and Scared, and Teleporting idles until
	/// the Teleport coroutine ends.
	/// </summary>
	public enum State
	{
		Invalid,
		Walking,
		Scared,
		Teleporting,
		Dead,
		WaitingForMagnet,
	}
	
	public enum CharacterType
	{
		Player,
		Killer
	}
	
	public State				PlayerState = State.Walking;
	public CharacterType		Type = CharacterType.Player;
	public float		MoveSpeed = 1.5f;
	public float 		PlayerGroundOffset = 0.25f;
	public float		ExitPointRise = 0.1f;
	public float		CollisionObjectOffset = 0.5f;
	/// <summary>
	/// ParentStoodOnObject squares this and compares it with how far the target block has moved
	/// since the step began. With 0.1 the limit is 0.01 of squared movement.
	/// </summary>
	public float		MovedBlockDistanceCheck = 0.1f; // how much the square of the distance the player is to the center of the block they are on determines if we niullify the parenting (the block has moved)
	/// <summary>
	/// PausePlayer squares this and compares it with the squared distance from the character to its
	/// movable parent block. With 1 the limit is 1.
	/// </summary>
	public float		MovingBlockDistanceCheck = 1f; //same as above but for blocks that move constantly (e.g., magnets)
	/// <summary>
	/// Added to the position before each neighbour probe, so a probe point is position + RayOffset
	/// + direction.
	/// </summary>
	public Vector3		RayOffset = new Vector3(0.25f, 0f, -0.25f);
	public float		TurnPlayerCoolDownTime = 0.5f;
	public float		ShadowFadeTime = 0.2f;
	public float		ShadowDarkness = 140f;
	public float		InvulnerableTime = 1f;
	public float		PausedMoveDistAllow = 0.15f;
	public Vector3				Target;
	public bool					TurnToggle = false; // just for switching out which body mesh we have, just a cosmetic thing.
	public GameObject 			HitMaker = null;
	public Transform			PlayerObj;
	public Transform			PlayerExplodeObj;
	public GameObject			Shadow;
	public GameObject			Shield;
	/// <summary>
	/// The end point of the lerp. SetStoodOnObject may pull it one unit short to correct a
	/// perspective jump, while TrueTargetPos keeps the tile's real point.
	/// </summary>
	public Vector3				TargetPos;
	Vector3						StartMovePos;
	/// <summary>
	/// The character snaps here when a step finishes, whatever correction was applied to TargetPos.
	/// </summary>
	public Vector3				TrueTargetPos;
	Vector3						StartPausePos;
	public Vector3				ForwardDir;
	public Vector3				PotentialDir;
	/// <summary>
	/// The fraction of the current step still to walk: 1 at StartMovePos and 0 at TargetPos. At a
	/// MoveSpeed of 1.5 with no slowdown, one step takes about 0.67 s.
	/// </summary>
	public float				Moving = 0.0f;
	
	public bool					InvertedPlayer = false;
	/// <summary>
	/// TurnPlayer(true) also turns this one, passing false so the turn does not bounce back.
	/// </summary>
	public PlayerScript			LinkedPlayer;
	
	/// <summary>
	/// The tile being walked onto or stood on. It becomes the transform parent during the step.
	/// </summary>
	GameObject					StoodOnObject;
	GameObject					StartOnObject = null;
	/// <summary>
	/// The tile's position when it was targeted. ParentStoodOnObject compares it with the current
	/// position to see whether the block moved during the step.
	/// </summary>
	Vector3						StoodOnObjectPos;
	LiftLevelObject				CurrentLiftObj = null;
	
	/// <summary>
	/// Set once the character is parented to the new tile halfway through a step, so parenting
	/// happens once per step.
	/// </summary>
	bool 						IsAttachedToTarget = false;
	bool 						SlopeTransition = false;
	bool						SlopeTransitionReversed = false;
	
	bool 						Paused = false;
	public AudioClip			SFXWalkStartClip;
	public AudioClip			SFXWalkStopClip;
	public AudioClip			SFXWalkLoopClip;
	public AudioClip			SFXWalkTurnClip;
	public AudioClip			SFXReachExitClip;
	public AudioClip			SFXDropLandClip;
	public AudioClip			SFXPickupClip;
	public AudioClip			SFXExplode01;
	public AudioClip			SFXExplode02;
	public AudioClip			SFXShield;
	
	Material					ShadowMaterial;
	float						ShadowFadeTimer = 0.0f;
	bool						ShadowFadeIn = true;
	/// <summary>
	/// Flipped by TogglePaused. While it is set, Update forces a pause and does not try to unpause
	/// from touch state.
	/// </summary>
	bool						PauseOverride = false;
	// special turn cool down
	bool						IsOnConveyor = false;
	bool						ForceReEvalate = false;
	float						TurnPlayerCoolDownTimer = 0.0f;
	Vector3						TeleportPos;
	Quaternion					TeleportRot;
	/// <summary>
	/// Counts the seconds the camera cannot see the character. Past 3 s an info text is shown.
	/// </summary>
	float						CannotMoveTimer = 0.0f;
	
	AudioSource					OneShotSFX;
	AudioSource					WalkingSFX;
	AudioSource					PickupSFX;
	
	/// <summary>
	/// Lets the walk loop be paused or unpaused only on the frame visibility changes, not every
	/// frame.
	/// </summary>
	bool						CanSeePlayerLastUpdate = true;
	int							NumShields = 0;
	float						InvulnerableTimer = 0.0f;
	float						SlowDownFactor = 1f;
	/// <summary>
	/// The peak press force seen so far. The walking speed is scaled by the current force's ratio
	/// to this peak.
	/// </summary>
	float						HighestTouchForce = 0.0f;
	Animator					Anim;

	void Awake()
	{
		Anim = GetComponent<Animator>();
		Anim.SetFloat("WalkSpeed", 1f);
		
		// Three separate sources: one-shots, the delayed pickup clip and the looping walk clip
		// each keep their own clip and playback.
		OneShotSFX = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		PickupSFX = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		WalkingSFX = HelperFunctions.CreateAudioSource(gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);

		WalkingSFX.clip = SFXWalkLoopClip;
		WalkingSFX.loop = true;
		
		if (InvertedPlayer)
		{
			// The inverted copy walks silently.
			WalkingSFX.volume = 0;
		}
		
		// Starts the loop and pauses it at once, so later code only needs UnPause and Pause to
		// toggle it.
		WalkingSFX.Play();
		WalkingSFX.Pause();
		
		if (GameMaster.instance)
		{
			NumShields = GameMaster.instance.GetNumShields();
			Debug.Log("Num Shields:" + NumShields);
		}
		
		if (Shadow)
		{
			MeshRenderer shadowMesh = Shadow.GetComponent<MeshRenderer>();
			// A per-instance copy, so fading this shadow's alpha leaves other renderers that share
			// the material unchanged.
			ShadowMaterial = new Material(shadowMesh.sharedMaterial);
			shadowMesh.material = ShadowMaterial;
		}
		if (Type == CharacterType.Player)
		{
			// The player's body stays hidden until StartPlayer.
			PlayerObj.gameObject.SetActive(false);
		}
	}
	
	// Use this for initialization
	void Start ()
	{
		// Without a step in progress, the current spot is both the target and the snap point.
		TargetPos = transform.position;
		TrueTargetPos = TargetPos;
		ForwardDir = transform.forward;
		PlayerObj.forward = ForwardDir;
		
		if (GameMaster.instance)
		{
			MoveSpeed = GameMaster.instance.GetRobotSpeed();
		}
	}
	
	public void StartPlayer()
	{
		if (Type == CharacterType.Player)
		{
			PlayerObj.gameObject.SetActive(true);
			bool looping = false;
			
			if (!InvertedPlayer)
			{
				// A magnet delivery keeps the player in WaitingForMagnet until MagnetDropped
				// resumes walking.
				if (GameManager.instance.DropOffWithFlyingMagnet(this))
				{
					looping = true;
					PlayerState = State.WaitingForMagnet;
				}
			}
			
			if (!looping)
			{
				PlayerState = State.Walking;
				WalkingSFX.UnPause();
				
				// Starting the fade at 0.1 with the default ShadowFadeTime of 0.2 begins it at
				// half darkness rather than fully clear.
				ShadowFadeTimer = 0.1f;
				ShadowFadeIn = true;
				
				if (GameMaster.instance)
				{
					GameMaster.instance.SetInGameMovement(true);
				}
			}
		}
		else
		{
			ShadowFadeTimer = 0.1f;
			ShadowFadeIn = true;
			
			PlayerState = State.Walking;
		}
	}

	public void TurnPlayer(bool TurnLinkedToo)
	{
		if (PlayerState == State.Dead)
		{
			return;
		}
		
		// The cooldown stops repeated turns. It is reset below even when the turn fails.
		if (TurnPlayerCoolDownTimer <= 0)
		{
			Vector3 start = transform.position;
			Vector3 end = transform.position + RayOffset;
			// Try top old - backward
			PotentialDir = -transform.forward;
			// The probe reaches back by the part of the step already walked. With Moving at 0.3 it
			// probes 0.7 back, which is the start tile, and with Moving at 0 it probes one tile
			// back.
			start = end + PotentialDir * (1 - Moving);
			// turningAround=true only records the tile hit and does not start a new step.
			if (IsNewPositionValid(start, true))
			{
				ForwardDir = PotentialDir;
				
				// Reversing the fraction and swapping the endpoints continues along the same
				// segment from the current point. For example, 0.3 left becomes 0.7 left, heading
				// back to the old start.
				Moving = 1f - Moving;
				{
					Vector3 temp = StartMovePos;
					StartMovePos = TargetPos;
					TargetPos = temp;
				}
				TrueTargetPos = TargetPos;
				IsAttachedToTarget = false;
				transform.Rotate (new Vector3(0, 180, 0));

				TurnToggle = !TurnToggle;
				OneShotSFX.PlayOneShot(SFXWalkTurnClip);
				
				if (TurnLinkedToo && (LinkedPlayer != null))
				{
					LinkedPlayer.TurnPlayer(false);
				}
			}
			TurnPlayerCoolDownTimer = TurnPlayerCoolDownTime;
		}
	}
	
	public void TogglePaused()
	{
		// Pausing is ignored while the magnet controls the character.
		if (PlayerState == State.WaitingForMagnet)
		{
			return;
		}
		
		PauseOverride = !PauseOverride;
	}
	
	public void PausePlayer(bool OnOff)
	{
		if (PlayerState == State.WaitingForMagnet)
		{
			return;
		}

		bool ignoreSFX = false;
		
		// Pauses caused by a moving lift skip the stop and start sounds.
		if (CurrentLiftObj)
		{
			if (CurrentLiftObj.IsMoving())
			{
				ignoreSFX = true;
			}
		}
		
		//need to evaluate some things if we are about to start
		if (!Paused) // not already Paused
		{
			if (OnOff) // and about to pause
			{
				if (GameManager.instance.ShouldStopAllCharacters(true))
				{
					//find parent
					Transform parent = transform.parent;
					if (parent)
					{
						LevelObject lvlObj = parent.gameObject.GetComponent<LevelObject>();
						if (lvlObj)
						{
							if (lvlObj.IsMovable)
							{
								Vector3 Diff = transform.position - parent.transform.position;
								float SquareDiff = Diff.sqrMagnitude;
								if (SquareDiff > MovingBlockDistanceCheck * MovingBlockDistanceCheck)
								{
									Debug.Log ("Player too far on a moving block - resetting position");
									Moving = 0;
									// Re-targets the parent block before the snap, so TargetPos is
									// that block's top.
									SetStoodOnObject(parent.gameObject, false);
									transform.position = TargetPos;
								}
							}
						}
					}
				}
			}
		}
		
		// State changes happen only on transitions. A repeated call with the same value only
		// rewrites Paused.
		if ((OnOff) && (!Paused))
		{
			// Scared makes Update skip the walking block until unpaused.
			PlayerState = State.Scared;
			StartPausePos = transform.position;
			//to Scared anim state
			Anim.SetInteger("AnimState", 1);
			
			if ((Type == CharacterType.Player) && (!ignoreSFX))
			{
				if (!InvertedPlayer)
				{
					OneShotSFX.PlayOneShot(SFXWalkStopClip);
					WalkingSFX.Pause();
				}
			}
		}
		else
		if ((!OnOff) && (Paused))
		{
			PlayerState = State.Walking;
			float dist = Vector3.Distance(StartPausePos, transform.position);
			// If the character was carried more than PausedMoveDistAllow (0.15) while paused, the
			// step restarts from where it now is.
			if (dist > PausedMoveDistAllow)
			{
				ReEvaluateMovingValue();
			}
			//back to normal anim state
			Anim.SetInteger("AnimState", 0);
			if ((Type == CharacterType.Player) && (!ignoreSFX))
			{
				if (!InvertedPlayer)
				{
					OneShotSFX.PlayOneShot(SFXWalkStartClip);
					WalkingSFX.UnPause();
					CanSeePlayerLastUpdate = true;
				}
			}
		}
		
		Paused = OnOff;
	}
	
	// could be called if we turned around or try to restart a movement
	void ReEvaluateMovingValue()
	{
		// With Moving at 0, the next walking frame picks a fresh direction starting from the
		// current position.
		StartMovePos = transform.position;
		Moving = 0;
		Debug.Log ("Reset Moving = " + Moving);
	}
	// Update is called once per frame
	void Update ()
	{
		GameMaster gm = GameMaster.instance;
		if (ShadowFadeTimer > 0)
		{
			ShadowFadeTimer -= Time.deltaTime;
			if (ShadowFadeTimer < 0)
			{
				ShadowFadeTimer = 0;
			}
			
			// Worked example: with ShadowDarkness 140, full alpha is about 0.55. Halfway through a
			// fade-in it is about 0.27, and the alpha climbs to 0.55 as the timer reaches 0.
			float shadowAlpha = ShadowDarkness / 255f;
			float fadeLeft = ShadowFadeTimer / ShadowFadeTime;
			float amt = fadeLeft * shadowAlpha;
			if (ShadowFadeIn)
			{
				ShadowMaterial.SetColor ("_Colour", new Color(0f, 0f, 0f, shadowAlpha - amt));
			}
			else
			{
				ShadowMaterial.SetColor ("_Colour", new Color(0f, 0f, 0f, amt));
			}
		}
		
		// The shadow fade runs before these returns, so it still plays while dead or carried by
		// the magnet.
		if (PlayerState == State.Dead)
		{
			return;
		}
		
		if(PlayerState == State.WaitingForMagnet)
		{
			return;
		}
		
		if (InvulnerableTimer > 0)
		{
			InvulnerableTimer -= Time.deltaTime;
			if (InvulnerableTimer <= 0)
			{
				Shield.SetActive(false);
			}
		}
		
		// While paused, the state is Scared and the walking block below is skipped, so this is the
		// path that can unpause.
		if (Paused)
		{
			if (!PauseOverride)
			{
				PausePlayer(GameManager.instance.ShouldStopAllCharacters(false));
			}
		}
		
		bool usePressForce = false;
		
		//if touched, we slow down
		if (gm != null)
		{
			GameManager gameManager = GameManager.instance;
			
			//calc the SlowDownFactor
			float curPressForce = gameManager.PressForce;
			
			// A drop in pressure by more than PressForceSnap below the peak counts as a release
			// and may unpause.
			if (curPressForce < HighestTouchForce - gm.PressForceSnap)
			{
				if (Paused)
				{
					if (gameManager.AllowUnPauseOnForceTouch())
					{
						PausePlayer(false);
					}
				}
			}
			
			if (PlayerState == State.Walking)
			{
				if (GameManager.instance.StopCharacters)
				{
					if (HighestTouchForce > 0)
					{
						// Example: a peak of 4, a current force of 2 and a scale of 1 give 0.5, so
						// the character walks at half speed. A current force of 4 gives a factor
						// of 0 and also pauses.
						SlowDownFactor = curPressForce / HighestTouchForce * gm.PressForceScale;
						{
							if (SlowDownFactor < 0)
							{
								SlowDownFactor = 0;
							}
							else if (SlowDownFactor > 1f)
							{
								SlowDownFactor = 1f;
							}
						}
						SlowDownFactor = 1f - SlowDownFactor;
						
						//Error fix, if we go higher than Highest Touch (shouldn't happen, but just in case), then set paused.
						if (curPressForce >= HighestTouchForce)
						{
							PausePlayer(true);
						}
					}
					else
					{
						// With no peak recorded yet, the character walks at full speed.
						HighestTouchForce = 0;
						SlowDownFactor = 1f;
					}
				}
				else
				{
					HighestTouchForce = 0;
					SlowDownFactor = 1f;
				}
				
				// Keeps the walk animation in step with the slowed movement.
				Anim.SetFloat("WalkSpeed", SlowDownFactor);
				usePressForce = true;
			}
	
			// The peak only rises, and it is reset to 0 when characters are not being stopped.
			if (curPressForce > HighestTouchForce)
			{
				HighestTouchForce = curPressForce;
			}
		}
		
		float moveAmount = MoveSpeed * SlowDownFactor * Time.deltaTime;
		if (IsOnConveyor)
		{
			moveAmount *= 1f;
		}
		
		if (TurnPlayerCoolDownTimer > 0)
		{
			TurnPlayerCoolDownTimer -= Time.deltaTime;
		}
		
		// Only the non-inverted player checks camera visibility.
		if ((Type == CharacterType.Player) && !InvertedPlayer)
		{
			if (!CanSeePlayer())
			{
				if ((PlayerState == State.Walking) && CanSeePlayerLastUpdate)
				{
					WalkingSFX.Pause();
				}
				
				CannotMoveTimer += Time.deltaTime;
				
				if (CannotMoveTimer > 3f)
				{
					if (gm)
					{
						gm.ShowInfoText("GAME.CANTMOVE");
					}
				}
				
				CanSeePlayerLastUpdate = false;
			}
			else
			{
				if((PlayerState == State.Walking) && !CanSeePlayerLastUpdate)
				{
					WalkingSFX.UnPause();
				}
				
				CannotMoveTimer = 0;
				
				if (gm)
				{
					gm.HideInfoText();
				}
				
				CanSeePlayerLastUpdate = true;
			}
		}
		
		if (PlayerState == State.Walking)   
		{
			if (Moving > 0f)
			{
				if (!ForceReEvalate)
				{
					Moving -= moveAmount;
					
					if (Moving > 0f)
					{
						Vector3 transTargetPos = TargetPos;
						
						// The first half of the step raises or lowers the target by
						// up*CollisionObjectOffset. At the halfway point the same offset moves
						// onto StartMovePos, so the lerp point is identical on both sides of the
						// switch (0.5*(T+P)+0.5*S = 0.5*T+0.5*(S+P)) and there is no jump.
						if (SlopeTransition)
						{
							Vector3 TransPos = transform.up * CollisionObjectOffset;
							if (SlopeTransitionReversed)
							{
								TransPos *= -1;
							}

							if (Moving > 0.5f)
							{
								transTargetPos = transTargetPos + TransPos;
							}
							else
							{
								StartMovePos = StartMovePos + TransPos;
								SlopeTransition = false;
							}
						}
						// Moving goes from 1 toward 0, so the lerp runs from StartMovePos to the
						// target.
						transform.position = Vector3.Lerp(transTargetPos, StartMovePos, Moving);
						
						// Attaches to the new tile at the halfway point, once per step.
						if((IsAttachedToTarget == false) && (Moving <= 0.5f))
						{
							ParentStoodOnObject();
						}
					}
					else
					{
						Moving = 0;
						// The step is complete. The character snaps to the tile's real point, then
						// reacts to the tile in this order: lift, exit (player only), trigger,
						// teleport.
						transform.position = TrueTargetPos;
						if (StoodOnObject)
						{
							CurrentLiftObj = StoodOnObject.GetComponent<LiftLevelObject>();
							if (CurrentLiftObj)
							{
								//start the support
								CurrentLiftObj.StartLift(true);
							}
							
							LevelObject stoodLevelObj = StoodOnObject.GetComponent<LevelObject>();
							if (stoodLevelObj)
							{
								//exit
								if (Type == CharacterType.Player)
								{
									//do a distance check between the object and the current position
									if (stoodLevelObj.IsOnExit(transform.position))
									{
										StartExitSequence(stoodLevelObj.gameObject);
									}
								}

								TriggerLevelObject stoodTriggerObj = StoodOnObject.GetComponent<TriggerLevelObject>();
								if (stoodTriggerObj)
								{
									stoodTriggerObj.CharacterReached(this);
								}

								TeleportLevelObject stoodTeleportObj = StoodOnObject.GetComponent<TeleportLevelObject>();
								if (stoodTeleportObj)
								{
									stoodTeleportObj.DoTeleport(this);
								}
							}
						}
					}
				}
			}
		
			// Each walking frame decides the pause: a moving lift or the override forces it,
			// otherwise GameManager decides.
			bool LiftPause = false;
			if (CurrentLiftObj)
			{
				if (CurrentLiftObj.IsMoving())
				{
					LiftPause = true;
				}
			}
			
			if (PauseOverride)
			{
				LiftPause = true;
			}
		
			if (LiftPause)
			{
				PausePlayer(true);
			}
			else
			{
				PausePlayer(GameManager.instance.ShouldStopAllCharacters(usePressForce));
			}
			
			if (Paused)
			{
				return;
			}
		
			if (PlayerState == State.Walking)
			{
				Vector3 start = transform.position;
				Vector3 end = transform.position + RayOffset;
				
				
				//Debug animation stuff
				if (StoodOnObject)
				{
					LevelObject stoodLevelObj = StoodOnObject.GetComponent<LevelObject>();
					if (stoodLevelObj)
					{
						Anim.SetBool("OnStairs", stoodLevelObj.IsSlope);
					}
				}
				
				// Chooses the next step. Each successful IsNewPositionValid call starts the step
				// itself, so the first valid direction wins.
				if (Moving <= 0)
				{
					IsOnConveyor = false;
					
					bool validMove = false;
					if (StoodOnObject)
					{
						LevelObject stoodLevelObj = StoodOnObject.GetComponent<LevelObject>();
						if (stoodLevelObj)
						{
							if (stoodLevelObj.IsConveyor)
							{
								IsOnConveyor = true;
							}
						}
					}
					
					// only check a specific heading
					if (IsOnConveyor)
					{
						// A conveyor allows only the direction opposite the tile's forward.
						PotentialDir = -StoodOnObject.transform.forward;
						start = end + PotentialDir;
						if (IsNewPositionValid(start, false))
						{
							ForwardDir = PotentialDir;
							
							//turn
							float angle = Vector3.Angle(transform.forward, ForwardDir) * Mathf.Sign(Vector3.Cross(transform.forward, ForwardDir).y);
							transform.Rotate (new Vector3(0, angle, 0));
							
							validMove = true;
						}
					}
					else
					{
						//try going forwards
						PotentialDir = transform.forward;
						start = end + PotentialDir;
						if (IsNewPositionValid(start, false))
						{
							validMove = true;
						}
						else
						{
							// Try left
							PotentialDir = -transform.right;
							start = end + PotentialDir;
							if (IsNewPositionValid(start, false))
							{
								ForwardDir = PotentialDir;
								transform.Rotate (new Vector3(0, -90, 0));
								validMove = true;
							}
							else
							{
								// Try right
								PotentialDir = transform.right;
								start = end + PotentialDir;
								if (IsNewPositionValid(start, false))
								{
									ForwardDir = PotentialDir;
									transform.Rotate (new Vector3(0, 90, 0));
									validMove = true;
								}
								else
								{
									// Try top old - backward
									PotentialDir = -transform.forward;
									start = end + PotentialDir;
									if (IsNewPositionValid(start, false))
									{
										ForwardDir = PotentialDir;
										transform.Rotate (new Vector3(0, 180, 0));
										validMove = true;
									}
								}
							}
						}
					}
					
					if (validMove)
					{
						if (!Paused)
						{
							//normal
							Anim.SetInteger("AnimState", 0);
						}
					}
					else
					{
						// With no valid move, the character shows the standing animation and
						// retries every frame.
						Anim.SetInteger("AnimState", 1);
					}
				}
			}
		}
	}
	
	bool CanSeePlayer()
	{
		// A dot above 0.1 means the camera looks along the character's up, seeing it from beneath.
		// A camera looking straight down at an upright character gives -1, which counts as
		// visible.
		float dotIn = Vector3.Dot(Camera.main.transform.forward, PlayerObj.transform.up);
		if (dotIn > 0.1f)
		{
			return false;
		}
		return true;
	}
	
	bool IsNewPositionValid(Vector3 pos, bool turningAround)
	{
		RaycastHit hitInfo;
		
		// Test if the position is a valid spot when we go ahead
		Vector3 screenPoint = Camera.main.WorldToScreenPoint(pos);
		
		GameObject NewStandOn = null;
		
		Ray ray = Camera.main.ScreenPointToRay(screenPoint);
		int layerMask = 1 << LayerMask.NameToLayer("Walkable");
		
		bool OnSlope = false;
		//If we are on a slope, then do a raycast downwards
		if (StoodOnObject)
		{
			LevelObject lvlObj = StoodOnObject.GetComponent<LevelObject>();
			if (lvlObj)
			{
				if (lvlObj.IsSlope)
				{
					// On a slope the camera ray is replaced by a ray straight down from 1 unit
					// above the probe, limited to 2.5 units.
					OnSlope = true;
					Vector3 slopeStart = pos + transform.up;
					if (Physics.Raycast(slopeStart, -transform.up, out hitInfo, 2.5f, layerMask))
					{
						if (HitMaker)
						{
							HitMaker.transform.position = hitInfo.point;
						}
						NewStandOn = hitInfo.transform.gameObject;
					}
				}
			}
		}
		if (!OnSlope)
		{
			if (Physics.Raycast(ray, out hitInfo, Mathf.Infinity, layerMask))
			{
				float dot = Vector3.Dot(hitInfo.normal, transform.up);
				Debug.DrawLine(Camera.main.transform.position, hitInfo.point, Color.yellow);
				float Allow = 0.75f;
				float AllowHeight = 1f;
				// Unit vectors give a dot of at most 1, so this accepts surfaces whose normal is
				// within about 75 degrees of the character's up.
				if ((dot > 1 - Allow) && (dot < 1 + Allow))
				{
					
					bool ok = true;
					Vector3 Diff = this.transform.position - hitInfo.point;
					// allow the illusion graphic to pass over!
					if(transform.up.y >= 0.7f)
					{
						
						// When upright, the hit is rejected if it lies within 0.5 in x of the
						// character but more than 1 unit away in height.
						if((Mathf.Abs(Diff.x) < 0.5f) && (Mathf.Abs(Diff.y) > AllowHeight))
						{
							Debug.Log ("Disallow the position due to too close for an illusion" + Diff);
							ok = false;
						}
					}
					
					if (GameMaster.instance)
					{
						int CurLevel = GameMaster.instance.GetCurrentLevelIndex();
						// Only on level indices 15 and 18, a hit more than 4 units away passes if
						// a camera ray through the character's own screen point hits a
						// PlayerScript first, or hits a level object that allows walking through.
						if (CurLevel == 15 || CurLevel == 18)
						{ 
							{
								if (Diff.magnitude > 4f)
								{
									
									int layerMask1 = (1 << LayerMask.NameToLayer("Walkable")) | (1 << LayerMask.NameToLayer("Character"));
									Vector3 screenPoint1 = Camera.main.WorldToScreenPoint(transform.position);
									RaycastHit hitInfo1;
									Ray ray1 = Camera.main.ScreenPointToRay(screenPoint1);
									if (Physics.Raycast(ray1, out hitInfo1, Mathf.Infinity, layerMask1))
									{
										GameObject HitObj1 = hitInfo1.transform.gameObject;
										PlayerScript ps = HitObj1.GetComponent<PlayerScript>();
										if (ps == null)
										{
											ok = false;
											if (HitObj1)
											{
												LevelObject lvlObj = HitObj1.GetComponent<LevelObject>();
												if (lvlObj)
												{
													if (lvlObj.AllowWalkThrough)
													{
														Debug.Log ("Allowing walk through level object...");
														ok = true;
													}
												}
											}
											if (!ok)
											{
												Debug.Log ("Disallow move, can't see player...");
											}
										}
									}
								}
								
							}
						}
					}
					if (ok)
					{
						if (HitMaker)
						{
							HitMaker.transform.position = hitInfo.point;
						}
						NewStandOn = hitInfo.transform.gameObject;
					}
				}
			}
		}
		
		if (NewStandOn)
		{
			// A turn-around only swaps the tile. TurnPlayer itself reverses the lerp.
			if(turningAround)
			{
				//do not try to move, but set up the "moving" for the rest of the move logic...
				StoodOnObject = NewStandOn;
				StoodOnObjectPos = StoodOnObject.transform.position;
				return true;
			}
			
			//Check what we hit
			LevelObject stoodLevelObj = NewStandOn.GetComponent<LevelObject>();
			if (stoodLevelObj.IsWalkable)
			{
				// Starting a step: record the start, target the tile with the perspective
				// correction, and set the full step.
				StartMovePos = transform.position;
				SetStoodOnObject(NewStandOn, true);
				
				Moving = 1f;
				PlayerState = State.Walking;
				
				IsAttachedToTarget = false;
				return true;
			}
		}
		
		return false;
	}
	
	void ParentStoodOnObject()
	{
		//do a distance check between where we are and where the block is immediately after the move, if too far - move to the target before attachment
		float DistSquare = MovedBlockDistanceCheck * MovedBlockDistanceCheck;
		Vector3 Diff = StoodOnObjectPos - StoodOnObject.transform.position;
		float Distance = Vector3.SqrMagnitude(Diff);
		if (Mathf.Abs(Distance) <= DistSquare)
		{
			// Parenting lets a moving block carry the character.
			transform.parent = StoodOnObject.transform;
			IsAttachedToTarget = true;
			
			//Reset the position into the new frame
			LevelObject stoodLevelObj = StoodOnObject.GetComponent<LevelObject>();
			if (stoodLevelObj)
			{
				if (stoodLevelObj.IsExit)
				{
					Vector3 pos = PlayerObj.localPosition;
					// The body is raised by ExitPointRise on an exit tile. On other tiles its
					// local offset is cleared.
					pos.y += ExitPointRise;
					PlayerObj.localPosition = pos;
				}
				else
				{
					PlayerObj.localPosition = Vector3.zero;
				}
			}
		}
		else
		{
			//turn player
			TurnPlayer(false);
			Debug.Log ("Target object moved so turning the player - dist: " + Distance);
		}
	}
	
	public void KillPlayer()
	{
		if (PlayerState == State.Dead)
		{
			return;
		}
		
		// During a shield's invulnerability, further kills are ignored.
		if (InvulnerableTimer > 0)
		{
			return;
		}
		
		if ((NumShields > 0) && (Type == CharacterType.Player))
		{
			//spawn shield for a bit
			InvulnerableTimer = InvulnerableTime;
			Shield.SetActive(true);
			TurnPlayer(false);
			NumShields--;
			
			OneShotSFX.PlayOneShot(SFXShield);
		}
		else
		{
			//kill the player
			PlayerState = State.Dead;
			WalkingSFX.Stop();
			
			
			//spawn explosion
			PlayerExplodeObj.gameObject.SetActive(true);
			PlayerObj.gameObject.SetActive(false);
			
			//SFX
			int rand = Random.Range(0,2);
			if (rand == 0)
			{
				OneShotSFX.PlayOneShot(SFXExplode01);
			}
			else
			{
				OneShotSFX.PlayOneShot(SFXExplode02);
			}
			
			StartCoroutine(Respawn());
		}
	}
	
	void OnTriggerEnter(Collider other)
	{
		// Only a killer acts on contact, and only on player-type characters.
		if (Type == CharacterType.Killer)
		{
			PlayerScript player = other.GetComponent<PlayerScript>();
			if (player)
			{
				if (player.Type == CharacterType.Player)
				{
					player.KillPlayer();
				}
			}
		}
	}
	
	public void TeleportTo(GameObject obj, float timer)
	{
		// Teleporting keeps the walking logic idle until the coroutine restores Walking.
		PlayerState = State.Teleporting;
		
		//save off the positions
		TeleportPos = obj.transform.position;
		TeleportRot = obj.transform.rotation;
		// With Moving at 0 the current step counts as finished, so nothing lerps toward the old
		// tile.
		Moving = 0; //jump it to a complete move
		
		//Move to the tele of the object
		SetStoodOnObject(obj, false);
		
		Debug.Log ("Teleport to: " + obj);
		StartCoroutine(Teleport(timer));
	}
	
	void SetStoodOnObject(GameObject obj, bool AllowIllusionJump)
	{
		// With no previous tile, the character is parented at once, because ParentStoodOnObject
		// only runs partway through a step.
		if (StoodOnObject == null)
		{
			if (obj)
			{
				//since there may not be a parent yet - we need to go to do this here!
				transform.parent = obj.transform;
			}
		}
		else
		{
			//on the way off, let it know we are moving
			TriggerLevelObject stoodTriggerObj = StoodOnObject.GetComponent<TriggerLevelObject>();
			if (stoodTriggerObj)
			{
				// The tile being left is told the character is removed before the new tile is set.
				stoodTriggerObj.CharacterRemoved(this);
			}
		}
		
		LevelObject currentLerpObject = null;
		bool currentLerpObjectWasSlope = false;
		
		if (StoodOnObject != null)
		{
			currentLerpObject = StoodOnObject.GetComponent<LevelObject>();
			if (currentLerpObject != null)
			{
				if (currentLerpObject.IsSlope)
				{
					currentLerpObjectWasSlope = true;
				}
			}
		}
		
		SlopeTransition = false;
		StartOnObject = StoodOnObject;
		StoodOnObject = obj;
		StoodOnObjectPos = StoodOnObject.transform.position;
		
		Vector3 newObjPos = StoodOnObject.transform.position;
		// The target is above the tile's centre by CollisionObjectOffset along the character's up.
		newObjPos = newObjPos + transform.up * CollisionObjectOffset;
		
		LevelObject newLerpObject = StoodOnObject.GetComponent<LevelObject>();
		if (newLerpObject)
		{
			if(newLerpObject.IsSlope)
			{	
				//Special fix to handle if we are stepping onto a slope - attempt a raycast straight down in the direction of the character
				RaycastHit hitInfo;
				int layerMask = 1 << LayerMask.NameToLayer("Walkable");
				Vector3 slopeStart = StoodOnObject.transform.position + transform.up;
				
				// The tile centre is replaced by the slope surface found by a 2-unit downward ray
				// from 1 unit above the centre.
				if (Physics.Raycast(slopeStart, -transform.up, out hitInfo, 2f, layerMask))
				{
					newObjPos = hitInfo.point;
				}
				
				// Stepping from flat onto a slope starts a transition. It is reversed when the
				// slope point is not lower than the current height along up.
				if (!currentLerpObjectWasSlope)
				{
					//we need to offset the start position too because other ways we are sinking into the slope!
					SlopeTransition = true;
					float newY = Vector3.Dot(newObjPos, transform.up);
					float oldY = Vector3.Dot(transform.position, transform.up);
					if (newY < oldY)
					{
						SlopeTransitionReversed = false;
					}
					else
					{
						SlopeTransitionReversed = true;
					}
				}
			}
			else if (currentLerpObjectWasSlope)
			{
				// Leaving a slope uses the opposite sign from stepping onto one.
				SlopeTransition = true;
				float newY = Vector3.Dot(newObjPos, transform.up);
				float oldY = Vector3.Dot(transform.position, transform.up);
				if (newY < oldY)
				{
					SlopeTransitionReversed = true;
				}
				else
				{
					SlopeTransitionReversed = false;
				}
			}
		}
		
		TrueTargetPos = newObjPos;
		TargetPos = newObjPos;
		
		if (AllowIllusionJump)
		{
			// another new idea to make it work, if we move on a new 'plane' based perspective - to still look nice we need to correct based on where we were before
			Vector3 cameraPos = Camera.main.transform.position;
			
			float dist1 = (cameraPos - StartMovePos).sqrMagnitude;
			float dist2 = (cameraPos - newObjPos).sqrMagnitude;
			
			// Squared camera distances of the start and target that differ by more than 65 mean
			// the tiles only meet on screen. The step is then shortened to one PotentialDir length
			// from the endpoint nearer the camera. For example, 100 against 200 keeps the old
			// start and sets TargetPos to StartMovePos + PotentialDir.
			float distDiff = Mathf.Abs(dist2 - dist1);
			
			if(distDiff > 65f)
			{
				//we need to not move the object as far so we don't jump over, based on who is furthest from camera
				if (dist1 < dist2)   //old object is closer, so pull back
				{
					//move out potential position
					TargetPos = StartMovePos + PotentialDir;
				}
				else	//new object is closer, so pull forwards
				{
					//move out old position
					StartMovePos = TargetPos - PotentialDir;
				}
			}
		}
	}
	
	IEnumerator Teleport(float timer)
	{
		if (PlayerState == State.Teleporting)
		{
			// The character is placed at the destination immediately. It waits there for timer
			// seconds before walking again, unless it dies meanwhile.
			transform.localScale = new Vector3(1f,1f,1f);
			transform.position = TeleportPos;
			transform.rotation = TeleportRot;
			ForwardDir = transform.forward;
			PlayerObj.forward = ForwardDir;
			yield return new WaitForSeconds(timer);
			// Killed while waiting: stay dead
			if (PlayerState == State.Dead)
				yield break;
			TargetPos = transform.position;
			TrueTargetPos = TargetPos;
			PlayerState = State.Walking;
		}
	}
	
	IEnumerator Respawn()
	{
		if (PlayerState == State.Dead)
		{
			// The current scene reloads 2 seconds after death.
			yield return new WaitForSeconds(2f);
			//Reset current level
			GameMaster.instance.ReloadCurrentScene();
		}
	}
	
	void StartExitSequence(GameObject triggeredBy)
	{
		//play the exit anim.
		Anim.SetInteger("AnimState", 2);
		WalkingSFX.Pause();
		OneShotSFX.PlayOneShot(SFXReachExitClip);
		
		PlayerState = State.WaitingForMagnet;
		
		// The level timer is captured before the magnet exit starts.
		GameManager.instance.CaptureLevelTimer();
		GameManager.instance.ExitWithFlyingMagnet(this);
		
		//Trigger some subscenes
		LoadSubLevelObject SubLevel = triggeredBy.GetComponent<LoadSubLevelObject>();
		if (SubLevel)
		{
			SubLevel.LoadSubLevel();
		}
	}
	
	
	public void SetOnMagnet()
	{
		//animate the fall - as 1 of 5 states
		Anim.SetInteger("AnimState", 4);
		PlayerState = State.WaitingForMagnet;
		
		//shadows
		ShadowFadeTimer = ShadowFadeTime;
		ShadowFadeIn = false;
	}
	
	public void MagnetDropOff()
	{
		//on to the floor anim
		Anim.SetInteger("AnimState", 5);
		OneShotSFX.clip = SFXDropLandClip;
		// PlayDelayed plays the source's own clip, so the landing clip is assigned to it first.
		OneShotSFX.PlayDelayed(0.25f);
	}

	
	public void MagnetDropped()
	{
		//back to the wait state anim
		Anim.SetInteger("AnimState", 0);
		if (GameMaster.instance)
		{
			GameMaster.instance.SetInGameMovement(true);
		}
		
		ShadowFadeTimer = ShadowFadeTime;
		ShadowFadeIn = true;
		
		// Walking resumes after the drop, and the level timer starts.
		PlayerState = State.Walking;
		
		//Start the level immediately after
		Vector3 euler = transform.localRotation.eulerAngles;
		// Clearing x and z leaves only the heading around y, so the character stands upright.
		euler.x = 0;
		euler.z = 0;
		transform.localRotation = Quaternion.Euler(euler);
		
		GameManager.instance.StartLevelTimer();
		WalkingSFX.UnPause();
		// Probing the character's own position starts a step onto the tile beneath it.
		IsNewPositionValid(transform.position, false);
	}
	
	public void MagnetArrived()
	{
		//arrived, so loading anim
		Anim.SetInteger("AnimState", 3);
		PlayerState = State.WaitingForMagnet;
		
		//shadows
		ShadowFadeTimer = ShadowFadeTime;
		ShadowFadeIn = false;
		
		//play the juicy sound of the magnet up
		PickupSFX.clip = SFXPickupClip;
		// The pickup sound starts 1.1 s after the magnet arrives.
		PickupSFX.PlayDelayed(1.1f);
	}
	
	public void PlayerExistingLevelWithoutMagnet()
	{
		// The walk loop is stopped and Update is frozen without a magnet sequence.
		WalkingSFX.Stop();
		PlayerState = State.WaitingForMagnet;
	}
}
