/*
 * Runs a scene object the player can act on, with its behaviour chosen by Type: Anim plays or
 * scrubs its Animation clips, Rotatable turns the transform, Counter and Tutorial count calls, the
 * camera types pass values to GameManager, and the boss types drive BossJackLogic or
 * BossMonkeyLogic. DoAction starts a discrete action and sets IsDoingAction. Update watches the
 * clip and clears that flag when the clip stops or passes the next segment boundary, then releases
 * GameManager's current action object. SetProgress maps a continuous input value to clip time or
 * rotation, and ReachedLimit tells callers whether such a value is outside the allowed range. Once
 * ActionCompleted is set, DoAction and SetProgress do nothing and ReachedLimit returns true.
 */
using System.Collections.Generic;
using UnityEngine.Assertions;
using UnityEngine;

public class ActionLevelObject : MonoBehaviour {

	public enum ActionType {
		Anim,
		Rotatable,
		Counter,
		SetCameraTarget,
		SetCameraOffset,
		JackBoss,
		MonkeyBoss,
		Tutorial
	}

	public ActionType Type;
	public float AnimScale = 1.0f;
	public bool Loops = true;
	public bool Reverse;
	public bool OnceOnly;
	public bool StopCharacters = true;
	public ActionLevelObject TriggerObjectOnCount;
	/// <summary>
	/// Number of equal parts the clip is split into. Above 1, each DoAction plays only one part.
	/// </summary>
	public float AnimSegments = 1.0f;
	public int NumActionsForTrigger = 4;
	public Vector3 RotationAxis = new Vector3(1.0f,0.0f,0.0f);
	public Vector3 CameraOffset = new Vector3(0.0f,0.0f,0.0f);
	public bool AutoStart;
	public FrontendHandler FrontendHandler;

 	List<string> Animations = new List<string>();
	/// <summary>
	/// Normalized time at which the running segment ends. Update compares the clip's time against
	/// it.
	/// </summary>
	float NextSegmentAnim = 1.0f;
	bool IsDoingAction;
	Vector3 StartRotation;
	bool ActionCompleted;
	int ActionCounter;
	/// <summary>
	/// Normalized position from 0 to 1 reached so far across segments. Update snaps it to each
	/// segment boundary.
	/// </summary>
	float AnimSegmentProgression;

	void Awake() {
		if (Type == ActionType.Anim) {
			Animation animation = transform.gameObject.GetComponent<Animation> ();
			// Clip names are gathered only when no default clip is assigned. The first becomes the
			// default, and DoAction's index picks from this list.
			if (animation && animation.clip == null) {
				foreach (AnimationState state in animation) {
					Animations.Add (state.name);
				}
				if (Animations.Count > 0) {
					animation.clip = animation.GetClip (Animations [0]);
				}
			}
			// Turning off autoplay keeps the object still until DoAction or SetProgress drives it.
			if (animation)
				animation.playAutomatically = false;
		}
		// Captured before AutoStart so that Rotatable angles are always added to the initial pose.
		StartRotation = transform.localRotation.eulerAngles;
		if (AutoStart) {
			DoAction ();
		}

	}

	public void DoActionInReverse() {
		// Flips the direction for this one call and restores the configured value right after.
		Reverse = !Reverse;
		DoAction ();
		Reverse = !Reverse;
	}

