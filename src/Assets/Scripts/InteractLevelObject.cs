/*
 * Turns screen drags into a damped angle that rotates RotateObject about AllowMove and drives the
 * attached actions' progress. StartMove, MoveObject and StopMove come from the input handler and
 * only set the angular velocity. Update adds that velocity to the angle, clamps it to the rotation
 * range and lets it decay, then snaps to the nearest SnapRotation step and reports back through
 * Settle. Pumps also cycle between pushing to MaxRotation and returning to StartAngle, counting
 * strokes. Pulleys also move this transform and rescale two ropes.
 */
using UnityEngine;

public class InteractLevelObject : MonoBehaviour
{
	/// <summary>
	/// Screen-space distance, in pixels, from the press point toward TouchCentre at which StartMove
	/// fixes the rotation pivot; with the default 30, a press 100 px from the centre puts the pivot
	/// 30 px along that line.
	/// </summary>
	public float TouchedDist = 30.0f;
	public enum MovableType
	{
		Dragable,
		Rotatable,
		Lever,
		Pulley,
		Pump
	};
	/// <summary>
	/// MoveObject handles only Rotatable, Lever, Pulley and Pump, so a Dragable object gets no
	/// velocity from drags.
	/// </summary>
	public MovableType MoveType = MovableType.Dragable;
	public Transform RotateObject;
	public ActionLevelObject[] ActionObjects;
	public Transform TouchCentre;
	public Vector3 AllowMove;
	/// <summary>
	/// Zero leaves the angle unbounded. A positive value clamps CurrAngle to 0..MaxRotation and a
	/// negative one to MaxRotation..0. Its size also scales normalised progress so that the full
	/// range reads as 1.
	/// </summary>
	public float MaxRotation;
	public float SnapRotation = 90.0f;
	public float ScreenToWorldFactor = 1.0f;
	private float AngVelocityDamping = 0.8f;
	private float SettlingVelocity = 1.0f;
	private float MaxAngVelocity = 20.0f;
	private float CurrAngle;
	private float NormaliseAng;
	private Vector3 LastPosition;
	private Vector3 TouchedCentre;
	private Vector3 Velocity;
	private float AngVelocity;
	private float LastVelocity;
	private float PrevVelocity;
	public AudioClip SFXStartClip;
	public AudioClip SFXTurnSingleClip;
	public float SFXSingleAngAmount = 15.0f;
	public float SFXHandleTurnLoopSpeed = 10.0f;
	public AudioClip SFXTurnLoopClip;
	public float SFXTurnLoopMinSpeed = 5.0f;
	public AudioClip SFXEndClip;
	public FadingAudio SFXTurnHandle;
	private float LastSingleTurnSFXAngle;
	private float StartAngle;
	private bool IsMoving;
	private bool IsSettling;
	private bool HasCompleted;
	private AudioSource StartEndSFX;
	private AudioSource SingleTurnSFX;
	private AudioSource LoopSFX;
	public float DragDistRange = 60.0f;
	public float DragVelocityMult = 0.015f;
	public float SettlingSpeed = 10.0f;
	public Transform Rope1;
	public Transform Rope2;
	public float MinRopeLength = 1.0f;
	public float MaxRopeLength = 3.0f;
	public bool PumpReturn;
	public int PumpCount;

	public GameObject TutorialHUD;
	public bool HideHUDOnComplete;
	public bool HideHUDOnInteract;


	public void ForceAngle (float angle) {
		CurrAngle = angle;
	}

	public bool Moving ()
	{
		if (IsMoving) {
			return true;
		}

		return false;
	}

	void Awake ()
	{
		StartEndSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		SingleTurnSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		LoopSFX = HelperFunctions.CreateAudioSource (gameObject, HelperFunctions.MixerGroup.AudioGroup_SFX);
		LoopSFX.clip = SFXTurnLoopClip;
		LoopSFX.loop = true;
	}

	// Use this for initialization
	void Start ()
	{
		CurrAngle = 0.0f;
		PumpReturn = false;

		LastSingleTurnSFXAngle = 0.0f;

		Vector3 angles = RotateObject.localRotation.eulerAngles;

		if (AllowMove.x > 0)
			StartAngle = angles.x;
		else if (AllowMove.y > 0)
			StartAngle = angles.y;
		else if (AllowMove.z > 0)
			StartAngle = angles.z;

		// Rope lengths come from the scene: Rope1 starts at its full length and Rope2 at its
		// shortest.
		if (Rope1)
			MaxRopeLength = Rope1.transform.localScale.y;
		if (Rope2)
			MinRopeLength = Rope2.transform.localScale.y;
	}

