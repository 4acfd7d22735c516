/*
 * Exercises gameplay pieces in small hand-built scenes or in the booted level: projectiles and
 * their scoring, damage-over-time and freezing shells, rockets, bosses, unit triggers, boats,
 * intro cameras and layouts. Field builds a shared arena of two towers with a clock, a score
 * floater and a catapult. Each test shapes the catapult's projectile prefab through a callback,
 * then Init gives both teams the same level data with nine rounds. The home, foe and gun fields
 * hold that arena for Shoot. Blocks are kinematic boxes whose scrCrumble3 carries lives, and units
 * add Interaction_Patrol and a tag; tests advance simulated time and read lives, scores, positions
 * and object counts.
 */
using System;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

public class PlayTests : GameTest
{
	/// <summary>
	/// One frame at 30 frames per second, passed to EngineHost.Step.
	/// </summary>
	const float Frame = 1f / 30f;
	/// <summary>
	/// Set by Field inside its build callback and used by Shoot, so they hold values only after
	/// Field has run.
	/// </summary>
	scrTowerBehaviour home, foe;
	scrCatapultBehaviour gun;

	/// <summary>
	/// The holder is deactivated before the component is added, so none of its Unity callbacks run;
	/// only the gameData it exposes is used.
	/// </summary>
	static GameLevelData Data()
	{
		GameObject d = new GameObject("Data");
		d.active = false;
		return d.AddComponent<scrGameLevelData>().gameData;
	}

	static void Keeper()
	{
		// b_autoStart lets the clock run without the menu flow. Boss looks up the scrAudioMute by
		// type for its sounds.
		Scenes.Add<scrTimeKeeper>(null, "Clock").b_autoStart = true;
		Scenes.Add<scrAudioMute>(null, "Sfx");
	}

	/// <summary>A kinematic box at (x, y) with a T.</summary>
	static T Box<T>(Component parent, string name, float x, float y = 1f) where T : Component
	{
		// The parent may be null, and Unity's bool conversion of a Component is false for null.
		GameObject go = Scenes.Make(parent ? parent.transform : null, name, typeof(Rigidbody), typeof(BoxCollider));
		go.transform.position = new Vector3(x, y, 0f);
		go.rigidbody.isKinematic = true;
		// Reuses an existing component when T is one of the types Make already added, such as
		// Rigidbody or BoxCollider; otherwise it adds T.
		return go.GetComponent<T>() ?? go.AddComponent<T>();
	}

	static Rigidbody Free(Component c)
	{
		// Turns off both kinematic mode and gravity, so the body moves only by the velocity the
		// caller sets.
		c.rigidbody.isKinematic = c.rigidbody.useGravity = false;
		return c.rigidbody;
	}

	static scrCrumble3 Piece(Component team, float x, float y = 1f, int lives = 1)
	{
		scrCrumble3 c = Box<scrCrumble3>(team, "Piece", x, y);
		c.lives = lives;
		return c;
	}

	static Interaction_Patrol Unit(string tag, float x, int lives = 3, Component team = null)
	{
		// A unit is a block with patrol behaviour added; its tag, such as "Enemy" or "Orc",
		// decides which triggers react to it.
		Interaction_Patrol u = Piece(team, x, 1f, lives).gameObject.AddComponent<Interaction_Patrol>();
		u.gameObject.tag = tag;
		return u;
	}

	static T Zone<T>(Component parent, float size) where T : Component
	{
		// The zone sits at the parent's x position, or 0 without a parent, at the default height
		// 1, and becomes a trigger cube with sides of length size.
		T t = Box<T>(parent, "Zone", parent ? parent.transform.position.x : 0f);
		t.collider.isTrigger = true;
		t.collider.size = Vector3.one * size;
		return t;
	}

	static scrParticleEffect Effects(out scrParticleEffectManager pool)
	{
		// The manager is returned through pool so callers can plug it into a shell, boss or water.
		// Its single inactive effect child is what tests watch being placed and emitting.
		pool = Scenes.Add<scrParticleEffectManager>(null, "Pool");
		scrParticleEffect e = Scenes.Make(pool.transform, "Effect", typeof(ParticleEmitter), typeof(scrParticleEffect)).GetComponent<scrParticleEffect>();
		e.gameObject.active = false;
		return e;
	}

	static Animation Clip(Component parent, string name, string clip)
	{
		Animation a = Scenes.Make(parent ? parent.transform : null, name, typeof(Animation)).GetComponent<Animation>();
		a.AddClip(new AnimationClip(), clip);
		return a;
	}

	static int Count(Type type) { return Object.FindObjectsOfType(type).Length; }

	static int Lives(Component c) { return c.GetComponent<scrCrumble3>().lives; }

	/// <summary>A boss (strength 12) with its clips and one special at a locator.</summary>
	static T Boss<T>(float x, int lives, out scrParticleEffect effect) where T : Component
	{
		scrCrumble3 c = Piece(null, x, 1f, lives);
		c.strength = 12f;
		c.gameObject.AddComponent<Interaction_Patrol>();
		c.gameObject.AddComponent<SteeringAgentComponent>();
		Animation a = c.gameObject.AddComponent<Animation>();
		// The three clips are the ones the boss tests check: hits3 after a lost life, special for
		// the skill, and death at zero.
		foreach (string clip in new[] { "hits3", "special", "death" }) a.AddClip(new AnimationClip(), clip);
		// dynamic lets the same setup fill the skill fields on either boss type without a shared
		// base type.
		dynamic boss = c.gameObject.AddComponent<T>();
		effect = Effects(out scrParticleEffectManager pool);
		boss.specialSkillAnims = new[] { "special" };
		boss.specialSkillLocator = new[] { Scenes.Make(c.transform, "Locator").transform };
		boss.specialSkillEffects = new[] { pool };
		boss.soundFx = Object.FindObjectOfType(typeof(scrAudioMute)) as scrAudioMute;
		boss.specialSkillSounds = new[] { 0, 1 };
		boss.specialSkillEffectDelays = new[] { 0.2f, 0.2f };
		return (T)boss;
	}

