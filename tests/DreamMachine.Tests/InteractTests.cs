/*
 * Moves rotatable, lever, pulley and pump objects with StartMove, MoveObject and StopMove, the
 * calls the game's input makes, and checks the objects and the actions they drive. Interactable
 * loads a standalone level holding one object; Action attaches a non-looping door as that object's
 * only action; Drag plays a straight finger path. The checks read rotations, rope scales, pump
 * counts and how far each action's animation has run.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Rotatable, lever, pulley and pump objects moved as LevelInput moves them, driving their actions
/// </summary>
public class InteractTests : GameTest
{
	// The object alone in a level; its actions are made once the level runs
	static InteractLevelObject Interactable(InteractLevelObject.MovableType type, Vector3 allowMove, float maxRotation)
	{
		// Filled in by the scene-build callback, which runs inside LoadStandalone.
		InteractLevelObject io = null;
		LoadStandalone(() =>
		{
			GameObject level = Scenes.LevelRoot();
			Scenes.Rig(level);
			// Starts from the InputTests lever, then overrides its type and limits.
			io = InputTests.Lever(level.transform, Vector3.zero);
			io.MoveType = type;
			io.AllowMove = allowMove;
			io.MaxRotation = maxRotation;
			// Start and End clips are played as one-shots when the move begins and ends.
			io.SFXStartClip = Scenes.Clip("Start");
			io.SFXEndClip = Scenes.Clip("End");
		});
		return io;
	}

	// The one action the object drives
	static ActionLevelObject Action(InteractLevelObject io, ActionLevelObject.ActionType type, float animScale)
	{
		// The door has no parent; its type, looping and scale are then set for the test.
		ActionLevelObject action = TriggerTests.Door(null, 1.0f);
		action.Type = type;
		action.Loops = false;
		action.AnimScale = animScale;
		io.ActionObjects = new ActionLevelObject[] { action };
		return action;
	}

	// Moves the finger from start by step each frame, then lifts it
	static void Drag(InteractLevelObject io, Vector2 start, Vector2 step, int frames)
	{
		// Each MoveObject call is followed by a frame step so the object can update before the
		// next move.
		io.StartMove(start);
		for (int i = 1; i <= frames; i++)
		{
			io.MoveObject(start + step * i);
			Step();
		}
		io.StopMove();
	}

	[Fact]
	public void RotatableTurnsItsActionThenSnapsAndSettles()
	{
		InteractLevelObject io = Interactable(InteractLevelObject.MovableType.Rotatable, Vector3.up, 0.0f);
		ActionLevelObject turntable = Action(io, ActionLevelObject.ActionType.Rotatable, 1.0f);
		turntable.RotationAxis = Vector3.up;
		Step();

		Vector2 centre = Camera.main.WorldToScreenPoint(io.transform.position);
		// The finger starts 50 px right of the object's centre on screen.
		io.StartMove(centre + new Vector2(50, 0));
		Assert.True(GameManager.instance.IsInteracting());
		for (int i = 1; i <= 8; i++)
		{
			// Eight 12 degree clockwise steps turn the finger 96 degrees around the centre.
			float angle = -i * 12.0f * Mathf.Deg2Rad;
			io.MoveObject(centre + new Vector2(50 * Mathf.Cos(angle), 50 * Mathf.Sin(angle)));
			Step();
		}
		io.StopMove();
		AudioSource startEnd = io.GetComponents<AudioSource>()[0];
		// Both one-shots go to the object's first AudioSource, in start then end order.
		Assert.Equal(new[] { "Start", "End" }, startEnd.oneShots.ConvertAll(c => c.name));
		Assert.True(RunUntil(() => !GameManager.instance.IsInteracting(), 90));
		float turned = io.transform.localRotation.eulerAngles.y;
		// After release the rotation snaps to a multiple of 90 degrees beyond 45.
		Assert.True(turned > 45.0f && Mathf.Abs(turned % 90.0f) < 0.01f);
		// The turntable action matches the object's final yaw.
		Assert.Equal(turned, turntable.transform.localRotation.eulerAngles.y, 1);
	}

	[Fact]
	public void LeverStopsAtItsActionsLimitAndCompletes()
	{
		InteractLevelObject io = Interactable(InteractLevelObject.MovableType.Lever, Vector3.right, 90.0f);
		ActionLevelObject door = Action(io, ActionLevelObject.ActionType.Anim, 0.5f);
		io.SnapRotation = 45.0f;
		io.SFXTurnHandle = null; // no handle sound
		// Drags 80 px to the right over 8 frames.
		Drag(io, new Vector2(400, 300), new Vector2(10, 0), 8);
		Step(30);
		// The lever stops at 45 degrees and the door animation has run to its end.
		Assert.Equal(45.0f, io.transform.localRotation.eulerAngles.x, 1);
		Assert.Equal(1.0f, door.GetComponent<Animation>()["Open"].normalizedTime, 2);

		io.StartMove(new Vector2(400, 300));
		// Once completed, the lever will not start moving again.
		Assert.False(io.Moving());
	}

	[Fact]
	public void LeverWithNegativeLimitDrivesItsActionToTheEnd()
	{
		InteractLevelObject io = Interactable(InteractLevelObject.MovableType.Lever, Vector3.right, -60.0f);
		ActionLevelObject door = Action(io, ActionLevelObject.ActionType.Anim, 1.0f);
		io.SnapRotation = 60.0f;
		// Drags left so the lever turns toward its negative limit.
		Drag(io, new Vector2(400, 300), new Vector2(-10, 0), 12);
		Step(30);
		// 300 degrees is -60 as Unity reports euler angles in 0 to 360.
		Assert.Equal(300.0f, io.transform.localRotation.eulerAngles.x, 1);
		Assert.Equal(1.0f, door.GetComponent<Animation>()["Open"].normalizedTime, 2);
	}

	[Fact]
	public void PulleyRescalesItsRopes()
	{
		InteractLevelObject io = Interactable(InteractLevelObject.MovableType.Pulley, Vector3.right, 180.0f);
		// Rope1 starts three times as long as Rope2, which keeps the default scale of 1.
		io.Rope1 = Scenes.Make("Rope1", io.transform).transform;
		io.Rope1.localScale = new Vector3(1, 3, 1);
		io.Rope2 = Scenes.Make("Rope2", io.transform).transform;
		io.RotateObject = Scenes.Make("Wheel", io.transform).transform;
		Step();

		// Ten 6 px steps drag the finger down.
		Drag(io, new Vector2(400, 300), new Vector2(0, -6), 10);
		float rope1 = io.Rope1.localScale.y, rope2 = io.Rope2.localScale.y;
		Assert.True(rope1 < 3.0f && rope2 > 1.0f);
		// One rope gets longer by as much as the other gets shorter, so their total stays at 3 + 1
		// = 4.
		Assert.Equal(4.0f, rope1 + rope2, 3);
		// The pulley object itself moves down with the drag.
		Assert.True(io.transform.position.y < 0.0f);
	}

	[Fact]
	public void PumpStrokesCountAndAddUpOnItsAction()
	{
		InteractLevelObject io = Interactable(InteractLevelObject.MovableType.Pump, Vector3.right, 90.0f);
		ActionLevelObject tank = Action(io, ActionLevelObject.ActionType.Anim, 8.0f);
		for (int stroke = 1; stroke <= 2; stroke++)
		{
			// Up to the top counts a stroke, then back down
			Drag(io, new Vector2(400, 300), new Vector2(20, 0), 6);
			Assert.Equal(stroke, io.PumpCount);
			Assert.True(io.PumpReturn);
			Drag(io, new Vector2(520, 300), new Vector2(-20, 0), 6);
			Assert.False(io.PumpReturn);
			// Ten frames let the pump settle between strokes.
			Step(10);
		}
		// After two full strokes the pump is back at rest and the tank animation has advanced a
		// quarter of the way.
		Assert.Equal(0.0f, io.transform.localRotation.eulerAngles.x, 1);
		Assert.Equal(0.25f, tank.GetComponent<Animation>()["Open"].normalizedTime, 3);
	}
}