	public void StartMove (Vector3 position)
	{
		if (HasCompleted)
			return;

		LastPosition = position;
		IsMoving = true;
		IsSettling = false;

		// The pivot is computed once per press and stays fixed in screen space for the whole drag.
		if (TouchCentre) {
			Vector3 touchScreenPos = Camera.main.WorldToScreenPoint (TouchCentre.position);
			Vector3 towardScreenPos = Vector3.Normalize (touchScreenPos - position);

			TouchedCentre = position + (towardScreenPos * TouchedDist);
		}

		if (TutorialHUD && HideHUDOnInteract) {
			TutorialHUD.SetActive (false);
		}

		if (SFXStartClip)
			StartEndSFX.PlayOneShot (SFXStartClip);
		if (SFXTurnLoopClip)
			LoopSFX.Play ();
		if (SFXTurnHandle) {
			SFXTurnHandle.PlaySound ();
		}

		GameManager.instance.SetCurrentInteractingObject (transform.gameObject);
	}

	public void MoveObject (Vector3 position)
	{
		switch (MoveType) {
		case MovableType.Rotatable:
			RotateWithPosition (position);
			break;

		case MovableType.Lever:
		case MovableType.Pulley:
		case MovableType.Pump:
			LeverWithPosition (position);
			break;
		}

		LastPosition = position;
	}

	public void StopMove ()
	{
		// IsMoving stays set, so Update keeps coasting on the last velocity, decays it and snaps
		// before Settle clears the flag.
		IsMoving = true;
		IsSettling = false;

		if (SFXEndClip)
			StartEndSFX.PlayOneShot (SFXEndClip);
	}

	void Settle ()
	{
		IsSettling = false;
		IsMoving = false;
		GameManager.instance.InteractingObjectStoppedMoving (transform.gameObject);
	}