	/// <summary>Two teams, the home team's gun firing a T, and what the test builds.</summary>
	void Field<T>(Action<T> shot, Action build) where T : scrProjectile
	{
		EngineHost.Build(() =>
		{
			Keeper();
			scrOrbitCameraController cam = Scenes.Add<scrOrbitCameraController>(null, "Camera");
			cam.gameCamera = cam.gameObject.AddComponent<Camera>();
			scrSpriteTextFloater floater = Scenes.Add<scrSpriteTextFloater>(null, "Floater");
			floater.sprite = floater.gameObject.AddComponent<SpriteText>();
			floater.gameObject.active = false;
			home = Scenes.Add<scrTowerBehaviour>(null, "Home");
			foe = Scenes.Add<scrTowerBehaviour>(null, "Foe");
			home.floater = foe.floater = floater;
			gun = home.control = Scenes.Add<scrCatapultBehaviour>(home.transform, "Gun");
			gun.transform.position = Vector3.up;
			// The projectile template starts as a kinematic box, then becomes dynamic with a
			// half-size collider and a 0.4 blast radius before the callback adjusts it.
			T p = Box<T>(null, "Shot", 0f);
			p.rigidbody.isKinematic = false;
			p.collider.size = Vector3.one * 0.5f;
			p.explosionEmitter = EngineHost.MakePrefab(new GameObject("Boom", typeof(ParticleEmitter))).particleEmitter;
			p.explosionRadius = 0.4f;
			if (shot != null) shot(p);
			// The callback runs before the prefab is made, so its changes are carried into every
			// shot the gun fires.
			gun.projectile = EngineHost.MakePrefab(p.gameObject).GetComponent<T>();
			build();
		});
		// Both towers share one level data with nine starting rounds, and indices 0 and 1 make
		// them home and foe.
		GameLevelData gld = Data();
		gld.startAmmo = 9;
		home.Init(gld, 0);
		foe.Init(gld, 1);
	}

	void Shoot(Component at, float seconds = 2f)
	{
		gun.SetTarget(at.transform.position, true);
		EngineHost.Run(seconds);
	}

	[Fact]
	public void CatapultStoneScoresDoubleAndAllBlocksDownEndsTheMatch()
	{
		scrGameLevelLayout level = StartLevel(0);
		scrTowerBehaviour player = level.teams[0];
		scrCrumble3[] blocks = level.teams[1].GetComponentsInChildren<scrCrumble3>();
		gun = player.control;
		Shoot(blocks[0]);
		// One hit removes the block's single life, scores 20, spends a round so ammo drops to 11,
		// and counts one hit.
		Assert.Equal(new[] { 0, 20, 11, 1 }, new[] { blocks[0].lives, player.GetScore(), player.ammo, player.hits });
		// Keeps firing at the first block still alive, at most nine more times, until the game is
		// over. The final 120 equals six blocks at 20 each.
		for (int i = 0; i < 9 && !Scenes.timeKeeper.b_gameOver; i++) Shoot(Array.Find(blocks, b => b.lives > 0));
		Assert.True(Scenes.timeKeeper.b_gameOver);
		Assert.Equal(120, player.GetScore());
	}

	[Fact]
	public void ScoreFloaterFromAHitRisesFadesAndRemovesItself()
	{
		scrGameLevelLayout level = StartLevel(0);
		Vector3 at = level.teams[1].GetComponentInChildren<scrCrumble3>().transform.position;
		level.teams[0].control.SetTarget(at, true);
		scrSpriteTextFloater f = null;
		// Steps one frame at a time until the floater clone created by the hit exists.
		while (f == null) { EngineHost.Step(Frame); f = Object.FindObjectOfType(typeof(scrSpriteTextFloater)) as scrSpriteTextFloater; }
		// Each wait is divided by the current timeScale, so it covers the intended span of game
		// time.
		float y = f.transform.position.y, scale = Time.timeScale;
		Assert.Equal("20", f.sprite.Text);
		Assert.InRange(y, at.y + 1.5f, at.y + 3.5f);
		// After 0.45 s the floater has risen about half a unit and is still fully opaque. At 0.7 s
		// its alpha is about half, and by 1 s it has destroyed itself.
		EngineHost.Run(0.45f / scale);
		Assert.InRange(f.transform.position.y - y, 0.45f, 0.55f);
		Assert.Equal(1f, f.sprite.renderer.material.color.a);
		EngineHost.Run(0.25f / scale);
		Assert.InRange(f.sprite.renderer.material.color.a, 0.4f, 0.6f);
		EngineHost.Run(0.3f / scale);
		Assert.True(f == null);
	}

