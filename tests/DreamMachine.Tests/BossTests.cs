/*
 * Builds each boss in a standalone scene from named empty objects, node paths, animations and
 * clips. It advances frames with Step or RunUntil and calls the boss's animation-event handlers
 * directly. This checks aiming, firing along alternating paths, explosions, clue delivery,
 * electrified sections and the monkey's exit after its last hit.
 */
using UnityEngine;
using Xunit;

/// <summary>
/// The head boss aims and fires along its paths, the monkey boss delivers clue blocks until its hits are up
/// (the jack in the box is in ActionTests)
/// </summary>
public class BossTests : GameTest
{
	/// <summary>
	/// A path is an object holding one child Node per given point, in the given order.
	/// </summary>
	static Transform Path(string name, params Vector3[] nodes)
	{
		Transform path = Scenes.Make(name).transform;
		foreach (Vector3 node in nodes)
			Scenes.Make("Node", path, node);
		return path;
	}

	[Fact]
	public void HeadAimsFiresAlongItsPathsAndExplodes()
	{
		BossHeadLogic boss = null;
		LoadStandalone(() =>
		{
			boss = Scenes.Add<BossHeadLogic>("BossHead", null);
			boss.LeftPathNodes = Path("Left", new Vector3(0, 1, 0), new Vector3(-2, 1, 0), new Vector3(-2, 1, 2));
			boss.RightPathNodes = Path("Right", new Vector3(0, 1, 0), new Vector3(2, 1, 0));
			boss.BossHead = Scenes.Make("Head", boss.transform);
			boss.Projectile = Scenes.Make("Ball");
			boss.ProjectileExplode = Scenes.Make("Explosion");
			boss.ProjectileExplode.AddComponent<Animation>().AddClip(new AnimationClip { name = "Explode" }, "Explode");
			boss.ExplodeParticle = Scenes.Add<ParticleSystem>("Sparks", boss.transform);
			boss.BallAnim = boss.Projectile.AddComponent<Animation>();
			boss.BallAnim.AddClip(new AnimationClip { name = "BallBounceAnim" }, "BallBounceAnim");
			boss.BossAnimator = boss.gameObject.AddComponent<Animator>();
			boss.SFXExplode = new AudioClip[] { Scenes.Clip("Boom") };
			boss.FireTime = 1.0f;
			boss.FireSpeed = 6.0f;
			boss.ExplodeTime = 0.5f;
		});
		// After 4 frames the head has turned some way about y. Ten frames later it must have
		// turned more than 20 degrees further, and no explosion is shown yet.
		Step(4);
		float aim = boss.BossHead.transform.localRotation.eulerAngles.y;
		Step(10);
		Assert.True(aim > 0.0f && boss.BossHead.transform.localRotation.eulerAngles.y > aim + 20.0f);
		Assert.False(boss.ProjectileExplode.activeSelf);

		// Sixteen more frames bring the first shot: HasFired, the Shoot animator flag and the
		// ball's bounce animation.
		Step(16);
		Assert.True(boss.HasFired);
		Assert.True(boss.BossAnimator.GetBool("Shoot"));
		Assert.True(boss.BallAnim.IsPlaying("BallBounceAnim"));
		// Called here as the engine would call the animation event; it clears Shoot.
		boss.FiredAnimEvent();
		Assert.False(boss.BossAnimator.GetBool("Shoot"));
		// At FireSpeed 6, the ball has reached the left path's last node, (-2, 1, 2), within 22
		// frames.
		Step(22);
		Assert.True(boss.Projectile.transform.position == new Vector3(-2, 1, 2));

		// The next shot explodes the last one and fires along the other path
		Step(10);
		// The next shot shows the explosion and plays the sparks at the old ball's x and z, at
		// height -0.6.
		Assert.True(boss.ProjectileExplode.activeSelf);
		Assert.True(boss.ExplodeParticle.isPlaying);
		Assert.True(boss.ProjectileExplode.transform.position == new Vector3(-2, -0.6f, 2));
		// With ExplodeTime 0.5, the explosion is hidden again within 15 frames. The new ball has
		// then reached the right path's end, (2, 1, 0).
		Step(15);
		Assert.False(boss.ProjectileExplode.activeSelf);
		Assert.True(boss.Projectile.transform.position == new Vector3(2, 1, 0));
	}