	// Update is called once per frame
	void Update ()
	{
		if (IsMoving) {
			bool hasMoved = true;

			if (hasMoved) {

				float lastAngle = CurrAngle;

				if (AngVelocity > MaxAngVelocity)
					AngVelocity = MaxAngVelocity;
				else if (AngVelocity < -MaxAngVelocity)
					AngVelocity = -MaxAngVelocity;

				CurrAngle += AngVelocity;

				// Averaging with the previous frame smooths the sound switching. Above
				// SFXTurnLoopMinSpeed the loop plays; below it a single click sounds every
				// SFXSingleAngAmount degrees, for example at 15, 30 and 45 with the default 15.
				float AvgVelocity = Mathf.Abs((AngVelocity + PrevVelocity) * 0.5f);
				if (SFXTurnHandle) {
					if (AvgVelocity > 0.0f) {
						SFXTurnHandle.PlaySound ();
					} else {
						SFXTurnHandle.StopSound ();
					}
				}
				if (AvgVelocity > SFXTurnLoopMinSpeed) {
					LoopSFX.UnPause ();
				} else {
					LoopSFX.Pause ();
					float currLoopDif = Mathf.Abs (CurrAngle - LastSingleTurnSFXAngle);
					if (currLoopDif >= SFXSingleAngAmount) {
						SingleTurnSFX.PlayOneShot (SFXTurnSingleClip);
						LastSingleTurnSFXAngle = CurrAngle;
					}
				}

				// The stroke flag change is held until after the actions run, so the frame that
				// reaches the limit still reports progress.
				bool newPumpReturn = PumpReturn;

				if (MaxRotation != 0.0f) {
					if (MaxRotation > 0.0f) {
						if (CurrAngle < 0.0f) {
							if (PumpReturn)
								newPumpReturn = false;
							CurrAngle = 0.0f;
						} else if (CurrAngle >= MaxRotation) {
							CurrAngle = MaxRotation;
							newPumpReturn = true;
						}
					} else {
						if (CurrAngle > 0.0f) {
							CurrAngle = 0.0f;
							if (PumpReturn)
								newPumpReturn = false;
						} else if (CurrAngle <= MaxRotation) {
							CurrAngle = MaxRotation;
							newPumpReturn = true;
						}
					}
				}

				// Velocity keeps 80% each frame; once it drops below SettlingVelocity (1 degree)
				// without new input, settling begins.
				AngVelocity *= AngVelocityDamping;

				if (IsSettling) {
					RotateObject.localRotation = Quaternion.AngleAxis (CurrAngle, AllowMove);

					float difference;
					// A returning pump eases back to StartAngle instead of the nearest snap step.
					if (MoveType == MovableType.Pump && PumpReturn) {
						difference = (StartAngle - CurrAngle);
					} else {
						// Rounds to the nearest step. With SnapRotation 90 and CurrAngle 50,
						// floor((50+45)/90)*90 = 90, so this frame moves (90-50)*10*0.016 = 6.4
						// degrees at SettlingSpeed 10.
						float setAngle = Mathf.Floor ((CurrAngle + (SnapRotation * 0.5f)) / SnapRotation) * SnapRotation;
						difference = (setAngle - CurrAngle);
					}

					difference *= SettlingSpeed * Time.deltaTime;

					AngVelocity = difference;
					// Once the easing step falls below 0.1 degrees, the angle is snapped exactly
					// and the object reports that it has stopped.
					if (Mathf.Abs (AngVelocity) < 0.1f) {
						CurrAngle = Mathf.Floor ((CurrAngle + (SnapRotation * 0.5f)) / SnapRotation) * SnapRotation;
						RotateObject.localRotation = Quaternion.AngleAxis (CurrAngle, AllowMove);
						Settle ();

						// A pump outside its return phase stays in the moving and settling state,
						// so Update keeps running and calls Settle again on later frames.
						if (MoveType == MovableType.Pump && !PumpReturn) {
							IsMoving = true;
							IsSettling = true;
						}
					}
				} else {
					RotateObject.localRotation = Quaternion.AngleAxis (CurrAngle, AllowMove);
					if (Mathf.Abs (AngVelocity) < SettlingVelocity) {
						IsSettling = true;
					}
				}

				// Makes the full range equal 1. MaxRotation 720 gives 0.5, so 360 degrees reads
				// 0.5. MaxRotation -180 gives -2, so -90 reads 0.5. A zero range keeps 1, so each
				// full turn reads as one unit.
				float NormalisedMult = 1.0f;
				if (MaxRotation != 0.0f) {
					NormalisedMult = 360.0f / Mathf.Abs (MaxRotation);
					if (MaxRotation < 0)
						NormalisedMult = -NormalisedMult;
				}
			
				bool performActions = true;
				if (MoveType == MovableType.Pump && PumpReturn) {
					performActions = false;
				}

				if (performActions && ActionObjects.Length > 0) {
					CalcNormalisedAngle (NormalisedMult);
					if (MoveType != MovableType.Pump) {
						foreach (ActionLevelObject actObj in ActionObjects) {
							if (!actObj.Loops) {
								if (actObj.ReachedLimit (NormaliseAng)) {

									// Reaching a non-looping action's limit restores the angle
									// from before this frame's step, which holds the object at the
									// limit.
									CurrAngle = lastAngle;

									if (TutorialHUD && HideHUDOnComplete) {
										TutorialHUD.SetActive (false);
									}
									// Without a FrontendHandler the limit ends the interaction,
									// and StartMove then refuses new presses.
									if (actObj.FrontendHandler == null)
										HasCompleted = true;
								}
							}
						}
					}

					// Trigger the actions here
					foreach (ActionLevelObject actObj in ActionObjects) {
						actObj.SetProgress (NormaliseAng);
					}
				}

				if (MoveType == MovableType.Pulley) {
					// Gives degrees per unit of travel. MaxRotation 720 with ropes from 1 to 3
					// gives (720/2)/0.5 = 720, so a 20 degree step moves the object 20/720 units
					// down.
					float maxRotAmount = (Mathf.Abs (MaxRotation) / (MaxRopeLength - MinRopeLength)) / NormalisedMult;
					CalcNormalisedAngle (NormalisedMult);
					if (NormaliseAng > 0.0f && NormaliseAng < 1.0f) {
						float moveAmount = AngVelocity / maxRotAmount;
						transform.Translate (new Vector3 (0, -moveAmount, 0));

						float pulledLength = NormaliseAng * (MaxRopeLength - MinRopeLength);
						if (Rope1) {
							Vector3 ropeScale = Rope1.transform.localScale;
							Rope1.transform.Translate (new Vector3 (0, moveAmount * 0.5f, 0));
							Rope1.transform.localScale = new Vector3 (ropeScale.x, MaxRopeLength - pulledLength, ropeScale.z);
						}
						if (Rope2) {
							Vector3 ropeScale = Rope2.transform.localScale;
							Rope2.transform.Translate (new Vector3 (0, -moveAmount * 0.5f, 0));
							Rope2.transform.localScale = new Vector3 (ropeScale.x, MinRopeLength + pulledLength, ropeScale.z);
						}
					}
				}

				// PumpCount rises once each time the angle arrives at MaxRotation; leaving the
				// return phase requires the angle to pass zero.
				if (PumpReturn != newPumpReturn) {
					PumpReturn = newPumpReturn;
					if (PumpReturn)
						PumpCount++;
				}

				if (HasCompleted) {
					LoopSFX.Stop ();
					if (SFXTurnHandle)
						SFXTurnHandle.StopSound ();
				}

				PrevVelocity = AngVelocity;
			}
		} else {
			LoopSFX.Pause ();
			if (SFXTurnHandle)
				SFXTurnHandle.StopSound ();
		}
	}