	public void DoAction(int index = 0) {
		if (!ActionCompleted) {
			if (!IsDoingAction) {
				if (Type == ActionType.Anim) {
					Animation animation = transform.gameObject.GetComponent<Animation> ();
					if (animation) {
						// Index 0 keeps the current clip, and an index past the end of the list
						// also leaves it unchanged.
						if (index > 0 && Animations.Count > index) {
							animation.clip = animation.GetClip (Animations [index]);
						}
						AnimationState state = animation [animation.clip.name];
						// Segmented play runs from the current progression to the next boundary.
						// With AnimSegments 4 and progression 0.5, forward gives NextSegmentAnim
						// 0.75 and reverse gives 0.25.
						if (AnimSegments > 1.0f) {
							if (Reverse) {
								// Reverse play from the start wraps to the end. For example, from
								// 0 with 4 segments, progression becomes 1 and the target becomes
								// 0.75.
								if (AnimSegmentProgression <= 0.0f) {
									AnimSegmentProgression = 1.0f;
								}
								NextSegmentAnim = AnimSegmentProgression - 1.0f / AnimSegments;
								state.speed = -AnimScale;
							} else {
								// Forward play from the end wraps back to 0, so segments cycle.
								if (AnimSegmentProgression >= 1.0f) {
									AnimSegmentProgression = 0.0f;
								}
								NextSegmentAnim = AnimSegmentProgression + 1.0f / AnimSegments;
								state.speed = AnimScale;
							}
							state.normalizedTime = AnimSegmentProgression;
						} else {
							// Unsegmented play runs the whole clip: forward from the recorded
							// progression, or reverse from the end at negative speed.
							state.normalizedTime = 0;
							if (Reverse) {
								state.time = state.length;
								state.speed = -AnimScale;
							} else {
								state.time = AnimSegmentProgression * state.length;
								state.speed = AnimScale;
							}
						}
						animation.Play ();
						// Registers this object as GameManager's current action object; Update
						// clears it when the clip finishes.
						if (StopCharacters) {
							GameManager.instance.SetCurrentActionObject (this);
						}
						// The counter is never reset. With NumActionsForTrigger 4, the 4th action
						// and every later one trigger the linked object.
						ActionCounter++;
						if (ActionCounter >= NumActionsForTrigger && TriggerObjectOnCount) {
							TriggerObjectOnCount.DoAction ();
						}

					}
				} else if (Type == ActionType.SetCameraTarget) {
					GameManager.instance.SetCameraTarget (transform, AnimScale);
				} else if (Type == ActionType.SetCameraOffset) {
					GameManager.instance.SetCameraOffset (CameraOffset, AnimScale);
				}
				IsDoingAction = true;

				// The monkey boss lowers through BossMonkeyLogic and clears IsDoingAction at once,
				// so it can be hit again straight away.
				if (Type == ActionType.MonkeyBoss) {
					Debug.Log ("Monkey boss action");
					BossMonkeyLogic monkeyLogic = GetComponent<BossMonkeyLogic> ();
					if (monkeyLogic) {
						monkeyLogic.LowerMonkey ();
					}
					ActionCompleted = false;
					IsDoingAction = false;
				}
			}
			// Counter and Tutorial sit outside the IsDoingAction check, so they count every call
			// while not completed.
			if (Type == ActionType.Counter) {
				ActionCounter++;
				if (ActionCounter >= NumActionsForTrigger && TriggerObjectOnCount) {
					TriggerObjectOnCount.DoAction ();
					ActionCompleted = false;
				}
			} else if (Type == ActionType.Tutorial) {
					// The index is passed through to TutorialController.DoAction.
					ActionCounter++;
					TutorialController controller = GetComponent<TutorialController> ();
					if (controller) {
						controller.DoAction (index);
					}
					IsDoingAction = false;


			}
		}
	}

