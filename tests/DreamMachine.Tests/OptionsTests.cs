/*
 * Checks the options screen opened from the frontend and the credits scene. Options boots to the
 * frontend and opens the options UI; the tests then call its handlers and check labels, saved
 * settings, logged URL opens, post rewards and scene changes. The credits test rebuilds scene 23
 * for each score and checks localised upper-case text and whether the kite shows.
 */
using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The options screen and the credits
/// </summary>
public class OptionsTests : GameTest
{
	static UIOptionsController Options()
	{
		ToFrontend().ShowOptions();
		Step();
		return Find<UIOptionsController>();
	}

	[Fact]
	public void OptionsSetVolumesTouchAndFacebookAndSaveOnExit()
	{
		// Seeded so the music slider should show the saved value.
		PlayerPrefs.SetFloat("MusicVolume", -8.0f);
		UIOptionsController options = Options();
		// While options are open, the frontend behind them does not take input.
		Assert.False(Find<FrontendHandler>().FrontendGroup.interactable);
		Assert.Equal(-8.0f, options.MusicVolumeSlider.value);
		Assert.Equal("Snap: 0.25", options.SnapText.text);
		Assert.Equal("Scale: 1", options.ScaleText.text);
		Assert.Equal("Player ID - 0", options.PlayerID.text);
		Assert.Equal("Log in to Facebook", options.FacebookLoginText.text);

		options.SFXVolChanged(-20.0f);
		options.MusicVolChanged(-5.0f);
		Assert.Equal(-20.0f, SaveLoad.instance.GetSFXVolume());
		AudioSource ui = UIAudioManager.instance.GetComponents<AudioSource>()[1];
		int sounds = ui.oneShots.Count;
		// Within 8 frames the UI AudioSource plays one more one-shot after the volume change.
		Step(8);
		Assert.Equal(sounds + 1, ui.oneShots.Count);

		options.TouchSnapChanged(0.5f);
		options.TouchScaleChanged(2.0f);
		// The snap setting goes to GameMaster.
		Assert.Equal(0.5f, GameMaster.instance.PressForceSnap);
		Assert.Equal("Scale: 2", options.ScaleText.text);
		options.SecretTouch();
		Step();
		Assert.True(options.Touch1.gameObject.activeSelf);
		// The base setup marks 3D Touch unsupported, so the hidden touch readout says it isn't
		// tracking.
		Assert.Equal("3D Touch isn't tracking", options.Touch1.text);

		options.FacebookLogin();
		Step();
		Assert.Equal("Log out of Facebook", options.FacebookLoginText.text);
		// The login button switches between log in and log out.
		options.FacebookLogin();
		Step();
		Assert.Equal("Log in to Facebook", options.FacebookLoginText.text);

		options.Exit();
		Step();
		Assert.Null(Find<UIOptionsController>());
		Assert.True(Find<FrontendHandler>().FrontendGroup.interactable);
		// Exit writes both volumes to PlayerPrefs.
		Assert.Equal(-20.0f, PlayerPrefs.GetFloat("SFXVolume", 0.0f));
		Assert.Equal(-5.0f, PlayerPrefs.GetFloat("MusicVolume", 0.0f));
	}

	[Fact]
	public void OptionsLinksPostsAndCredits()
	{
		PlayerPrefs.SetInt("PlayerScore", 30);
		UIOptionsController options = Options();
		// URL opens and posts are checked from the captured console output.
		string log = Log(() =>
		{
			options.Rate();
			options.Report();
			options.TestTwitterPost();
			Step();
		});
		Assert.Contains("OpenURL: market://details?id=com.zalravel.DreamMachineAndroid", log);
		Assert.Contains("OpenURL: mailto:support@dreammachine.example?subject=Dream%20Machine%20-%20Issue%20Report&body=", log);
		// The report mail body carries the app version and this device's unique ID, URL-encoded.
		Assert.Contains("Version%3A1%0AUID%3A" + DatabaseInterface.instance.UniqueID, log);
		Assert.Contains("Hello, I'm a test TWITTER message!", log);
		// The Twitter post adds 2 points to the seeded 30.
		Assert.Equal(32, SaveLoad.instance.CurrentScore);
		options.TestFBPost();
		// The Facebook post, made while logged out by the base setup, leaves the score at 32.
		Assert.Equal(32, SaveLoad.instance.CurrentScore);

		options.Credits();
		Step();
		Assert.Equal(23, Application.loadedLevel);
	}

	[Fact]
	public void CreditsShowUpperCasedTextsAndTheKiteForHighScores()
	{
		// Scores one below and at 10000, either side of the kite threshold.
		foreach (int score in new[] { 9999, 10000 })
		{
			PlayerPrefs.SetInt("PlayerScore", score);
			ReplaceScene(23, () =>
			{
				UICreditsController credits = Scenes.Add<UICreditsController>("Credits", null);
				credits.Cred01 = Scenes.Label("Cred01", credits.transform);
				credits.RedKite = Scenes.Make("RedKite", credits.transform);
				credits.LocaliseText = new Text[] { Scenes.Label("Title", credits.transform) };
				// A language key, which the credits replace with its upper-cased text.
				credits.LocaliseText[0].text = "FE.CRED01";
			});
			Boot();
			GameMaster.instance.LoadCredits();
			Step(2);
			UICreditsController shown = Find<UICreditsController>();
			Assert.Equal("DESIGN AND PROGRAMMING", shown.LocaliseText[0].text);
			Assert.Equal("Design and programming - Alex Morgan", shown.Cred01.text);
			Assert.Equal(score >= 10000, shown.RedKite.activeSelf);
			// Host.Reset clears the replaced scene, so the scenes are registered again before the
			// next score.
			Host.Reset();
			Scenes.Register();
		}
		Boot();
		GameMaster.instance.LoadCredits();
		Step(2);
		// The final run uses the example's own credits scene, and its Exit leads to the frontend.
		Find<UICreditsController>().Exit();
		Step();
		Assert.Equal(2, Application.loadedLevel);
	}
}