	void CalcNormalisedAngle (float normMult)
	{
		// Pump progress accumulates over strokes: MaxRotation 90, PumpCount 2 and CurrAngle 45
		// give (45+180)/360*4 = 2.5.
		if (MoveType == MovableType.Pump) {
			float angle = CurrAngle + (PumpCount * MaxRotation);
			NormaliseAng = (angle / 360.0f) * normMult;
		} else {
			NormaliseAng = (CurrAngle / 360.0f) * normMult;
		}

	}

	/// <summary>
	/// Only the screen delta between this position and the last one matters, because the object's
	/// screen position cancels out. The result replaces AngVelocity rather than adding to it.
	/// </summary>
	void LeverWithPosition (Vector3 position)
	{
		Vector3 centrePos = Camera.main.WorldToScreenPoint (transform.position);

		Vector2 touchVector = new Vector3 (position.x - centrePos.x, position.y - centrePos.y);
		Vector2 lastVector = new Vector3 (LastPosition.x - centrePos.x, LastPosition.y - centrePos.y);

		Velocity = touchVector - lastVector;
		Velocity *= ScreenToWorldFactor;

		// Pulleys follow the negated vertical drag, or the negated horizontal drag when AllowMove
		// has no x. Levers and pumps follow horizontal drag for an x axis and vertical drag
		// otherwise.
		if (MoveType == MovableType.Pulley) {
			if (AllowMove.x > 0)
				AngVelocity = -Velocity.y;
			else
				AngVelocity = -Velocity.x;
		} else {
			if (AllowMove.x > 0)
				AngVelocity = Velocity.x;
			else
				AngVelocity = Velocity.y;
		}

		IsSettling = false;
	}

	void RotateWithPosition (Vector3 position)
	{
		Vector3 centrePos;
		if (TouchCentre) {
			centrePos = TouchedCentre;
		} else {
			centrePos = Camera.main.WorldToScreenPoint (RotateObject.position);
		}

		Vector2 touchVector = new Vector3 (position.x - centrePos.x, position.y - centrePos.y);
		Vector2 lastVector = new Vector3 (LastPosition.x - centrePos.x, LastPosition.y - centrePos.y);
			
		// Screen angles fall in 0..360: a vector pointing right reads 360, left reads 180 and up
		// reads 270.
		float lastRawAngDegree = (Mathf.Atan2 (lastVector.y, -lastVector.x) * Mathf.Rad2Deg) + 180.0f;
		float currRawAngDegree = (Mathf.Atan2 (touchVector.y, -touchVector.x) * Mathf.Rad2Deg) + 180.0f;

		AngVelocity = currRawAngDegree - lastRawAngDegree;

		// Removes the wrap at 0/360: last 350 and current 10 give -340, so last becomes -10 and
		// the step is +20.
		if (AngVelocity > 180.0f) {
			currRawAngDegree -= 360.0f;
			AngVelocity = currRawAngDegree - lastRawAngDegree;
		} else if (AngVelocity < -180.0f) {
			lastRawAngDegree -= 360.0f;
			AngVelocity = currRawAngDegree - lastRawAngDegree;
		}

		// Also take into account the distance of the line from the center
		Vector3 deltaForce = position - centrePos;
		float distPressed = deltaForce.magnitude;
		// Scales the close radius by screen width relative to 400 pixels; at 800 px wide the
		// default 60 becomes 120 px.
		float AspectAdj = Camera.main.pixelWidth / 400.0f;
		if (distPressed < (DragDistRange * AspectAdj)) {
			// Close so we cannot just use what we have as the movement
			// will be exponentially bigger
			LastVelocity = AngVelocity;
			// Only the direction is kept, as ±1. Far drags multiply by it, so until a close-range
			// frame has run the far term adds nothing.
			if (LastVelocity > 0.0f)
				LastVelocity = 1.0f;
			else
				LastVelocity = -1.0f;
		} else {
			Vector3 Velocity = position - LastPosition;
			Vector3 VelocityDir = Vector3.Normalize (Velocity);
			// Essentially this is imitating the drag angle, so we start off with no velocity
			// when the count is zero and then just supply a velocity based on how far away 
			// we are from the centre
			float dragDiff = Vector3.Dot (deltaForce, VelocityDir);
			AngVelocity += dragDiff * DragVelocityMult * LastVelocity * (1.0f / AspectAdj);
		}

		IsSettling = false;
	}
}
