/*
 * Sends touches and 3D Touch force through the game's input and checks how the robots and
 * interactables respond. Lever builds a clickable lever that InteractTests also uses. The touch
 * test covers holding to stop the robots, tapping a robot to turn it and its linked twin, and
 * dragging a lever while the robots wait for it to settle. The force test feeds native touches
 * through ForceTouchPlugin and reads PressForce and the animator's WalkSpeed.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Touches on interactables, taps on robots, holding, and 3D touch force through LevelInput
/// </summary>
public class InputTests : GameTest
{
	/// <summary>
	/// Builds a lever on the Interactable layer with a collider, so a touch can hit it; it turns
	/// about its own x axis up to 90 degrees and plays a handle sound.
	/// </summary>
	public static InteractLevelObject Lever(Transform parent, Vector3 position)
	{
		InteractLevelObject lever = Scenes.Add<InteractLevelObject>("Lever", parent);
		lever.transform.localPosition = position;
		lever.gameObject.layer = LayerMask.NameToLayer("Interactable");
		lever.gameObject.AddComponent<BoxCollider>();
		lever.MoveType = InteractLevelObject.MovableType.Lever;
		lever.RotateObject = lever.transform;
		lever.AllowMove = new Vector3(1, 0, 0);
		lever.MaxRotation = 90.0f;
		lever.SFXTurnHandle = Scenes.Add<FadingAudio>("LeverSound", lever.transform);
		return lever;
	}

	static Vector2 OnScreen(Vector3 position)
	{
		// Projects a world point to screen pixels with the main camera, so a touch lands on that
		// object.
		return Camera.main.WorldToScreenPoint(position);
	}

	[Fact]
	public void TouchesMoveInteractablesTurnRobotsAndHoldThem()
	{
		PlayerScript twin = null;
		InteractLevelObject lever = null;
		ReplaceScene(3, () =>
		{
			GameObject level = Scenes.Level(new Vector3(6, 0, 0));
			for (int x = 0; x <= 6; x++)
				Scenes.Block(new Vector3(x, 0, 2), level.transform);
			twin = Scenes.Robot(level.transform, new Vector3(0, 0.5f, 2));
			// The twin is inverted and is linked to the player after the level loads, since the
			// player only exists then.
			twin.InvertedPlayer = true;
			lever = Lever(level.transform, new Vector3(3, 3, -2));
		});
		PlayerScript robot = StartLevel(3);
		robot.LinkedPlayer = twin;
		Assert.True(RunUntil(() => robot.transform.position.x > 2.2f));

		// Holding anywhere stops the robots
		float x = robot.transform.position.x;
		Press(new Vector2(10, 10), 30);
		// A 30-frame hold anywhere moves the robot less than 0.15.
		Assert.True(robot.transform.position.x - x < 0.15f);
		Assert.True(RunUntil(() => robot.transform.position.x > x + 0.5f, 30));

		// A tap on the robot turns it and its linked robot
		Vector3 twinForward = twin.transform.forward;
		// Taps half a unit above the robot's position so the touch hits its body.
		Press(OnScreen(robot.transform.position + Vector3.up * 0.5f), 0);
		Assert.True(robot.transform.forward == Vector3.left);
		// The tap reverses the linked twin's heading as well.
		Assert.True(twin.transform.forward == -twinForward);

		// The lever follows the finger, the robots wait for it to settle
		Vector2 pos = OnScreen(lever.transform.position);
		Host.SetTouches(new Touch { position = pos, phase = TouchPhase.Began });
		Step();
		Assert.True(GameManager.instance.IsInteracting());
		// Ten moves of 5 px drag the finger 50 px along screen x.
		for (int i = 1; i <= 10; i++)
		{
			Host.SetTouches(new Touch { position = pos + new Vector2(i * 5, 0), phase = TouchPhase.Moved });
			Step();
		}
		Assert.True(lever.transform.localRotation.eulerAngles.x > 30.0f);
		x = robot.transform.position.x;
		Host.SetTouches(new Touch { position = pos + new Vector2(50, 0), phase = TouchPhase.Ended });
		Step();
		Host.SetTouches();
		Assert.True(RunUntil(() => !GameManager.instance.IsInteracting(), 60));
		// After release the lever settles at its 90 degree maximum.
		Assert.Equal(90.0f, lever.transform.localRotation.eulerAngles.x, 1);
		// The robot walks -x after the tap, and here it moves less than 0.2 because it waits for
		// the lever to settle.
		Assert.True(robot.transform.position.x - x > -0.2f);
	}

	[Fact]
	public void ForceTouchPressureSlowsTheRobot()
	{
		// The base setup marks 3D Touch unsupported; enabling it here makes the level start
		// tracking.
		ForceTouchPlugin.State = ForceTouchState.Enabled;
		PlayerScript robot = StartLevel(4);
		Assert.True(ForceTouchPlugin.IsTracking());
		Assert.True(RunUntil(() => robot.transform.position.x > 0.5f));

		// A full press pauses it, a lighter one lets it walk slower
		foreach (float force in new float[] { 0.5f, 0.5f, 0.2f, 0.2f })
		{
			ForceTouchPlugin.Touches.Clear();
			ForceTouchPlugin.Touches.Add(new NativeTouch { id = 1, pos = new Vector3(10, 10, 0), force = force });
			Step();
		}
		Assert.Equal(0.2f, GameManager.instance.PressForce);
		Assert.Equal(0.6f, robot.GetComponent<Animator>().GetFloat("WalkSpeed"), 3);

		ForceTouchPlugin.Touches.Clear();
		// With no native touches, the force falls to zero within two frames and the walk speed
		// returns to 1.
		Step(2);
		Assert.Equal(0.0f, GameManager.instance.PressForce);
		Assert.Equal(1.0f, robot.GetComponent<Animator>().GetFloat("WalkSpeed"));
	}
}