	[Fact]
	public void ScoreFloaterGroupsThousands()
	{
		StartLevel(0);
		// The values sit below, at and above each thousands boundary. The assertion relies on
		// FindObjectsOfType returning the floaters in creation order.
		foreach (int pts in new[] { 7, 999, 1005, 1050, 12345, 1000200 })
			Scenes.floater.GetComponent<scrSpriteTextFloater>().NewScoreFloater(Vector3.zero, pts, Scenes.orbit.gameCamera);
		string[] shown = Array.ConvertAll((scrSpriteTextFloater[])Object.FindObjectsOfType(typeof(scrSpriteTextFloater)), t => t.sprite.Text);
		Assert.Equal(new[] { "7", "999", "1,005", "1,050", "12,345", "1,000,200" }, shown);
	}

	[Fact]
	public void OwnPiecesCostHalfEnemyPiecesDoubleScoreNeverBelowZero()
	{
		scrCrumble3 mine = null, theirs = null, mine2 = null;
		Field<scrBullet>(null, () => { mine = Piece(home, 10f); theirs = Piece(foe, 20f); mine2 = Piece(home, 14f); });
		// Hitting an own piece first leaves the score at 0, because it is not allowed to go
		// negative.
		Shoot(mine);
		Assert.Equal(new[] { 0, 0 }, new[] { mine.lives, home.GetScore() });
		Shoot(theirs);
		Assert.Equal(20, home.GetScore());
		// An enemy hit is worth 20, twice the bolt's base 10, and an own piece costs half of 10,
		// so the score is 20 - 5 = 15. All three shots count as hits.
		Shoot(mine2);
		Assert.Equal(new[] { 15, 3 }, new[] { home.GetScore(), home.hits });
	}

	[Fact]
	public void BulletBlastRunsOncePerShotAndNeverForEnvironmentalShots()
	{
		scrCrumble3 a = null, b = null, c = null;
		// b sits just under a so the blast reaches it, while c stands well away for the second
		// shot.
		Field<scrBullet>(null, () => { a = Piece(foe, 20f); b = Piece(foe, 19.9f, 0.2f); c = Piece(foe, 16f); });
		Shoot(a);
		// The shot at a takes both lives, scoring 20 + 20 = 40, and spawns one explosion emitter.
		Assert.Equal(new[] { 0, 0, 40, 1 }, new[] { a.lives, b.lives, home.GetScore(), Count(typeof(ParticleEmitter)) });
		((scrBullet)gun.projectile).environmental = true;
		Shoot(c);
		Assert.Equal(new[] { 0, 60, 1 }, new[] { c.lives, home.GetScore(), Count(typeof(ParticleEmitter)) });
		EngineHost.Run(2f);
		// After the wait only one scrBullet remains, so fired bullets do not pile up.
		Assert.Equal(1, Count(typeof(scrBullet)));
	}

	[Fact]
	public void BoltScoresItsHitOwnPiecesCostHalfAndItSticks()
	{
		scrCrumble3 a = null, mine = null;
		// The bolt's trigger collider lets it pass into its target, so it can stick instead of
		// bouncing.
		Field<scrBolt>(b => b.collider.isTrigger = true, () =>
		{
			a = Piece(foe, 20f);
			mine = Piece(home, 14f);
			BoxCollider ground = Box<BoxCollider>(null, "Ground", 20f, -50f);
			ground.size = Vector3.one * 100f;
			ground.gameObject.tag = "Stickable";
		});
		Shoot(a);
		// A bolt hit on an enemy scores 10, half the catapult stone, and the own piece then costs
		// 5.
		Assert.Equal(new[] { 0, 10, 1 }, new[] { a.lives, home.GetScore(), home.hits });
		Shoot(mine);
		Assert.Equal(new[] { 0, 5, 2 }, new[] { mine.lives, home.GetScore(), home.hits });
		scrBolt bolt = Object.FindObjectOfType(typeof(scrBolt)) as scrBolt;
		// Once stuck in the Stickable ground, the bolt has lost its Rigidbody and stays at the
		// same spot for another 20 seconds.
		Assert.Null(bolt.rigidbody);
		Vector3 stuck = bolt.transform.position;
		EngineHost.Run(20f, 0.5f);
		Assert.Equal(stuck, bolt.transform.position);
	}

	[Fact]
	public void RedBoltBlastsOnceAtTripleRangeAndPower()
	{
		scrCrumble3 a = null, b = null, mine = null, far = null, after = null;
		Field<scrBolt>(p => { p.collider.isTrigger = true; p.puType = PowerUpType.pu_Red; }, () =>
		{
			a = Piece(foe, 20f, 1f, 3);
			b = Piece(foe, 20.6f, 2.2f, 3);
			mine = Piece(home, 19f, 0.2f, 3);
			far = Piece(foe, 20f, 5f, 3);
			after = Piece(foe, 21.5f, -0.5f, 3);
		});
		Shoot(a);
		// a, b and the own piece lose all three lives, far (four units higher) is untouched, and
		// after (low and to the right) loses one.
		Assert.Equal(new[] { 0, 0, 0, 3, 2 }, new[] { a.lives, b.lives, mine.lives, far.lives, after.lives });
		// The expected total is written term by term: 10 + 40 + 60 - 15 + 10 = 105, and the own
		// piece's loss is the only negative term.
		Assert.Equal(10 + 40 + 60 - 15 + 10, home.GetScore());
	}