	[Fact]
	public void MonkeyDeliversCluesClashesElectrifiesAndDiesAfterItsHits()
	{
		BossMonkeyLogic monkey = null;
		ActionLevelObject lower = null;
		LoadStandalone(() =>
		{
			Scenes.Rig(Scenes.LevelRoot());
			lower = Scenes.Add<ActionLevelObject>("Monkey", null);
			lower.Type = ActionLevelObject.ActionType.MonkeyBoss;
			lower.gameObject.AddComponent<Animator>();
			monkey = lower.gameObject.AddComponent<BossMonkeyLogic>();
			monkey.BossObject = TriggerTests.Door(null);
			monkey.ExitAnim = TriggerTests.Door(null, 1.0f);
			monkey.BackgroundAnim = TriggerTests.Door(null);
			monkey.ElectricSections = new ActionLevelObject[] { TriggerTests.Door(null), TriggerTests.Door(null) };
			monkey.NumIdles = 2;
			monkey.NumHitsTillDead = 3;
			monkey.ClueObject = Scenes.Make("Clue").transform;
			monkey.ClueStart = Scenes.Make("ClueStart", null, new Vector3(0, 5, 0)).transform;
			monkey.ClueEnd = Scenes.Make("ClueEnd", null, new Vector3(0, 0, 0)).transform;
			monkey.ClueHolder = Scenes.Make("ClueHolder").transform;
			monkey.CluePieces = new Transform[] { Scenes.Make("Piece1").transform, Scenes.Make("Piece2").transform };
			monkey.ClueSpeed = 1.0f;
			monkey.ClashParticles = Scenes.Add<ParticleSystem>("Clash", null);
			monkey.SFXMonkeyDrop = new AudioClip[] { Scenes.Clip("Drop") };
			monkey.SFXMonkeyDeath = Scenes.Clip("Death");
		});
		Animator anim = monkey.GetComponent<Animator>();
		// Straight after loading, both clue pieces and the electric sections are hidden and an
		// idle number of at least 1 is set.
		Assert.False(monkey.CluePieces[0].gameObject.activeSelf || monkey.CluePieces[1].gameObject.activeSelf);
		Assert.False(monkey.ElectricSections[0].gameObject.activeSelf);
		Assert.True(anim.GetInteger("IdleNum") >= 1);

		// Within 100 frames one piece is shown under ClueObject. Which piece varies, so the test
		// takes whichever is active.
		Assert.True(RunUntil(() => monkey.ClueObject.childCount > 0, 100));
		Transform piece = monkey.CluePieces[0].gameObject.activeSelf ? monkey.CluePieces[0] : monkey.CluePieces[1];
		Assert.True(piece.gameObject.activeSelf);
		Assert.Equal(monkey.ClueObject, piece.parent);
		// At ClueSpeed 1, the clue falls from ClueStart at y 5 toward ClueEnd at y 0. Clash is set
		// once it is below 0.5.
		Assert.True(RunUntil(() => anim.GetBool("Clash"), 40));
		Assert.True(piece.position.y < 0.5f);

		// Called as the animation events would be: the piece hides, the clash particles play,
		// Clash clears, one electric section shows and the background animation plays.
		monkey.MonkeySmash();
		monkey.IdleBasePlaying();
		Assert.False(piece.gameObject.activeSelf);
		Assert.True(monkey.ClashParticles.isPlaying);
		Assert.False(anim.GetBool("Clash"));
		ActionLevelObject section = System.Array.Find(monkey.ElectricSections, s => s.gameObject.activeSelf);
		Assert.True(monkey.BackgroundAnim.GetComponent<Animation>().isPlaying);
		// Sixty-one frames later, the section that was shown is hidden again.
		Step(61);
		Assert.False(section.gameObject.activeSelf);

		// Each hit lowers the monkey; the last one sends it off
		for (int hit = 1; hit <= 3; hit++)
		{
			// Each of the NumHitsTillDead hits, 3 here, comes from DoAction on the monkey's own
			// action. ExitAnim must stay still until the third has been made.
			Assert.False(monkey.ExitAnim.GetComponent<Animation>().isPlaying);
			lower.DoAction();
			Step(5);
		}
		Assert.True(monkey.ExitAnim.GetComponent<Animation>().isPlaying);
		// The death clip ends up as the third one-shot on the third AudioSource of the monkey's
		// object.
		Assert.Equal("Death", monkey.GetComponents<AudioSource>()[2].oneShots[2].name);
	}
}
