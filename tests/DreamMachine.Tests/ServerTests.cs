/*
 * Tests run a local GameServer with queued reply fields and point the game at it. On reaching the
 * front end, they check the query the game sent and how each reply field changes the message,
 * score, levels and upgrade, both in memory and on screen. A second log on under the same id shows
 * which fields overwrite and which only raise. Without a server set up, the last test checks that
 * a failed request is logged and leaves the id and score untouched.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The log on to the game server and what its reply does to the game
/// </summary>
public class ServerTests : GameTest
{
	[Fact]
	public void LogOnSendsFiguresAndTheReplyChangesTheGame()
	{
		using GameServer server = new GameServer();
		Scenes.ServerURL = server.Url;
		PlayerPrefs.SetInt("PlayerScore", 30);
		PlayerPrefs.SetInt("LevelsCompleted", 1);
		// All four fields are applied on the one log on. The assertions show 30 + 5 = 35 points,
		// levels set to 4, upgrade set to 3, and a message shown.
		server.QueueReply("message=Hello from the machine");
		server.QueueReply("predac=5");
		server.QueueReply("wrent=4");
		server.QueueReply("bartle=3");
		FrontendHandler frontend = ToFrontend();
		// Log on is asynchronous: the test waits, with a limit of 5000, until an id arrives, then
		// steps twice more for the reply to be applied.
		Assert.True(RunUntil(() => DatabaseInterface.instance.PlayerID != 0, 5000));
		Step(2);

		DatabaseInterface db = DatabaseInterface.instance;
		Assert.Contains("uniqueID=" + db.UniqueID, server.LastQuery);
		Assert.Contains("&score=30&upgrade=1&pred=decal&levels=1&numGames=0&numPlays=0", server.LastQuery);
		Assert.Contains("&vers=1", server.LastQuery);
		Assert.Equal(1, db.PlayerID);
		Assert.Equal("Hello from the machine", Find<UIGDMessageController>().GDMessage.text);
		Assert.False(db.PendingMessage);
		Assert.Equal(35, SaveLoad.instance.CurrentScore);
		Assert.Equal(4, SaveLoad.instance.LevelsCompleted);
		Assert.Equal(3, SaveLoad.instance.CurrentUpgrade);
		Assert.Equal("35", frontend.ScoreText.text);
		Assert.Equal("4", frontend.UpgradeText.text);
		Assert.Equal(4, PlayerPrefs.GetInt("LevelsCompleted", 0));

		// The next log on: the same id; the score is set, lower levels and upgrades are ignored
		Find<UIGDMessageController>().Exit();
		// Worked through, 100 replaces 35, while 2 < 4 and 1 < 3 leave the levels and upgrade as
		// they were.
		server.QueueReply("gromp=100");
		server.QueueReply("wrent=2");
		server.QueueReply("bartle=1");
		// The id is cleared so that the wait below detects the new log on. The server gives out id
		// 1 again.
		db.PlayerID = 0;
		GameMaster.instance.BackToFrontend();
		Step();
		Assert.True(RunUntil(() => db.PlayerID != 0, 5000));
		Step();
		Assert.Equal(1, db.PlayerID);
		Assert.Equal(100, SaveLoad.instance.CurrentScore);
		Assert.Equal(4, SaveLoad.instance.LevelsCompleted);
		Assert.Equal(3, SaveLoad.instance.CurrentUpgrade);
		// The reply carries no message, so no message controller is created.
		Assert.Null(Find<UIGDMessageController>());
	}

	[Fact]
	public void UnreachableServerIsLoggedAndChangesNothing()
	{
		PlayerPrefs.SetInt("PlayerScore", 30);
		string log = Log(() =>
		{
			ToFrontend();
			// The test waits until the host has no coroutines left, so the failed request has
			// finished and been logged.
			RunUntil(() => Host.coroutines.Count == 0, 5000);
		});
		Assert.Contains("WWW Error: ", log);
		Assert.Equal(0, DatabaseInterface.instance.PlayerID);
		Assert.Equal(30, SaveLoad.instance.CurrentScore);
	}
}
