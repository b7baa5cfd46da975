/*
 * Tests boot the game and drive SocialHandler and Leaderboards through the Facebook and Google
 * Play APIs as the test setup provides them. They check login state, the user details copied on
 * sign in, and the 2-point sharing bonus and its limit while the upgrade screen is open. They also
 * check the scores, achievements and log lines that sign in and the screens produce. The Twitter
 * test sets TwitterPost's outcome before sharing and steps frames so the post is polled to its
 * end.
 */
using Facebook.Unity;
using GooglePlayGames;
using UnityEngine;
using Xunit;

/// <summary>
/// Facebook, Twitter and the posting bonus; Google Play sign in, scores, achievements and their screens
/// </summary>
public class SocialTests : GameTest
{
	[Fact]
	public void FacebookLogsInSharesAndTheBonusComesOncePerUpgradeScreen()
	{
		PlayerPrefs.SetInt("PlayerScore", 30);
		Boot();
		SocialHandler social = SocialHandler.instance;
		Assert.True(FB.IsInitialized);
		Assert.False(social.IsFBLoggedIn());

		// Signing in copies the access token's user id, the name and an email built from the name.
		social.FacebookLogin();
		Assert.True(social.IsFBLoggedIn());
		Assert.Equal(AccessToken.CurrentAccessToken.UserId, social.FBUserID);
		Assert.Equal(System.Environment.UserName, social.FBName);
		Assert.Equal(System.Environment.UserName + "@localhost", social.FBUserEmail);

		// While the upgrade screen is open, only the first share pays: 30 → 32, then still 32.
		// After the screen is hidden, a share pays again, 32 → 34.
		GameMaster.instance.ShowUpgradeScreen();
		social.FacebookShare("I did it!");
		Assert.Equal(32, SaveLoad.instance.CurrentScore);
		social.FacebookShare("Again!");
		Assert.Equal(32, SaveLoad.instance.CurrentScore);
		GameMaster.instance.HideUpgradeScreen();
		social.FacebookShare("Once more!");
		Assert.Equal(34, SaveLoad.instance.CurrentScore);

		// A second FacebookLogin call logs out rather than in.
		social.FacebookLogin();
		Assert.False(social.IsFBLoggedIn());
	}

	[Fact]
	public void TwitterShareIsPolledToItsOutcome()
	{
		PlayerPrefs.SetInt("PlayerScore", 30);
		Boot();
		// The outcome must be set before sharing. A cancelled post is logged and awards nothing,
		// so the score stays 30.
		TwitterPost.Outcome = TwitterPost.TwitterReturn.Cancelled;
		string log = Log(() =>
		{
			SocialHandler.instance.TwitterShare("Cancelled post");
			Step(2);
		});
		Assert.Contains("Twitter post cancelled", log);
		Assert.Equal(30, SaveLoad.instance.CurrentScore);

		TwitterPost.Outcome = TwitterPost.TwitterReturn.Successful;
		SocialHandler.instance.TwitterShare("Good post");
		// Three steps let the poll see success, record the message and award 2 points, 30 → 32.
		Step(3);
		Assert.Equal("Good post", TwitterPost.LastMessage);
		Assert.Equal(32, SaveLoad.instance.CurrentScore);
	}

	[Fact]
	public void GooglePlaySignsInAndGetsScoresAndAchievements()
	{
		PlayerPrefs.SetInt("PlayerScore", 20);
		PlayerPrefs.SetInt("LevelsCompleted", 10);
		Boot();
		Assert.Equal(System.Environment.UserName, Leaderboards.instance.LocalUserName);
		Assert.Equal(Social.localUser.id, PlayerPrefs.GetString("GCID", ""));
		PlayGamesPlatform platform = (PlayGamesPlatform)Social.Active;
		// On boot, the saved score of 20 is posted, and with 10 levels completed exactly these
		// three achievements are present, in this order.
		Assert.Equal(20, platform.scores["YOUR_LEADERBOARD_ID"]);
		Assert.Equal(new[] { "YOUR_ACHIEVEMENT_ID_1", "YOUR_ACHIEVEMENT_ID_3", "YOUR_ACHIEVEMENT_ID_4" }, platform.achievements.Keys);

		// AddPoints posts the new total, 20 + 45 = 65, and unlocks achievement 2.
		SaveLoad.instance.AddPoints(45);
		Assert.Equal(65, platform.scores["YOUR_LEADERBOARD_ID"]);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_2", platform.achievements.Keys);
		string log = Log(() =>
		{
			Leaderboards.instance.ShowLeaderboards();
			Leaderboards.instance.ShowAchievements();
			SocialHandler.instance.GotoGDFacebook();
			SocialHandler.instance.GotoGDTwitter();
		});
		Assert.Contains("Leaderboards: YOUR_LEADERBOARD_ID 65", log);
		Assert.Contains("YOUR_ACHIEVEMENT_ID_2 100%", log);
		Assert.Contains("OpenURL: http://m.facebook.com/ZalraVel", log);
		Assert.Contains("OpenURL: http://m.twitter.com/ZalraVel", log);
	}
}
