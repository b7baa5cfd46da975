/*
 * Drives the game from the outside through the shared GameTest helpers and checks what the player
 * sees and what is saved. It seeds PlayerPrefs before booting, then covers loading the save, the
 * frontend handle picking a level, the level intro, the robot's walk to the exit and the points
 * and best time written at level end. Tests depend on the boot order: boot scene, then startup,
 * then frontend or a level scene chosen by index. TurnHandle plays a circling finger; the other
 * tests step frames and wait on conditions with RunUntil.
 */
using System;
using System.Linq;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Boot, frontend, level intro, robot walking, level end and score
/// </summary>
public class GameFlowTests : GameTest
{
	[Fact]
	public void BootLoadsSavedDataAndStartup()
	{
		// Seeds the save before Boot, so each value below is read back at startup; the best-time
		// key is the level's name followed by "_Time".
		PlayerPrefs.SetInt("PlayerScore", 70);
		PlayerPrefs.SetInt("LevelsCompleted", 2);
		PlayerPrefs.SetFloat("The first machine_Time", 12.5f);
		PlayerPrefs.SetFloat("SFXVolume", -10.0f);
		Boot();

		// Two steps after the first scene, the Startup scene (index 1) is loaded.
		Assert.Equal(1, Application.loadedLevel);
		SaveLoad save = SaveLoad.instance;
		Assert.Equal(70, save.CurrentScore);
		// 70 points is past the 20 and 60 thresholds but short of 120, so the upgrade level is 2.
		Assert.Equal(2, save.CurrentUpgrade);
		Assert.Equal(2, save.LevelsCompleted);
		// The level named in the seeded key is save index 1.
		Assert.Equal(12.5f, save.GetBestLevelTime(1));
		Assert.Equal(-10.0f, save.GetSFXVolume());
		Assert.True(Facebook.Unity.FB.IsInitialized);
		PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
		// The saved score is also posted to the leaderboard when the game boots.
		Assert.Equal(70, platform.scores["YOUR_LEADERBOARD_ID"]);
		Assert.Equal(100.0, platform.achievements["YOUR_ACHIEVEMENT_ID_2"]);
		Assert.False(platform.achievements.ContainsKey("YOUR_ACHIEVEMENT_ID_3"));
	}

	// Turns the frontend handle clockwise with a finger circling it
	static void TurnHandle(int frames)
	{
		// Makes frames + 1 touch samples: the first is Began and the rest are Moved.
		for (int i = 0; i <= frames; i++)
		{
			// Each frame moves the finger a further 10 degrees; the negative angle turns it
			// clockwise on screen.
			float angle = -i * 10.0f * Mathf.Deg2Rad;
			// The finger stays 100 px from (400, 300), the centre it circles.
			Vector2 pos = new Vector2(400 + 100 * Mathf.Cos(angle), 300 + 100 * Mathf.Sin(angle));
			Host.SetTouches(new Touch { position = pos, phase = i == 0 ? TouchPhase.Began : TouchPhase.Moved });
			Host.Step(Scenes.FrameTime);
		}
		// Lifts the finger at angle 0, then clears the touches so no finger is held on later
		// frames.
		Host.SetTouches(new Touch { position = new Vector2(500, 300), phase = TouchPhase.Ended });
		Host.Step(Scenes.FrameTime);
		Host.SetTouches();
	}

	[Fact]
	public void FrontendHandlePicksLevelsUpToCompletedAndStartsGame()
	{
		// One completed level lets the handle reach level 2 but not beyond.
		PlayerPrefs.SetInt("LevelsCompleted", 1);
		PlayerPrefs.SetInt("PlayerScore", 1234);
		FrontendHandler frontend = ToFrontend();
		Assert.Equal("Chapter 1", frontend.ChapterText.text);
		Assert.Equal("1. \"Once upon a time...\"", frontend.LevelText.text);
		// Shows the score with a thousands separator.
		Assert.Equal("1,234", frontend.ScoreText.text);

		// 60 frames at 10 degrees each turn the finger 600 degrees; the extra 60 steps give the
		// handle time to settle.
		TurnHandle(60);
		Step(60);
		Assert.Equal("2. \"The first machine\"", frontend.LevelText.text);
		Assert.Equal(180.0f, Find<InteractLevelObject>().transform.localRotation.eulerAngles.z, 1);

		frontend.StartGame();
		// The second StartGame call has no effect: NumGames is still 1 afterwards.
		frontend.StartGame();
		Step();
		// Level 2 is at scene index 4 and at save index 1.
		Assert.Equal(4, Application.loadedLevel);
		Assert.Equal(1, SaveLoad.instance.NumGames);
		Assert.Equal(1, GameMaster.instance.GetCurrentLevelIndex());
	}

	[Fact]
	public void EverySavableLevelLoadsALevelNamedInTheLanguageFile()
	{
		Boot();
		foreach (GameMaster.LevelInfo info in GameMaster.instance.SavableLevels)
		{
			// Captures the console during each start, so a missing language key shows up in the
			// log.
			string log = Log(() =>
			{
				GameMaster.instance.StartGame(info.Index);
				Step(2);
			});
			Assert.NotNull(Find<PlayerScript>());
			Assert.Equal(info.Name, Find<UILevelIntroController>().LevelName.text);
			// Fails if any level name or intro text lacks a translation.
			Assert.DoesNotContain("no text for the key", log);
		}
	}