	[Fact]
	public void PoisonShellTicksUnitsInRangeForItsCountThenGoes()
	{
		scrCrumble3 a = null, wall = null;
		Interaction_Patrol enemy = null, own = null;
		// damageChance 1 makes every tick land, so the counts below are fixed.
		Field<scrBulletGreenDOT>(p => { p.damageChance = 1f; p.damagePerTick = 20; }, () =>
		{
			a = Piece(foe, 20f);
			enemy = Unit("", 22f, 8, foe);
			own = Unit("", 24f, 8, home);
			wall = Piece(foe, 22f, 3f, 5);
			Box<BoxCollider>(null, "Ground", 20f, -0.5f).size = new Vector3(40f, 1f, 40f);
		});
		Shoot(a, 9f);
		// Both units in range drop from 8 to 2 lives, the own unit included. The wall at height 3
		// keeps all 5 lives.
		Assert.Equal(new[] { 0, 2, 2, 5 }, Array.ConvertAll(new Component[] { a, enemy, own, wall }, Lives));
		// 20 for the direct hit, plus 6 lost enemy lives at 20 = 120, minus 6 own lives at 5 = 30.
		Assert.Equal(20 + 120 - 30, home.GetScore());
		Assert.Equal(0, Count(typeof(scrBulletGreenDOT)));
	}

