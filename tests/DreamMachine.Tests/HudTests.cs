/*
 * Checks the in-game HUD and pause menu on a loaded level, finding each UI by its instantiated
 * clone name. The pause test seeds a best time and a score, then checks that pausing freezes time,
 * audio, input and the timer fill, and that Continue undoes each of these. The menu test presses
 * the restart, previous, next and frontend buttons and checks which scene index each one loads,
 * including the last level wrapping to the frontend.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The in-game HUD, the pause menu and the level navigation buttons
/// </summary>
public class HudTests : GameTest
{
	[Fact]
	public void PauseStopsTheGameAndContinueResumesIt()
	{
		// A 10 s best time sets the timer fill; with a score of 30 the next upgrade is the one at
		// 60.
		PlayerPrefs.SetFloat("The first machine_Time", 10.0f);
		PlayerPrefs.SetInt("PlayerScore", 30);
		StartLevel(4);
		UIController hud = GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>();
		Step(90);
		Assert.Equal(1.0f, hud.TouchSlider.value);
		float fill = hud.Timer.fillAmount;
		// After 90 frames of play the timer has drained partly but not fully.
		Assert.True(fill < 1.0f && fill > 0.7f);
		hud.PressureChanged(0.6f);
		Assert.Equal(0.6f, GameManager.instance.PressForce);

		hud.ShowPauseMenu();
		Step();
		UIController pause = GameObject.Find("PauseMenu(Clone)").GetComponent<UIController>();
		Assert.Equal(0.0f, Time.timeScale);
		Assert.True(AudioListener.pause);
		Assert.False(hud.TheCanvasGroup.interactable);
		Assert.False(GameMaster.instance.IsAllowedInGameInput());
		Assert.Equal("30", pause.Score.text);
		// The pause menu shows level 2 for scene index 4.
		Assert.Equal("2", pause.Level.text);
		Assert.Equal("Next upgrade at 60 points", pause.NextUpgrade.text);
		Step(30);
		// The timer stays frozen while the game is paused.
		Assert.Equal(fill, hud.Timer.fillAmount);

		pause.Continue();
		Assert.Null(GameObject.Find("PauseMenu(Clone)"));
		Assert.Equal(1.0f, Time.timeScale);
		Assert.False(AudioListener.pause);
		Assert.True(hud.TheCanvasGroup.interactable);
		Assert.True(GameMaster.instance.IsAllowedInGameInput());
		Step(30);
		// After Continue the timer drains again.
		Assert.True(hud.Timer.fillAmount < fill);
	}

	[Fact]
	public void MenuButtonsLoadTheRightScenes()
	{
		StartLevel(4);
		UIController hud = GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>();
		hud.Restart();
		Step();
		Assert.Equal(4, Application.loadedLevel);
		Assert.NotNull(Find<UILevelIntroController>());

		hud = GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>();
		hud.LoadPreviousLevel();
		Step();
		Assert.Equal(3, Application.loadedLevel);
		GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>().LoadNextLevel();
		Step();
		Assert.Equal(4, Application.loadedLevel);
		// The last level goes back to the frontend
		GameMaster.instance.StartGame(22);
		Step();
		GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>().LoadNextLevel();
		Step();
		Assert.Equal(2, Application.loadedLevel);

		GameMaster.instance.StartGame(4);
		Step();
		GameObject.Find("InGameHUD(Clone)").GetComponent<UIController>().BackToFrontend();
		Step();
		Assert.Equal(2, Application.loadedLevel);
		Assert.Null(GameObject.Find("InGameHUD(Clone)"));
		// Leaving for the frontend removes the HUD and sets time back to normal speed.
		Assert.Equal(1.0f, Time.timeScale);
	}
}