	public void SetProgress(float value) {
		if (ActionCompleted)
			return;

		if (Type == ActionType.Anim) {
			Animation animation = transform.gameObject.GetComponent<Animation> ();

			if (animation) {
				// Dividing by AnimScale sets how much input makes one full cycle. With AnimScale
				// 2, an input of 2 maps to 1.
				value *= 1.0f / AnimScale;

				// Looping keeps only the fraction, so 2.3 gives 0.3 and -0.25 gives 0.75. Reverse
				// mirrors that result, so 0.3 becomes 0.7.
				if (Loops) {
					int v = Mathf.FloorToInt (value);
					value -= v;
					if (Reverse)
						value = 1.0f - value;
				} else {
					// Non-looping input is clamped to 0–1. Reaching the end with OnceOnly locks
					// the object and starts SequenceLogic's animations.
					if (value >= 1.0f) {
						value = 1.0f;
						if (OnceOnly) {
							ActionCompleted = true;
							SequenceLogic logic = GetComponent<SequenceLogic> ();
							if (logic) {
								logic.PlayAnims ();
							}
						}
					} else if (value < 0.0f) {
						value = 0.0f;
					}
				}

				AnimationState state = animation [animation.clip.name];
				state.normalizedTime = value;
				// Speed 0 holds the clip at the given time, so Play only applies the pose.
				state.speed = 0.0f;

				animation.Play ();
			}
			if (FrontendHandler) {
				// The frontend clock receives the same wrapped or clamped value that is used for
				// the clip.
				FrontendHandler.SetClockProgress (value);
			}

		} else if (Type == ActionType.Rotatable) {

			value *= 1.0f / AnimScale;
			int v = Mathf.FloorToInt (value);
			value -= v;
			if (Reverse)
				value = 1.0f - value;

			// The fraction is turned into degrees about RotationAxis. For example, 0.25 around the
			// x axis adds 90° to StartRotation.
			Vector3 rot = RotationAxis * value;
			Vector3 addedRot = StartRotation + (rot * 360.0f);

			transform.localRotation = Quaternion.Euler (addedRot);

		} else if (Type == ActionType.JackBoss) {

			value *= 1.0f / AnimScale;
			bool finished = false;
			// The jack boss finishes when the scaled input reaches 1 or -1. This releases
			// GameManager's action and interaction objects and starts the jack box.
			if (value >= 1.0f) {
				finished = true;
			} else if (value <= -1.0f) {
				finished = true;
			}
			if (finished) {
				ActionCompleted = true;
				GameManager.instance.SetCurrentActionObject (null);
				GameManager.instance.SetCurrentInteractingObject (null);
				BossJackLogic logic = GetComponent<BossJackLogic> ();
				if (logic) {
					logic.JackBoxStart ();
				}
			}

		}
	}



	public bool ReachedLimit(float value) {
		if (ActionCompleted)
			return true;
		
		// Looping objects never report a limit.
		if (!Loops) {
			float progress = value * (1.0f / AnimScale);

			if (FrontendHandler) {
				float maxProg = 1.0f;
				if (SaveLoad.instance) {
					// With a FrontendHandler, progress is capped at the fraction of levels
					// completed. For example, 3 completed of kNumLevels 10 blocks progress above
					// 0.3; the float cast avoids integer division.
					maxProg = SaveLoad.instance.LevelsCompleted / (float)GameMaster.CommonDefs.kNumLevels;
				}
				if (progress > maxProg)
					return true;
				if (progress < 0.0f)
					return true;
			} else {
				if (progress > 1.0f)
					return true;
				if (progress < 0.0f)
					return true;
			}
		}
		return false;
	}

	void Update () {
		if (IsDoingAction) { 
			Animation animation = transform.gameObject.GetComponent<Animation> ();
			if (animation) {
				// A segment ends when time passes NextSegmentAnim or the clip stops. Both
				// progression and time are snapped to the boundary so the next DoAction continues
				// exactly from it.
				if (AnimSegments > 1.0f) {
					AnimationState state = animation [animation.clip.name];
					bool hasStopped = !animation.IsPlaying (animation.clip.name);
					
					float now = state.normalizedTime;
					bool reachedEnd = false;
					if (Reverse) {
						if (now <= NextSegmentAnim || hasStopped) {
							AnimSegmentProgression = NextSegmentAnim;
							state.normalizedTime = NextSegmentAnim;
							reachedEnd = true;
						}
					} else {
						if (now >= NextSegmentAnim || hasStopped) {
							AnimSegmentProgression = NextSegmentAnim;
							state.normalizedTime = NextSegmentAnim;
							reachedEnd = true;
						}					
					}
					if (reachedEnd) {
						state.speed = 0;
						IsDoingAction = false;
						if (StopCharacters) {
							GameManager.instance.SetCurrentActionObject (null);
						}
					}
				} else if (!animation.IsPlaying (animation.clip.name)) {
					if (StopCharacters) {
						GameManager.instance.SetCurrentActionObject (null);
					}
					IsDoingAction = false;
				}
			}
		}
	}

	
}
