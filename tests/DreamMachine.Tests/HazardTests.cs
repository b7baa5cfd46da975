/*
 * Puts the player into hazards and checks the outcome: a trigger kill zone, a killer robot, and a
 * shield upgrade that saves the player once. KillZoneLevel builds a short straight level with a
 * trigger box partway along, which replaces a level scene before StartLevel loads it. The tests
 * then wait for the Dead state and check the explosion, the reload and where the robot died.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// Kill zones and killer robots kill the player; a shield upgrade saves it once; the level reloads after the explosion
/// </summary>
public class HazardTests : GameTest
{
	/// <summary>
	/// Builds a straight path to x = 3 with a trigger box at (2, 1, 0); KillLevelObject turns the
	/// box into a kill zone.
	/// </summary>
	static void KillZoneLevel()
	{
		GameObject level = Scenes.Level(new Vector3(3, 0, 0));
		GameObject zone = Scenes.Make("KillZone", level.transform, new Vector3(2, 1, 0));
		zone.AddComponent<BoxCollider>().isTrigger = true;
		zone.AddComponent<KillLevelObject>();
	}

	[Fact]
	public void KillZoneKillsAndLevelReloads()
	{
		ReplaceScene(4, KillZoneLevel);
		PlayerScript robot = StartLevel(4);
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.Dead));
		Assert.True(robot.PlayerExplodeObj.gameObject.activeSelf);
		Assert.False(robot.PlayerObj.gameObject.activeSelf);
		// The robot dies on entering the trigger, before it reaches the box's centre at x = 2.
		Assert.True(robot.transform.position.x > 1.0f && robot.transform.position.x < 2.0f);

		// Within 90 frames the explosion ends, the robot is destroyed and scene 4 is reloaded with
		// its intro.
		Assert.True(RunUntil(() => !robot, 90));
		Assert.Equal(4, Application.loadedLevel);
		Assert.NotNull(Find<UILevelIntroController>());
	}

	[Fact]
	public void ShieldUpgradeSavesOnce()
	{
		// 60 points reaches the shield upgrade.
		PlayerPrefs.SetInt("PlayerScore", 60);
		ReplaceScene(4, KillZoneLevel);
		PlayerScript robot = StartLevel(4);
		// The shield shows when the robot enters the zone; the robot survives, keeps walking and
		// turns back to face -x.
		Assert.True(RunUntil(() => robot.Shield.activeSelf));
		Assert.Equal(PlayerScript.State.Walking, robot.PlayerState);
		Assert.True(robot.transform.forward == Vector3.left);

		// Back to the dead end, round and into the zone again: no shield left
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.Dead));
		Assert.False(robot.Shield.activeSelf);
	}

	[Fact]
	public void KillerRobotKillsThePlayer()
	{
		ReplaceScene(3, () =>
		{
			// Puts a killer robot at the far end of a straight path to x = 6, in the player's way.
			GameObject level = Scenes.Level(new Vector3(6, 0, 0));
			PlayerScript killer = Scenes.Robot(level.transform, new Vector3(6, 0.5f, 0));
			killer.Type = PlayerScript.CharacterType.Killer;
			// Takes the tag off the killer, so only the level's own robot keeps it.
			killer.gameObject.tag = "Untagged";
		});
		PlayerScript robot = StartLevel(3);
		Assert.True(RunUntil(() => robot.PlayerState == PlayerScript.State.Dead));
		// The player has walked forward to meet the killer before it dies.
		Assert.True(robot.transform.position.x > 0.5f);
	}
}
