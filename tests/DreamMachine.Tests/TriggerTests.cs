/*
 * Tests build doors as ActionLevelObjects with one "Open" clip and link TriggerLevelObjects to
 * them. They drive the triggers either by letting a robot walk a level or by calling
 * CharacterReached and CharacterRemoved by hand. The sign of the clip speed shows which way a door
 * runs: above zero opens and below zero closes. The cases cover a one-use button that hides its
 * mesh and holds the robots, a toggling switch, a pressure pad that counts robots, and a counted,
 * timed button with forced reverse. They also cover trigger areas that load the next level or show
 * the results.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Buttons, switches, pressure pads and trigger areas driving their actions
/// </summary>
public class TriggerTests : GameTest
{
	// An animated door: its clip plays forward to open and backward to close
	public static ActionLevelObject Door(Transform parent, float length = 0.1f)
	{
		GameObject go = Scenes.Make("Door", parent);
		// The clip length is how long the door's action runs, 0.1 unless given.
		go.AddComponent<Animation>().AddClip(new AnimationClip { name = "Open", length = length }, "Open");
		return go.AddComponent<ActionLevelObject>();
	}

	/// <summary>
	/// This returns the door clip's state so tests can read its speed and so its direction.
	/// </summary>
	static AnimationState Clip(ActionLevelObject door)
	{
		return door.GetComponent<Animation>()["Open"];
	}

	static TriggerLevelObject Trigger(Transform parent, TriggerLevelObject.TriggerType type, ActionLevelObject door)
	{
		TriggerLevelObject trigger = Scenes.Add<TriggerLevelObject>("Trigger", parent);
		trigger.Type = type;
		trigger.ActivateWhenTurnedOn = door;
		return trigger;
	}

	[Fact]
	public void RobotPressesButtonOnceAndHidesItsMesh()
	{
		ActionLevelObject door = null;
		TriggerLevelObject button = null;
		ReplaceScene(3, () =>
		{
			GameObject level = Scenes.Level(new Vector3(3, 0, 0));
			// The level's third child is the block that becomes the button.
			Transform block = level.transform.GetChild(2);
			door = Door(level.transform, 0.5f);
			button = block.gameObject.AddComponent<TriggerLevelObject>();
			button.ActivateWhenTurnedOn = door;
			button.ButtonMesh = Scenes.Make("ButtonMesh", block, new Vector3(0, 0.5f, 0));
		});
		PlayerScript robot = StartLevel(3);
		Assert.True(RunUntil(() => door.GetComponent<Animation>().isPlaying));
		Assert.False(button.ButtonMesh.activeSelf);
		// The robot stands on the button at (1, 0.5, 0) while the door plays.
		Assert.True(robot.transform.position == new Vector3(1, 0.5f, 0));
		// The door's action holds the robots until it is done
		Assert.True(GameManager.instance.ShouldStopAllCharacters(true));
		// Once the 0.5-long door action ends, the robots are released and move on within 30 steps.
		Assert.True(RunUntil(() => robot.transform.position.x > 1.5f, 30));
		Assert.False(GameManager.instance.ShouldStopAllCharacters(true));

		// A second press does nothing, so the door is idle one step later.
		button.CharacterReached(robot);
		Step();
		Assert.False(door.GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void SwitchTogglesAndPressurePadTurnsOffAfterTheLastRobotLeaves()
	{
		ActionLevelObject door = null, padDoor = null;
		TriggerLevelObject toggle = null, pad = null;
		PlayerScript robot = null;
		LoadStandalone(() =>
		{
			GameObject level = Scenes.LevelRoot();
			Scenes.Rig(level);
			door = Door(level.transform);
			padDoor = Door(level.transform);
			toggle = Trigger(level.transform, TriggerLevelObject.TriggerType.DualStateSwitch, door);
			pad = Trigger(level.transform, TriggerLevelObject.TriggerType.PressurePad, padDoor);
			robot = Scenes.Robot(null, new Vector3(0, 10, 0));
		});

		// Each press of the switch flips the door: first opening, then, five steps later, closing
		// while still playing.
		toggle.CharacterReached(robot);
		Assert.True(Clip(door).speed > 0.0f);
		Step(5);
		toggle.CharacterReached(robot);
		Assert.True(Clip(door).speed < 0.0f && door.GetComponent<Animation>().isPlaying);

		// The pad counts robots. After two arrivals, one removal leaves one robot on, so after 10
		// steps the door is still opening.
		pad.CharacterReached(robot);
		pad.CharacterReached(robot);
		Step(5);
		pad.CharacterRemoved(robot);
		Step(10);
		Assert.True(Clip(padDoor).speed > 0.0f);
		// The second removal leaves none, and the pad turns off after a delay: still forward after
		// 6 steps, reversed by 9.
		pad.CharacterRemoved(robot);
		Step(6);
		Assert.True(Clip(padDoor).speed > 0.0f);
		Step(3);
		Assert.True(Clip(padDoor).speed < 0.0f && padDoor.GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void ButtonCountsTimesOutAndForcesReverse()
	{
		ActionLevelObject door = null;
		TriggerLevelObject button = null;
		PlayerScript robot = null;
		LoadStandalone(() =>
		{
			GameObject level = Scenes.LevelRoot();
			Scenes.Rig(level);
			door = Door(level.transform);
			button = Trigger(level.transform, TriggerLevelObject.TriggerType.Button, door);
			button.ActivateTriggerCount = 2;
			button.ButtonTimer = 0.5f;
			button.ForceReverseAction = TriggerLevelObject.ReverseAction.ForceReverse;
			robot = Scenes.Robot(null, new Vector3(0, 10, 0));
		});

		// With ActivateTriggerCount at 2, the first press does nothing. The second press fires
		// with ForceReverse, so the door plays backward.
		button.CharacterReached(robot);
		Assert.False(door.GetComponent<Animation>().isPlaying);
		button.CharacterReached(robot);
		Assert.True(door.Reverse);
		Assert.True(Clip(door).speed < 0.0f);
		// The 0.1-long clip is done after 10 steps, and by 6 more the 0.5 timer has run out.
		Step(10);
		Assert.False(door.GetComponent<Animation>().isPlaying);
		// The timer turns it off: the off action runs the reverse of the forced reverse
		Step(6);
		Assert.True(Clip(door).speed > 0.0f && door.GetComponent<Animation>().isPlaying);
	}

	[Fact]
	public void TriggerAreasLoadTheNextLevelAndShowResults()
	{
		ActionLevelObject lift = null;
		ReplaceScene(3, () =>
		{
			GameObject level = Scenes.Level(new Vector3(3, 0, 0));
			GameObject area = Scenes.Make("NextLevelArea", level.transform, new Vector3(1, 1, 0));
			area.AddComponent<BoxCollider>().isTrigger = true;
			area.AddComponent<TriggerLevelObject>().Type = TriggerLevelObject.TriggerType.LoadNextLevel;
		});
		ReplaceScene(4, () =>
		{
			GameObject level = Scenes.Level(new Vector3(3, 0, 0));
			lift = Door(level.transform);
			GameObject area = Scenes.Make("ResultsArea", level.transform, new Vector3(2, 1, 0));
			area.AddComponent<BoxCollider>().isTrigger = true;
			TriggerLevelObject results = area.AddComponent<TriggerLevelObject>();
			results.Type = TriggerLevelObject.TriggerType.ShowResults;
			results.ActivateWhenTurnedOn = lift;
		});
		PlayerScript robot = StartLevel(3);
		// The LoadNextLevel area sends the game to level 4 before the robot reaches x = 3.
		Assert.True(RunUntil(() => Application.loadedLevel == 4));
		Assert.True(robot.transform.position.x < 3.0f);

		// In level 4, the robot reaching the results area is attached to the lift and waits for
		// the magnet. The lift plays, a completion time is stamped and the score rises above zero.
		robot = PressStart();
		Assert.True(RunUntil(() => GameObject.Find("ResultsScreen(Clone)") != null));
		Assert.Equal(lift.transform, robot.transform.parent);
		Assert.Equal(PlayerScript.State.WaitingForMagnet, robot.PlayerState);
		Assert.True(lift.GetComponent<Animation>().isPlaying);
		Assert.True(GameManager.instance.LevelCompleteTime > 0.0f);
		Assert.True(SaveLoad.instance.CurrentScore > 0);
	}
}