	[Fact]
	public void PoisonShellWithMeshLaysPatchesOnTheGroundAndTicks()
	{
		Interaction_Patrol enemy = null;
		Field<scrBulletGreenDotWithMesh>(p =>
		{
			p.numMeshes = 5; p.damageChance = 1f; p.tickLength = 0.5f; p.damagePerTick = 20;
			p.effectMesh = EngineHost.MakePrefab(new GameObject("Patch"));
		}, () =>
		{
			enemy = Unit("", 20f, 9, foe);
			BoxCollider ground = Box<BoxCollider>(null, "Ground", 20f, -0.5f);
			ground.size = new Vector3(40f, 1f, 40f);
			// The ground's top face is at y = 0 (centre -0.5, height 1), where every patch is
			// expected to lie.
			ground.gameObject.layer = 12;
		});
		Shoot(enemy, 1.6f);
		scrBulletGreenDotWithMesh shell = Object.FindObjectOfType(typeof(scrBulletGreenDotWithMesh)) as scrBulletGreenDotWithMesh;
		Assert.Null(shell.rigidbody);
		Transform[] patches = Array.FindAll((Transform[])Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Patch(Clone)");
		Assert.Equal(5, patches.Length);
		Assert.All(patches, t => Assert.Equal(0f, t.position.y, 3));
		// A loose block is dropped beside the landed shell before the final two seconds run.
		Piece(null, shell.transform.position.x - 0.7f, shell.transform.position.y + 1f).rigidbody.isKinematic = false;
		EngineHost.Run(2f);
		Assert.Equal(9 - 2 - 3 * 2, Lives(enemy));
		Assert.True(shell == null);
	}

	[Fact]
	public void IceballFreezesUnitsInRangeForTheirTimeUnderIce()
	{
		scrCrumble3 a = null;
		Interaction_Patrol near = null, far = null;
		Field<scrBulletIceball>(p =>
		{
			p.freezeRadius = 3f; p.freezeDuration = 2f;
			p.freezeMesh = EngineHost.MakePrefab(new GameObject("Ice"));
		}, () => { a = Piece(foe, 20f); near = Unit("", 22f); far = Unit("", 26f); });
		// near is sent to attack far before the shot, so the freeze catches it in the middle of
		// that attack.
		near.m_attackChance = 1f;
		near.Attack(far.GetComponent<scrCrumble3>());
		Shoot(a, 1.5f);
		Assert.Equal(0, Count(typeof(scrBulletIceball)));
		Transform ice = Assert.Single(Array.FindAll((Transform[])Object.FindObjectsOfType(typeof(Transform)), t => t.name == "Ice(Clone)"));
		Assert.Equal(near.transform.position, ice.position);
		Assert.Equal(0.866f, ice.localScale.x, 3);
		// far still has one life at 1.8 s, while near is frozen, and loses it within the next
		// second.
		EngineHost.Run(1.8f);
		Assert.Equal(1, Lives(far));
		EngineHost.Run(1f);
		Assert.Equal(0, Lives(far));
	}

	[Fact]
	public void StunBallStunsUnitsInRangeForTheirTime()
	{
		scrCrumble3 a = null, target = null;
		Interaction_Patrol near = null;
		scrParticleEffect effect = null;
		Field<scrBulletStunBall>(p =>
		{
			p.freezeRadius = 3f; p.freezeDuration = 2f;
			effect = Effects(out p.freezeEffect);
		}, () => { a = Piece(foe, 20f); near = Unit("", 22f); target = Piece(home, 40f, 1f, 5); });
		near.m_attackChance = 1f;
		near.Attack(target);
		Shoot(a, 1.5f);
		Assert.Equal(near.transform.position, effect.transform.position);
		// The effect is moved to the stunned unit and emits 30 particles.
		Assert.Equal(30, effect.gameObject.particleEmitter.particleCount);
		EngineHost.Run(1.7f);
		// target still has 3 of its 5 lives at 1.7 s and loses one more by 3.2 s.
		Assert.Equal(3, target.lives);
		EngineHost.Run(1.5f);
		Assert.Equal(2, target.lives);
	}

	[Fact]
	public void MechRocketsWaitTheirTurnHomeAndExplode()
	{
		scrMangaMechControl mech = null;
		EngineHost.Build(() =>
		{
			mech = Scenes.Add<scrMangaMechControl>(null, "Mech");
			Free(Box<Rigidbody>(null, "Shield", 0f)).gameObject.tag = "BouncySurface";
			BoxCollider target = Box<BoxCollider>(null, "Target", 10f, 4f);
			Free(target);
			target.size = Vector3.one * 3f;
			mech.target = target.transform;
			scrRocket r = Box<scrRocket>(null, "Rocket", 0f, 0f);
			r.explosionEmitter = EngineHost.MakePrefab(new GameObject("Boom", typeof(ParticleEmitter))).particleEmitter;
			mech.rocket = EngineHost.MakePrefab(r.gameObject).GetComponent<scrRocket>();
		});
		// Two taps queue two rockets. After 0.3 s only the first has climbed above y = 1, while
		// the second is still waiting its turn.
		mech.SetRocketTaps(2);
		scrRocket[] rockets = (scrRocket[])Object.FindObjectsOfType(typeof(scrRocket));
		EngineHost.Run(0.3f);
		Assert.Equal(new[] { true, false }, Array.ConvertAll(rockets, r => r.transform.position.y > 1f));
		EngineHost.Run(3f);
		// Within three more seconds both rockets have reached the target and gone, leaving two
		// explosion emitters.
		Assert.Equal(new[] { 0, 2 }, new[] { Count(typeof(scrRocket)), Count(typeof(ParticleEmitter)) });
		// With no interval, a single tap's rocket is also gone within three seconds.
		mech.rocketInterval = 0f;
		mech.SetRocketTaps(1);
		EngineHost.Run(3f);
		Assert.Equal(0, Count(typeof(scrRocket)));
	}

	[Fact]
	public void BossReactsToALostLifeWithASpecialAndDiesAtZero()
	{
		scrBossController boss = null;
		scrParticleEffect effect = null;
		Field<scrBullet>(null, () => boss = Boss<scrBossController>(20f, 2, out effect));
		Shoot(boss, 1.5f);
		// The first hit takes one of two lives and plays hits3. Within 2.2 s the special plays,
		// with its effect at the locator emitting 30 particles.
		Assert.Equal(1, Lives(boss));
		Assert.True(boss.animation.IsPlaying("hits3"));
		EngineHost.Run(2.2f);
		Assert.True(boss.animation.IsPlaying("special"));
		Assert.Equal(boss.specialSkillLocator[0].position, effect.transform.position);
		Assert.Equal(30, effect.gameObject.particleEmitter.particleCount);
		// The second hit reaches zero lives: the death clip plays and the steering agent is marked
		// permanently dead.
		Shoot(boss, 1.5f);
		Assert.True(boss.animation.IsPlaying("death"));
		Assert.True(boss.GetComponent<SteeringAgentComponent>().m_permaDead);
	}

	[Fact]
	public void DeadBossSinksInTheLastTwoOfItsEightSecondsAndOnlyThenCountsAsGone()
	{
		scrBossController boss = null;
		Field<scrBullet>(null, () =>
		{
			boss = Boss<scrBossController>(20f, 1, out _);
			home.levelControl = Scenes.Add<scrLevelControlBase>(null, "Control");
			home.levelControl.units = new[] { boss.GetComponent<Interaction_Patrol>() };
		});
		GameLevelData gld = Data();
		// destroyUnits ties the finish to the boss unit listed in the level control, so
		// CheckForFinish stays false while the body is still there.
		gld.destroyUnits = true;
		gld.startAmmo = 9;
		home.Init(gld, 0);
		Shoot(boss, 1.5f);
		Assert.True(boss.animation.IsPlaying("death"));
		// At 5.8 s the boss is still at y = 1. By 8 s it has sunk to -3 and counts as gone, and it
		// stays there one second later.
		EngineHost.Run(5.8f);
		Assert.Equal(1f, boss.transform.position.y, 3);
		Assert.False(home.CheckForFinish());
		EngineHost.Run(2.2f);
		Assert.Equal(-3f, boss.transform.position.y, 1);
		Assert.True(home.CheckForFinish());
		EngineHost.Run(1f);
		Assert.Equal(-3f, boss.transform.position.y, 1);
	}

	[Fact]
	public void AndroidBossTakesTheZapWhenItsLastArmLaserIsDown()
	{
		scrBossController_Android boss = null;
		scrCrumble3 left = null, right = null;
		Field<scrBullet>(null, () =>
		{
			boss = Boss<scrBossController_Android>(40f, 3, out _);
			boss.crMyself = boss.GetComponent<scrCrumble3>();
			boss.armLasers = new[] { left = Piece(foe, 20f), right = Piece(foe, 16f) };
			boss.armLightning = Scenes.Make(boss.transform, "Lightning");
			boss.healthBar = Scenes.Add<scrGui_BarGraph>(null, "Health");
			boss.healthBar.bar = Scenes.Make(boss.healthBar.transform, "Bar").transform;
			// maxValue 2 matches the two arm lasers, so each laser lost removes half the bar.
			boss.healthBar.maxValue = 2;
		});
		Shoot(left);
		// With one laser down the bar is at half, the boss keeps its 3 lives and the lightning
		// stays on.
		Assert.Equal(0.5f, boss.healthBar.bar.localScale.x);
		Assert.Equal(3, boss.crMyself.lives);
		Assert.True(boss.armLightning.active);
		Shoot(right);
		// The last laser empties the bar, turns off the lightning and takes all of the boss's
		// lives at once.
		Assert.Equal(0f, boss.healthBar.bar.localScale.x);
		Assert.False(boss.armLightning.active);
		Assert.Equal(0, boss.crMyself.lives);
		Assert.True(boss.animation.IsPlaying("death"));
	}

	[Fact]
	public void AttackTriggerStartsAFightBothWays()
	{
		Interaction_Patrol me = null, orc = null;
		EngineHost.Build(() =>
		{
			me = Unit("", 0f);
			orc = Unit("Enemy", 1f);
			// The zone is centred on me, and the orc one unit away is inside it.
			scrTriggerUnitAttack zone = Zone<scrTriggerUnitAttack>(me, 4f);
			zone.goMyself = me.gameObject;
			zone.enemyTag = "Enemy";
			zone.needToControlEnemy = true;
			zone.attackChanceOverride = 1f;
		});
		EngineHost.Run(1.5f);
		// Both units drop from 3 to 1 within 1.5 s. needToControlEnemy passes the override to the
		// enemy too, as its attack chance of 1 shows.
		Assert.Equal(new[] { 1, 1 }, new[] { Lives(orc), Lives(me) });
		Assert.Equal(1f, orc.m_attackChance);
	}

	[Fact]
	public void AttackTriggerSendsTheNextOfItsGroupWhenOneFalls()
	{
		Interaction_Patrol first = null, second = null, orc = null;
		EngineHost.Build(() =>
		{
			first = Unit("", 0f, 1);
			second = Unit("", -5f);
			orc = Unit("Enemy", 1f, 9);
			scrTriggerUnitAttack zone = Zone<scrTriggerUnitAttack>(null, 4f);
			// first has a single life and falls early. second, starting 5 units away, is then sent
			// into the fight.
			zone.crMyselfGroup = new[] { first.GetComponent<scrCrumble3>(), second.GetComponent<scrCrumble3>() };
			zone.enemyTag = "Enemy";
			zone.needToControlEnemy = true;
			zone.attackChanceOverride = 1f;
		});
		EngineHost.Run(2.5f);
		// The orc loses four of its nine lives to the two units.
		Assert.Equal(new[] { 1, 0, 5 }, new[] { Lives(first), Lives(second), Lives(orc) });
	}

	[Fact]
	public void GateKeeperSendsUnitsAtTheGateAndFreesThemOnceItFalls()
	{
		scrCrumble3 gate = null;
		Interaction_Patrol orc = null;
		EngineHost.Build(() =>
		{
			gate = Piece(null, 5f, 1f, 2);
			orc = Unit("Orc", 0f);
			orc.m_attackChance = 1f;
			scrTriggerGateKeeper zone = Zone<scrTriggerGateKeeper>(null, 4f);
			zone.crGateTarget = gate;
			zone.tagName = "Orc";
		});
		// The gate has one of its two lives at 0.5 s and none at 1.5 s.
		EngineHost.Run(0.5f);
		Assert.Equal(1, gate.lives);
		EngineHost.Run(1f);
		Assert.Equal(0, gate.lives);
		// After the gate falls, the orc is free to attack a new target, even with its patrol
		// paused.
		scrCrumble3 next = Piece(null, 9f);
		orc.Attack(next);
		orc.PausePatrol(true);
		EngineHost.Run(1.2f);
		Assert.Equal(0, next.lives);
	}

	[Fact]
	public void UnitChangeTriggerSwapsUnitsInTheTally()
	{
		scrLevelControlBase level = null;
		EngineHost.Build(() =>
		{
			level = Scenes.Add<scrLevelControlBase>(null, "Level");
			level.units = new[] { Unit("Enemy", 0f), Unit("", 9f) };
			// The tagged box is a second Enemy inside the zone, so two units are swapped for
			// knights.
			Box<Rigidbody>(null, "Imp", 0.5f).gameObject.tag = "Enemy";
			GameObject knight = EngineHost.MakePrefab(Scenes.Make(null, "Knight", typeof(Interaction_Patrol), typeof(SteeringAgentComponent)));
			knight.GetComponent<SteeringAgentComponent>().m_maxSpeed = 2f;
			scrTriggerUnitChange zone = Zone<scrTriggerUnitChange>(null, 3f);
			zone.goChangeTo = knight;
			zone.enemyTag = "Enemy";
			zone.levelController = level;
		});
		EngineHost.Step(Frame);
		Interaction_Patrol[] knights = Array.FindAll((Interaction_Patrol[])Object.FindObjectsOfType(typeof(Interaction_Patrol)), u => u.name == "Knight(Clone)");
		Assert.Equal(2, knights.Length);
		Assert.All(knights, k => Assert.Equal(level, k.m_controlBase));
		// Both knight clones keep the prefab's speed and are registered with the level controller.
		Assert.Equal(2f, knights[0].GetComponent<SteeringAgentComponent>().m_maxSpeed);
		Assert.Equal(2 - 1 + 2 - 1, level.UnitsLeft());
	}

	[Fact]
	public void UnitCollisionTriggerDownsBothUnitsUnlessItsOwnerIsDown()
	{
		Interaction_Patrol[] u = new Interaction_Patrol[4];
		EngineHost.Build(() =>
		{
			// Units alternate friendly (even) and Enemy (odd) in pairs 10 apart: u0 at 0, u1 at 1,
			// u2 at 10 with zero lives, and u3 at 11.
			for (int i = 0; i < 4; i++) u[i] = Unit(i % 2 == 0 ? "" : "Enemy", i / 2 * 10 + i % 2, i == 2 ? 0 : 3);
			for (int i = 0; i < 4; i += 2)
			{
				scrTriggerUnitCollision zone = Zone<scrTriggerUnitCollision>(u[i], 3f);
				zone.goMyself = u[i].gameObject;
				zone.enemyTag = "Enemy";
			}
		});
		EngineHost.Step(Frame);
		// In the first pair both units drop to 0. u2 is already down, so its zone leaves u3 at 3.
		Assert.Equal(new[] { 0, 0, 0, 3 }, Array.ConvertAll(u, Lives));
	}

	[Fact]
	public void CapturedItemIsCarriedReturnedToFinishAndDropped()
	{
		scrTriggerCaptureItem flag = null;
		Interaction_Patrol orc = null;
		scrTowerBehaviour team = null;
		GameObject goal = null;
		EngineHost.Build(() =>
		{
			Keeper();
			orc = Unit("Orc", -2f);
			// The orc moves right at 5 units per second from x = -2, through the flag at 0 and on
			// to the goal at 8.
			Free(orc).velocity = new Vector3(5f, 0f, 0f);
			flag = Zone<scrTriggerCaptureItem>(null, 1f);
			flag.tagName = "Orc";
			flag.item = Scenes.Make(flag.transform, "Mesh");
			goal = Zone<scrTriggerCaptureItemReturned>(null, 1f).gameObject;
			goal.transform.position = new Vector3(8f, 1f, 0f);
			team = Scenes.Add<scrTowerBehaviour>(null, "Team");
			team.captureItem = flag;
		});
		GameLevelData gld = Data();
		// destroyFlags makes the finish depend on the captured flag reaching its return zone.
		gld.destroyFlags = true;
		team.Init(gld, 0);
		EngineHost.Run(1f);
		Assert.True(orc.hasItem);
		Assert.Equal(orc.transform.position, flag.transform.position);
		Assert.False(team.CheckForFinish());
		EngineHost.Run(1f);
		Assert.Equal(goal, flag.returnedTo);
		Assert.True(team.CheckForFinish());
		// When the carrier dies the flag is dropped, and the moving orc leaves it 2 to 3 units
		// behind.
		orc.GetComponent<scrCrumble3>().lives = 0;
		EngineHost.Run(0.5f);
		Assert.False(flag.isCaptured);
		Assert.InRange(orc.transform.position.x - flag.transform.position.x, 2f, 3f);
	}

	[Fact]
	public void AnimationTriggerPlaysOnEveryCountedTaggedEntry()
	{
		scrTriggerAnimWithTag zone = null;
		GameObject[] visitors = new GameObject[3];
		EngineHost.Build(() =>
		{
			zone = Zone<scrTriggerAnimWithTag>(null, 3f);
			zone.tagName = "Orc";
			zone.triggerCount = 2;
			zone.animName = "open";
			zone.animObject = Clip(zone, "Door", "open");
			for (int i = 0; i < 3; i++)
			{
				visitors[i] = Box<Rigidbody>(null, "Visitor", 0f).gameObject;
				// Visitor 1 is untagged and does not count toward triggerCount.
				visitors[i].tag = i == 1 ? "" : "Orc";
				visitors[i].active = false;
			}
		});
		// Visitors are switched on one per frame. The door is still closed before each one, and it
		// opens only after the third visitor, the second tagged entry, comes in.
		foreach (GameObject v in visitors)
		{
			Assert.False(zone.animObject.IsPlaying("open"));
			v.active = true;
			EngineHost.Step(Frame);
		}
		Assert.True(zone.animObject.IsPlaying("open"));
	}

	[Fact]
	public void WaterSplashesUnderTaggedObjectsOnly()
	{
		scrParticleEffect splash = null;
		GameObject stone = null;
		EngineHost.Build(() =>
		{
			scrWaterSplashCreator water = Zone<scrWaterSplashCreator>(null, 10f);
			water.tagString = "Stone";
			splash = Effects(out water.waterSplashEffect);
			// The untagged log is inside the water too, but it does not splash.
			Box<Rigidbody>(null, "Log", -3f, 2f);
			stone = Box<Rigidbody>(null, "Stone", 3f, 2f).gameObject;
			stone.tag = "Stone";
			stone.active = false;
		});
		EngineHost.Step(Frame);
		Assert.False(splash.gameObject.active);
		stone.active = true;
		EngineHost.Step(Frame);
		Assert.Equal(stone.transform.position, splash.transform.position);
		Assert.Equal(30, splash.gameObject.particleEmitter.particleCount);
	}

	[Fact]
	public void BoatWakeFollowsTheBoatsSpeed()
	{
		scrBoatWake wake = null;
		EngineHost.Build(() =>
		{
			Keeper();
			wake = Clip(null, "Wake", "boatWake").gameObject.AddComponent<scrBoatWake>();
			wake.wake = wake.animation;
			wake.boat = Free(Box<Rigidbody>(null, "Boat", 0f));
			wake.boat.velocity = new Vector3(3f, 0f, 0f);
			wake.fullspeed = 18f;
			wake.animspeed = 4f;
		});
		EngineHost.Run(10f);
		// At 3 units per second the wake settles at half scale and an animation speed of 2. Once
		// the boat stops, the wake flattens to zero depth.
		Assert.Equal(0.5f, wake.transform.localScale.x, 2);
		Assert.Equal(2f, wake.wake["boatWake"].speed, 2);
		wake.boat.velocity = Vector3.zero;
		EngineHost.Run(10f);
		Assert.Equal(0f, wake.transform.localScale.z, 2);
	}

	[Fact]
	public void FakeBoatSailsItsRouteThenReportsItsEnd()
	{
		scrBoatWakeFake boat = null;
		scrLevelControlBase level = null;
		EngineHost.Build(() =>
		{
			Keeper();
			boat = Scenes.Add<scrBoatWakeFake>(null, "Boat");
			boat.target = Clip(boat, "Route", "walk");
			boat.boat = Clip(boat, "Hull", "walk");
			boat.wake = Clip(boat, "Wake", "boatWake");
			boat.health = Piece(boat, 0f);
			boat.animspeedTarget = 10f;
			boat.fullspeed = 1f;
			level = Scenes.Add<scrLevelControlBase>(null, "Level");
			level.boats = new[] { boat };
		});
		// The route clip is set to start at time 7.5 when the boat is built.
		Assert.Equal(7.5f, boat.target["walk"].time);
		EngineHost.Step(Frame);
		// The hull moves half a unit per frame for 51 frames, so the wake shows sailing while the
		// boat is still active and counted.
		for (int i = 0; i < 51; i++)
		{
			boat.boat.transform.position += Vector3.right * 0.5f;
			EngineHost.Step(Frame);
		}
		Assert.True(boat.gameObject.active);
		Assert.Equal(1, level.UnitsLeft());
		float sailing = boat.wake.transform.localScale.x;
		Assert.InRange(sailing, 0.15f, 0.25f);
		// Once the hull stops, the wake shrinks, the boat deactivates and the level's unit count
		// drops from 1 to 0.
		EngineHost.Run(0.3f);
		Assert.True(boat.wake.transform.localScale.x < sailing);
		Assert.False(boat.gameObject.active);
		Assert.Equal(0, level.UnitsLeft());
	}

	[Fact]
	public void IntroCamerasCycleHandOverAndComeBack()
	{
		StartLevel(0, false);
		Animation first = Scenes.cameraIntro.camClips[0], second = Scenes.cameraIntro.camClips[1];
		// The first intro camera flies while the second is hidden, and after 3 s the second takes
		// over and the first is hidden.
		Assert.True(first.IsPlaying("fly"));
		Assert.False(second.gameObject.active);
		EngineHost.Run(3f);
		Assert.True(second.IsPlaying("fly"));
		Assert.False(first.gameObject.active);
		while (Scenes.briefing.gameObject.active) Scenes.setup.NextLevelDescription();
		Assert.True(Scenes.stream.reducedReflections);
		Assert.Same(Scenes.inGame, MenuFlowTests.Current);
		Assert.False(Scenes.cameraIntro.goVersus1.active);
		EngineHost.Run(5f);
		Assert.False(first.gameObject.active);
		// Quitting the level restores full reflections and starts the camera cycle again with the
		// first camera, which hands over within 4 s.
		Scenes.setup.QuitLevel();
		EngineHost.Run(0.1f);
		Assert.False(Scenes.stream.reducedReflections);
		Assert.True(first.gameObject.active);
		EngineHost.Run(4f);
		Assert.False(first.gameObject.active);
	}

	[Fact]
	public void StartingALevelActivatesItsLayoutTeamsAndCamera()
	{
		scrGameLevelLayout level = StartLevel(1);
		Assert.Equal("Level 2", level.name);
		scrTowerBehaviour enemy = level.teams[1];
		scrCrumble3[] blocks = enemy.GetComponentsInChildren<scrCrumble3>();
		// Level 2's enemy team owns 12 blocks and its player has 12 rounds, while Level 1's player
		// object is gone.
		Assert.Equal(12, blocks.Length);
		Assert.All(blocks, b => Assert.Equal(enemy, b.tower));
		Assert.Equal(12, level.teams[0].ammo);
		Assert.Null(GameObject.Find("Level 1/Player"));
		Assert.Equal(level.cameras[0].transform.position, Scenes.orbit.gameCamera.transform.position);
		Assert.False(Scenes.loadingScreen.active);
	}

	[Fact]
	public void ActivateClonesModulesKeepsRandomLayoutsDeactivateHides()
	{
		Boot();
		scrGameLevelLayout layout = null;
		scrTowerBehaviour team = null;
		EngineHost.Build(() =>
		{
			layout = Scenes.Add<scrGameLevelLayout>(null, "Layout");
			layout.common = new[] { Scenes.Make(null, "Common") };
			layout.common[0].active = false;
			layout.modules = new[] { EngineHost.MakePrefab(new GameObject("Module")) };
			team = Scenes.Add<scrTowerBehaviour>(layout.transform, "Team");
			// The team gets nine layout children, and Activate picks one of them at random.
			team.layouts = Array.ConvertAll(new int[9], i => Scenes.Make(team.transform, "Layout"));
			layout.teams = new[] { team };
		});
		GameLevelData gld = Data();
		// The loading screen is switched on first so the test can see that Activate turns it off.
		Scenes.loadingScreen.active = true;
		layout.Activate(gld);
		int pick = gld.chosenRandomLayouts[0];
		Assert.True(layout.common[0].active);
		Assert.True(layout.transform.Find("Module(Clone)").gameObject.active);
		Assert.False(Scenes.loadingScreen.active);
		// A second Activate with the same data adds no second module clone and keeps the chosen
		// random layout, which is the only one active.
		layout.Activate(gld);
		EngineHost.Step(Frame);
		Assert.Single(Array.FindAll(layout.GetComponentsInChildren<Transform>(true), t => t.name == "Module(Clone)"));
		Assert.Equal(pick, gld.chosenRandomLayouts[0]);
		Assert.Equal(new[] { team.layouts[pick] }, Array.FindAll(team.layouts, l => l.active));
		// Deactivate hides the layout's teams.
		layout.Deactivate();
		Assert.False(team.gameObject.active);
	}
}
