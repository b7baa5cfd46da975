/*
 * Checks the action types of ActionLevelObject on an empty level. Each test builds its objects
 * from TriggerTests.Door, sets a type and its fields, and drives them with DoAction,
 * DoActionInReverse or SetProgress. It then advances frames with Step and asserts on animation
 * time, rotation, the camera rig's position and the sounds played.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The action types: animation segments, reverse, trigger on count, counters, rotation, camera moves and the jack boss
/// </summary>
public class ActionTests : GameTest
{
	/// <summary>
	/// Loads a standalone scene holding only a camera rig under a level root, then runs the
	/// caller's extra building inside the same load.
	/// </summary>
	static void EmptyLevel(System.Action build = null)
	{
		LoadStandalone(() =>
		{
			Scenes.Rig(Scenes.LevelRoot());
			if (build != null)
				build();
		});
	}

	/// <summary>
	/// Every action here is a TriggerTests door with 0.2 as its second argument, with only its type
	/// changed.
	/// </summary>
	static ActionLevelObject Make(ActionLevelObject.ActionType type)
	{
		ActionLevelObject action = TriggerTests.Door(null, 0.2f);
		action.Type = type;
		return action;
	}

	[Fact]
	public void AnimPlaysSegmentsReversesAndTriggersOnCount()
	{
		EmptyLevel();
		ActionLevelObject gate = Make(ActionLevelObject.ActionType.Anim);
		ActionLevelObject counter = Make(ActionLevelObject.ActionType.Counter);
		ActionLevelObject door = Make(ActionLevelObject.ActionType.Anim);
		gate.AnimSegments = 4.0f;
		gate.NumActionsForTrigger = 2;
		gate.TriggerObjectOnCount = counter;
		counter.NumActionsForTrigger = 2;
		counter.TriggerObjectOnCount = door;
		AnimationState state = gate.GetComponent<Animation>()["Open"];

		// With AnimSegments 4, each action plays a quarter of the clip. While a segment plays,
		// characters are asked to stop. After 20 frames it rests at 0.25 and no longer stops them,
		// and a second action brings it to 0.5.
		gate.DoAction();
		Assert.True(GameManager.instance.ShouldStopAllCharacters(true));
		Step(20);
		Assert.Equal(0.25f, state.normalizedTime, 3);
		Assert.False(GameManager.instance.ShouldStopAllCharacters(true));
		gate.DoAction();
		Step(20);
		Assert.Equal(0.5f, state.normalizedTime, 3);
		Assert.False(door.GetComponent<Animation>().isPlaying);

		// Reversing makes the speed negative and steps back one segment, from 0.5 to 0.25. The
		// door, two triggers down the chain, starts only once this reverse has been counted as
		// well.
		gate.DoActionInReverse();
		Assert.True(state.speed < 0.0f);
		Assert.True(door.GetComponent<Animation>().isPlaying);
		Step(20);
		Assert.Equal(0.25f, state.normalizedTime, 3);
	}

	[Fact]
	public void RotatableFollowsProgressAroundItsAxis()
	{
		EmptyLevel();
		ActionLevelObject wheel = Make(ActionLevelObject.ActionType.Rotatable);
		wheel.RotationAxis = Vector3.up;
		// Progress 1.25 gives 90 degrees about y, the quarter turn past a full one. With Reverse
		// set, 0.25 gives 270, the same quarter turn the other way.
		wheel.SetProgress(1.25f);
		Assert.Equal(90.0f, wheel.transform.localRotation.eulerAngles.y, 2);
		wheel.Reverse = true;
		wheel.SetProgress(0.25f);
		Assert.Equal(270.0f, wheel.transform.localRotation.eulerAngles.y, 2);
	}

	[Fact]
	public void CameraActionsMoveTheRig()
	{
		EmptyLevel();
		Transform rig = GameManager.instance.transform;
		Vector3 forward = rig.forward;
		ActionLevelObject target = Make(ActionLevelObject.ActionType.SetCameraTarget);
		target.AnimScale = 0.3f;
		target.transform.position = new Vector3(5, 0, 5);
		// The goal is the target pulled back along the rig's forward by CameraDist. After 60
		// frames the rig must have covered at least 98% of its starting distance.
		Vector3 goal = target.transform.position - forward * GameManager.instance.CameraDist;
		float distance = Vector3.Distance(rig.position, goal);
		target.DoAction();
		Step(60);
		Assert.True(Vector3.Distance(rig.position, goal) < distance * 0.02f);

		ActionLevelObject offset = Make(ActionLevelObject.ActionType.SetCameraOffset);
		offset.AnimScale = 0.3f;
		offset.CameraOffset = new Vector3(0, 2, 0);
		Vector3 start = rig.position;
		offset.DoAction();
		Step(60);
		// The offset moves the rig 2 up from where it stood, to within 0.04.
		Assert.True(Vector3.Distance(rig.position, start + new Vector3(0, 2, 0)) < 0.04f);
	}

	[Fact]
	public void JackBossSpringsOutWhenWoundToTheEnd()
	{
		ActionLevelObject jackAnim = null, crank = null;
		EmptyLevel(() =>
		{
			jackAnim = TriggerTests.Door(null);
			crank = Scenes.Add<ActionLevelObject>("JackBox", null);
			crank.Type = ActionLevelObject.ActionType.JackBoss;
			crank.AnimScale = 2.0f;
			BossJackLogic jack = crank.gameObject.AddComponent<BossJackLogic>();
			jack.JackAnim = jackAnim;
			jack.SFXJackOut = Scenes.Clip("Boing");
		});

		// With AnimScale 2, progress 1.9 falls short of the end and the jack stays in its box.
		// Progress 2.0 reaches the end, which calls JackBoxStart. That plays the jack's animation
		// and the Boing one-shot on the AudioSource that BossJackLogic's Awake added.
		crank.SetProgress(1.9f);
		Assert.False(jackAnim.GetComponent<Animation>().isPlaying);
		crank.SetProgress(2.0f);
		Assert.True(jackAnim.GetComponent<Animation>().isPlaying);
		Assert.Equal("Boing", crank.GetComponent<AudioSource>().oneShots[0].name);
		Assert.True(crank.ReachedLimit(0.0f));
	}
}
