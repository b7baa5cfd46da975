using System;
using System.IO;
using UnityEngine;

/// <summary>
/// The host: registers the scenes, boots the game and plays it as a player would,
/// calling the button and animation-event handlers as the engine would
/// </summary>
public static class Program
{
	public static int Main()
	{
		using GameServer server = new GameServer();
		Scenes.ServerURL = server.Url;
		string prefsFile = Path.Combine(AppContext.BaseDirectory, "PlayerPrefs.json");
		Host.PlayerPrefsFile = prefsFile;
		Scenes.Register();
		Host.LoadFirstScene();

		// Boot, then the splash's animation event loads the frontend
		Check(Scenes.RunUntil(() => Application.loadedLevel == 1, 10), "the splash");
		Scenes.Splash.LoadSubLevel();
		Check(Scenes.RunUntil(() => Application.loadedLevel == 2, 10), "the frontend");
		// The frontend logs on to the game server
		Check(Scenes.RunUntil(() => DatabaseInterface.instance.PlayerID != 0, 5000), "the game server");
		FrontendHandler frontend = UnityEngine.Object.FindObjectOfType<FrontendHandler>();
		Debug.Log("Frontend: " + frontend.ChapterText.text + ", " + frontend.LevelText.text + ", score " + frontend.ScoreText.text
			+ ", upgrade " + frontend.UpgradeText.text + (frontend.TimeObject.gameObject.activeSelf ? ", best time " + frontend.BestTime.text : ""));
		frontend.StartGame();

		// Play until the results screen: start each level from its intro
		bool finished = Scenes.RunUntil(() =>
		{
			UILevelIntroController intro = UnityEngine.Object.FindObjectOfType<UILevelIntroController>();
			// The start button, once the intro has faded in
			if (intro && intro.TheCanvasGroup.alpha >= 1.0f)
				intro.StartLevel();
			return GameObject.Find("ResultsScreen(Clone)") != null;
		}, 3000);
		Check(finished, "the results screen");

		PlayerPrefs.Save();
		SaveLoad save = SaveLoad.instance;
		Debug.Log("Summary: player id " + DatabaseInterface.instance.PlayerID + ", score " + save.CurrentScore + ", upgrade level " + save.CurrentUpgrade
			+ ", best time of level 2 (scene 4) " + HelperFunctions.ComposeTimeString(save.GetBestLevelTime(1)) + " (" + save.GetBestLevelTime(1).ToString("F2") + " s)"
			+ ", levels completed " + save.LevelsCompleted + ", PlayerPrefs saved to " + prefsFile);
		return 0;
	}

	static void Check(bool reached, string what)
	{
		if (!reached)
			throw new Exception("The game did not reach " + what);
	}
}
