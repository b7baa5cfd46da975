using System;
using System.Collections.Generic;
using Facebook.Unity;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts from a clean engine with the example's scenes registered, and helpers that play as the host does
/// </summary>
public abstract class GameTest : IDisposable
{
	protected GameTest()
	{
		// Each test gets a fresh engine and plug-in state, so no test sees another's objects,
		// touches, login or post outcome.
		Host.Reset();
		ForceTouchPlugin.State = ForceTouchState.Unsupported;
		ForceTouchPlugin.Touches.Clear();
		FB.LogOut();
		TwitterPost.Outcome = TwitterPost.TwitterReturn.Successful;
		// No game server unless a test starts one: nothing listens here
		Scenes.ServerURL = "http://127.0.0.1:1/php/DreamMachine.php";
		// Registered after the reset, so every test starts from the full scene list; ReplaceScene
		// and LoadStandalone change it for that test only.
		Scenes.Register();
	}

	public void Dispose()
	{
		Host.Reset();
	}

	protected static void Step(int frames = 1)
	{
		// Each frame advances by the fixed FrameTime, so frame counts stand for the same time on
		// every run.
		for (int i = 0; i < frames; i++)
			Host.Step(Scenes.FrameTime);
	}

	protected static T Find<T>() where T : UnityEngine.Object
	{
		return UnityEngine.Object.FindObjectOfType<T>();
	}

	// Boot scene, then the Startup scene
	protected static void Boot()
	{
		Host.LoadFirstScene();
		Step(2);
	}

	protected static FrontendHandler ToFrontend()
	{
		Boot();
		// Goes on from the splash without waiting for it.
		Scenes.Splash.LoadSubLevel();
		Step(2);
		return Find<FrontendHandler>();
	}

	// Loads the level scene and presses start once its intro has faded in
	protected static PlayerScript StartLevel(int scene)
	{
		Boot();
		GameMaster.instance.StartGame(scene);
		return PressStart();
	}

	// The loaded level's intro: start, once it has faded in
	protected static PlayerScript PressStart()
	{
		// One frame so the intro exists before it is looked up.
		Step();
		Assert.True(Scenes.RunUntil(() => Find<UILevelIntroController>().TheCanvasGroup.alpha >= 1.0f, 60));
		Find<UILevelIntroController>().StartLevel();
		return Find<PlayerScript>();
	}

	// A level of the game's own built by the test in place of a scene of the example's
	protected static void ReplaceScene(int index, Action build)
	{
		// Keeps the scene's name, so loading by index still finds it.
		Host.scenes[index] = new KeyValuePair<string, Action>(Host.scenes[index].Key, build);
	}

	// Only this scene, loaded first: the level runs on its own, without the GameMaster
	protected static void LoadStandalone(Action build)
	{
		Host.scenes.Clear();
		Host.AddScene("Test", build);
		Host.LoadFirstScene();
		Step();
	}

	// One finger, held for the frames given, then lifted
	protected static void Press(Vector2 position, int frames)
	{
		Host.SetTouches(new Touch { position = position, phase = TouchPhase.Began });
		Step();
		Host.SetTouches(new Touch { position = position, phase = TouchPhase.Stationary });
		Step(frames);
		Host.SetTouches(new Touch { position = position, phase = TouchPhase.Ended });
		Step();
		Host.SetTouches();
	}

	// What the game logs while the action runs
	protected static string Log(Action action)
	{
		System.IO.TextWriter console = Console.Out;
		System.IO.StringWriter log = new System.IO.StringWriter();
		Console.SetOut(log);
		try
		{
			action();
		}
		finally
		{
			// Restored even if the action throws, so later output is not lost.
			Console.SetOut(console);
		}
		return log.ToString();
	}

	/// <summary>
	/// Gives up after 600 frames by default and returns false.
	/// </summary>
	protected static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		return Scenes.RunUntil(condition, maxFrames);
	}
}
