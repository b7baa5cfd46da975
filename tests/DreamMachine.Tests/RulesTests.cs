/*
 * Checks GameMaster's points and upgrade rules directly on the booted example data, with no level
 * played. Points depend on the previous best time and the new time for the first level; upgrades
 * depend on the saved score, set directly and then raised with AddPoints.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The points and upgrade rules of GameMaster, on the example's boot data
/// (upgrades at 20 speed, 60 shield, 120 speed; the first level has 60 s and 50 points)
/// </summary>
public class RulesTests : GameTest
{
	[Fact]
	public void PointsAwardFirstCompletionByTimeAndLaterOnlyImprovement()
	{
		Boot();
		GameMaster gm = GameMaster.instance;
		// The time scores here fit 50 × (60 − t) / 60 rounded down: 25 at 30 s, 33 at 20 s and
		// none at 70 s, each with 1 base point.
		Assert.Equal(26, gm.CalculatePoints(0.0f, 30.0f));
		Assert.Equal(1, gm.CalculatePoints(0.0f, 70.0f));
		// An improvement earns the time score difference: 33 for 20 s minus 25 for the old 30 s,
		// plus 1.
		Assert.Equal(1 + 33 - 25, gm.CalculatePoints(30.0f, 20.0f));
		// A slower time than the best earns only the base point.
		Assert.Equal(1, gm.CalculatePoints(20.0f, 30.0f));
	}

	[Fact]
	public void UpgradesFollowTheScore()
	{
		Boot();
		GameMaster gm = GameMaster.instance;
		// 19 is one short of the first upgrade, so speed is still the base speed.
		SaveLoad.instance.CurrentScore = 19;
		Assert.Equal(0, gm.GetCurrentUpgradeLevel());
		Assert.Equal(20, gm.GetNextUpgradePoints());
		Assert.Equal(gm.BaseSpeed, gm.GetRobotSpeed());

		// 19 + 51 = 70 passes 20 (speed) and 60 (shield), so the level is 2 and the next target is
		// 120.
		SaveLoad.instance.AddPoints(51);
		Assert.Equal(2, SaveLoad.instance.CurrentUpgrade);
		Assert.Equal(120, gm.GetNextUpgradePoints());
		Assert.Equal(gm.BaseSpeed * 1.1f, gm.GetRobotSpeed(), 4);
		Assert.Equal(1, gm.GetNumShields());
		Assert.Equal(GameMaster.UpgradeType.kUpgradeShield, gm.GetCurrentUpgradeType());
		Assert.Equal(6, gm.GetUpgradePostBonusAmount());
		// At 70 points the robot is 50 short of 120 over the 60-point span from 60, so the amount
		// is 1 − 50/60.
		Assert.Equal(1.0f - 50.0f / 60.0f, gm.LevelupMaterial.GetFloat("_LevelupAmount"), 4);

		SaveLoad.instance.AddPoints(100);
		// 170 is past the last upgrade: there is no next target, and the amount is zero.
		Assert.Equal(0, gm.GetNextUpgradePoints());
		Assert.Equal(0.0f, gm.LevelupMaterial.GetFloat("_LevelupAmount"));
	}
}
