/*
 * Tests build a level 4 scene around a SequenceLogic and wire it to stub cameras, a curtain
 * animation, a fanfare source, meshes, two robots and the vignette. After starting that level,
 * they call the sequence's animation-event methods directly and check what each one changes. The
 * first test follows the main camera from a named shot to an override camera and back to the game
 * view. The second fires the player, audio, fade and end events in intro order and finishes with
 * the load of level 5.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The intro sequence's animation events
/// </summary>
public class SequenceTests : GameTest
{
	/// <summary>
	/// ReplaceScene only registers this setup for level 4, so the fields are filled when
	/// StartLevel(4) loads the scene. The captured local is read only after that.
	/// </summary>
	static SequenceLogic Sequence()
	{
		SequenceLogic sequence = null;
		ReplaceScene(4, () =>
		{
			GameObject level = Scenes.Level(new Vector3(3, 0, 0));
			sequence = Scenes.Add<SequenceLogic>("Sequence", null);
			// This child's name must equal the string given to ChangeCamera below.
			Scenes.Make("Cam_Shot_04_254_371", sequence.transform);
			// It is nested as Cam_Override then Cam so that the path "Cam_Override/Cam" passed to
			// SetCamera resolves under the sequence.
			Scenes.Make("Cam", Scenes.Make("Cam_Override", sequence.transform).transform);
			Animation anim = Scenes.Add<Animation>("Curtain", sequence.transform);
			sequence.AnimClips = new AnimationClip[] { new AnimationClip { name = "Open" } };
			anim.AddClip(sequence.AnimClips[0], "Open");
			sequence.AnimObjects = new Animation[] { anim };
			sequence.AudioSources = new AudioSource[] { Scenes.Add<AudioSource>("Fanfare", sequence.transform) };
			sequence.PlayerCharacter = level.GetComponentInChildren<PlayerScript>();
			// A second robot, placed 0.5 higher and marked inverted, must reach the same end state
			// as PlayerCharacter in TriggerEndSequenceLogic.
			sequence.PlayerCharacterInverted = Scenes.Robot(level.transform, new Vector3(3, 0.5f, 0));
			sequence.PlayerCharacterInverted.InvertedPlayer = true;
			sequence.PlayerAttach = Scenes.Make("Attach", sequence.transform).transform;
			sequence.PlayerIntroCharacter = Scenes.Add<Animator>("IntroRobot", null);
			sequence.Background = Scenes.Make("Background");
			sequence.TutorialHUDSpin = Scenes.Make("SpinHUD");
			sequence.HideMeshes = new GameObject[] { Scenes.Make("Wall") };
			sequence.ToggleMeshes = new GameObject[] { Scenes.Make("DoorShut"), Scenes.Make("DoorOpen") };
			sequence.Vignette = Find<VignetteController>();
		});
		StartLevel(4);
		return sequence;
	}

	[Fact]
	public void CameraEventsSwitchViewsAndBack()
	{
		SequenceLogic sequence = Sequence();
		Camera cam = Camera.main;
		// These are recorded before any switch, so ResetCamera can be shown to restore the game
		// view's position and vignette scale exactly.
		Vector3 home = cam.transform.localPosition;
		Vector3 vignetteScale = sequence.Vignette.transform.localScale;
		Assert.False(sequence.TutorialHUDSpin.activeSelf);

		sequence.ChangeCamera("Cam_Shot_04_254_371");
		Assert.Equal("Cam_Shot_04_254_371", cam.transform.parent.name);
		Assert.False(cam.orthographic);
		Assert.Equal(40.0f, cam.fieldOfView);
		Assert.False(sequence.HideMeshes[0].activeSelf);
		Assert.False(sequence.Background.activeSelf);
		Assert.True(sequence.Vignette.transform.localScale == new Vector3(1.1f, 1.8f, 1.0f));

		sequence.SetCamera("Cam_Override/Cam");
		Assert.Equal("Cam", cam.transform.parent.name);
		Assert.True(cam.transform.localPosition == Vector3.zero);
		Assert.Equal(270.0f, cam.transform.localRotation.eulerAngles.y, 2);

		sequence.ResetCamera();
		Assert.Same(GameManager.instance.transform, cam.transform.parent);
		Assert.True(cam.orthographic);
		Assert.True(cam.transform.localPosition == home);
		Assert.True(sequence.Vignette.transform.localScale == vignetteScale);
		Assert.True(sequence.Background.activeSelf && sequence.TutorialHUDSpin.activeSelf);
		Assert.True(sequence.PlayerIntroCharacter.GetBool("IsSleeping"));
	}

	[Fact]
	public void PlayerAndEndEventsRunTheSequence()
	{
		SequenceLogic sequence = Sequence();
		PlayerScript robot = sequence.PlayerCharacter;

		sequence.PlayAnims();
		Assert.True(sequence.AnimObjects[0].IsPlaying("Open"));
		sequence.PlayAudio(0);
		Assert.True(sequence.AudioSources[0].isPlaying);
		sequence.StopAudio(0);
		Assert.False(sequence.AudioSources[0].isPlaying);
		sequence.ToggleMesh();
		Assert.True(sequence.ToggleMeshes[1].activeSelf && !sequence.ToggleMeshes[0].activeSelf);
		sequence.FadeToBlack();
		// Thirty steps let the fade reach full black, where _Black is 1.
		Step(30);
		Assert.Equal(1.0f, sequence.Vignette.GetComponent<MeshRenderer>().sharedMaterial.GetFloat("_Black"));
		sequence.FadeFromBlack();

		sequence.AttachPlayer();
		Assert.Same(sequence.PlayerAttach, robot.transform.parent);
		Assert.Same(sequence.PlayerAttach, sequence.PlayerIntroCharacter.transform.parent);
		// Movement is switched off first, so the next assertion proves that AllowInGameInput turns
		// input back on.
		GameMaster.instance.SetInGameMovement(false);
		sequence.AllowInGameInput();
		Assert.True(GameMaster.instance.IsAllowedInGameInput());

		// The test waits until the robot is walking and has dropped below a height of 0.6. This
		// way DisablePlayer acts on a walking robot.
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.Walking && robot.transform.position.y < 0.6f));
		// DisablePlayer toggles the robot: the first call scares it and the second sets it walking
		// again. Each call needs two steps before the state shows.
		sequence.DisablePlayer();
		Step(2);
		Assert.Equal(PlayerScript.State.Scared, robot.PlayerState);
		sequence.DisablePlayer();
		Step(2);
		Assert.Equal(PlayerScript.State.Walking, robot.PlayerState);

		// Both robots end up waiting for the magnet, and a completion time above zero is stamped.
		sequence.TriggerEndSequenceLogic();
		Assert.Equal(PlayerScript.State.WaitingForMagnet, robot.PlayerState);
		Assert.Equal(PlayerScript.State.WaitingForMagnet, sequence.PlayerCharacterInverted.PlayerState);
		Assert.True(GameManager.instance.LevelCompleteTime > 0.0f);
		sequence.EndSequenceResults();
		Assert.NotNull(GameObject.Find("ResultsScreen(Clone)"));
		sequence.LoadNextLevel();
		// One step lets the requested level load happen.
		Step();
		Assert.Equal(5, Application.loadedLevel);
	}
}
