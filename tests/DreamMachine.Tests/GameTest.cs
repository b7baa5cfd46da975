using System;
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
		Host.Reset();
		ForceTouchPlugin.State = ForceTouchState.Unsupported;
		ForceTouchPlugin.Touches.Clear();
		FB.LogOut();
		Scenes.Register();
	}

	public void Dispose()
	{
		Host.Reset();
	}

	protected static void Step(int frames = 1)
	{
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
		Scenes.Splash.LoadSubLevel();
		Step(2);
		return Find<FrontendHandler>();
	}

	// Loads the level scene and presses start once its intro has faded in
	protected static PlayerScript StartLevel(int scene)
	{
		Boot();
		GameMaster.instance.StartGame(scene);
		Step();
		Assert.True(Scenes.RunUntil(() => Find<UILevelIntroController>().TheCanvasGroup.alpha >= 1.0f, 60));
		Find<UILevelIntroController>().StartLevel();
		return Find<PlayerScript>();
	}

	protected static bool RunUntil(Func<bool> condition, int maxFrames = 600)
	{
		return Scenes.RunUntil(condition, maxFrames);
	}
}