	[Fact]
	public void IntroShowsLevelAndFreezesTimeUntilStart()
	{
		// 75 seconds should show as "01:15" on the intro.
		PlayerPrefs.SetFloat("The first machine_Time", 75.0f);
		PlayerPrefs.SetInt("PlayerScore", 12);
		// Last played: save index 4, a number that is also this level's scene index
		PlayerPrefs.SetInt("LastSaveLevelIndex", 4);
		Boot();
		GameMaster.instance.StartGame(4);
		Step(2);
		UILevelIntroController intro = Find<UILevelIntroController>();
		Assert.Equal("Chapter 1", intro.Chapter.text);
		Assert.Equal("Part 2", intro.Part.text);
		Assert.Equal("The first machine", intro.LevelName.text);
		Assert.Equal("01:15", intro.BestTime.text);
		Assert.Equal("12", intro.TotalScore.text);
		// The intro holds time at zero until StartLevel is called.
		Assert.Equal(0.0f, Time.timeScale);

		// Waits up to 60 frames for the intro to finish fading in.
		Assert.True(RunUntil(() => intro.TheCanvasGroup.alpha >= 1.0f, 60));
		intro.StartLevel();
		Assert.Equal(1.0f, Time.timeScale);
		// Once started, the intro removes itself within 60 frames and the play is counted.
		Assert.True(RunUntil(() => !Find<UILevelIntroController>(), 60));
		Assert.Equal(1, SaveLoad.instance.NumPlays);
	}

	[Fact]
	public void RobotIsDroppedWalksTurnsAndReachesExit()
	{
		PlayerScript robot = StartLevel(4);
		// The robot starts held by the magnet and only walks after it has dropped to the floor (y
		// about 0.5).
		Assert.Equal(PlayerScript.State.WaitingForMagnet, robot.PlayerState);
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.Walking && robot.transform.position.y < 0.51f));

		// In this scene the robot first walks along +x and then turns to walk along +z.
		Assert.True(RunUntil(() => robot.transform.position.x > 1.5f));
		Assert.True(robot.transform.forward == Vector3.right);
		Assert.True(RunUntil(() => robot.transform.position.z > 0.5f));
		Assert.True(robot.transform.forward == Vector3.forward);

		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.WaitingForMagnet));
		// The robot stops exactly on the exit square and goes back to WaitingForMagnet, with a
		// completion time recorded.
		Assert.True(robot.transform.position == new Vector3(2, 0.5f, 2));
		Assert.True(GameManager.instance.LevelCompleteTime > 0.0f);
	}

	[Fact]
	public void ConveyorTurnsTheRobotTheWayItPushes()
	{
		// Replaces scene 4 with a path from (2, 0, 0) to (2, 0, 2), plus one more block at x = 3.
		ReplaceScene(4, () =>
		{
			GameObject level = Scenes.Level(new Vector3(2, 0, 0), new Vector3(2, 0, 2));
			Scenes.Block(new Vector3(3, 0, 0), level.transform);
			LevelObject conveyor = level.GetComponentsInChildren<LevelObject>().First(block => block.transform.position == new Vector3(2, 0, 0));
			conveyor.IsConveyor = true;
			// A yaw of 180 sets the way the conveyor pushes the robot.
			conveyor.transform.rotation = Quaternion.Euler(0, 180, 0);
		});
		PlayerScript robot = StartLevel(4);
		Assert.True(RunUntil(() => robot.transform.position.z > 0.5f));
		Assert.True(robot.transform.forward == Vector3.forward);
		// The second condition ends the wait early if the robot heads back below z = 0.5, so the
		// position check fails at once instead of timing out.
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.WaitingForMagnet || robot.transform.position.z < 0.5f));
		Assert.True(robot.transform.position == new Vector3(2, 0.5f, 2));
	}

	[Fact]
	public void LevelEndSavesBestTimeAwardsPointsAndShowsResults()
	{
		StartLevel(4);
		Assert.True(RunUntil(() => GameObject.Find("ResultsScreen(Clone)") != null));
		float time = GameManager.instance.LevelCompleteTime;
		// One base point plus the time score for a 60 s, 50 point level; the score starts at zero,
		// so the award is also the whole score.
		int points = 1 + HelperFunctions.TimeToScore(time, 60, 50);
		Assert.Equal(points, GameManager.instance.AwardPoints);
		Assert.Equal(points, SaveLoad.instance.CurrentScore);
		Assert.Equal(time, PlayerPrefs.GetFloat("The first machine_Time", 0.0f));
		// Finishing level 2 raises LevelsCompleted to 2.
		Assert.Equal(2, PlayerPrefs.GetInt("LevelsCompleted", 0));
		Assert.True(GameMaster.instance.PendingUpgrade);

		// Again, held for a second on the way: slower, so only the base points
		GameMaster.instance.ReloadCurrentScene();
		PlayerScript robot = PressStart();
		Assert.True(RunUntil(() => robot.transform.position.x > 1.0f));
		// A finger held in the corner stops the robots for 30 frames, which makes this run slower
		// than the first.
		Host.SetTouches(new Touch { position = new Vector2(10, 10), phase = TouchPhase.Began });
		Step();
		Host.SetTouches(new Touch { position = new Vector2(10, 10), phase = TouchPhase.Stationary });
		Step(30);
		Host.SetTouches(new Touch { position = new Vector2(10, 10), phase = TouchPhase.Ended });
		Step();
		Host.SetTouches();
		Assert.True(RunUntil(() => GameObject.Find("ResultsScreen(Clone)") != null));
		Assert.True(GameManager.instance.LevelCompleteTime > time);
		// A slower time earns only the base point, and the best time stays at the first run's
		// value.
		Assert.Equal(1, GameManager.instance.AwardPoints);
		Assert.Equal(points + 1, SaveLoad.instance.CurrentScore);
		Assert.Equal(time, SaveLoad.instance.GetBestLevelTime(1));
	}
}
