/*
 * Drives the game's world components through a simulated frame loop and checks their visible
 * effects. It covers a 2D platformer pawn's movement, damage, death, respawn and skills, as well
 * as object pooling, projectiles, destroyable props, fire and water, interactables, moving
 * platforms, pads and NPC chat. Each test calls Engine.Reset, builds its scene from Kit and Build
 * helpers, then advances time with Engine.Step or Engine.Run and asserts on positions, velocities,
 * stats, layers, UI text and pool contents. Many checks bracket a timer between two consecutive
 * Run calls, so the asserted window is the sum of the earlier durations. Every test except J40
 * ends by asserting that Engine.exceptions is empty, so an exception inside any component fails
 * the test even when its own assertions pass.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Action = PawnSimple2D.Skill.Action;

public class WorldTests
{
	/// <summary>
	/// Returns the text of the first Text found under c, inactive children included; the UI
	/// assertions read toast, progress, dialog and chat labels through it.
	/// </summary>
	static string Txt(Component c) { return c.GetComponentInChildren<Text>(true).text; }

	[Fact]
	public void J39_PlatformerSpawnsRunsJumpsAndClimbs()
	{
		Engine.Reset();
		var pawn = Kit.WorldPlatformer(Faction.Resistance);
		var rg = pawn.rg2d;
		// Spawning the platformer also leaves a second pawn whose PhotonView has no owner. It is
		// asserted to be a kinematic, disabled copy, separate from the controlled pawn named
		// local.
		var preview = Object.FindObjectsOfType<PawnSimple2D>().First(p => p.pView.owner == null);
		Assert.True(preview.rg2d.isKinematic && !preview.enabled);
		Assert.Equal("local", pawn.name);
		Assert.Equal(100, pawn.hp.c);
		// The layer stays 13 through the first 4.9 seconds and is 9 by 5.3, so the switch falls
		// inside that 0.4 second window.
		Assert.Equal(13, pawn.gameObject.layer);
		Engine.Run(4.9f);
		Assert.Equal(13, pawn.gameObject.layer);
		Engine.Run(0.4f);
		Assert.Equal(9, pawn.gameObject.layer);
		// Holds Space for exactly one step, so each call is a single jump press.
		void Jump() { Input.SetKey(KeyCode.Space, true); Engine.Step(); Input.SetKey(KeyCode.Space, false); }
		// The first two presses each set vertical velocity to 9. A third press, 0.4 seconds after
		// the first, leaves it below 8, so only two jumps are granted while airborne.
		Jump();
		Assert.Equal(9f, rg.velocity.y);
		Engine.Run(0.2f);
		Jump();
		Assert.Equal(9f, rg.velocity.y);
		Engine.Run(0.2f);
		Jump();
		Assert.True(rg.velocity.y < 8f);
		Engine.Run(2f);

		// The ladder is created inactive and activated only after its trigger box, Ladder2D and
		// both end points exist.
		var ladder = Kit.WorldGo("ladder", new Vector3(13, 2, 0), false);
		var box = ladder.AddComponent<BoxCollider2D>();
		box.size = new Vector2(1, 4);
		box.isTrigger = true;
		var l2d = ladder.AddComponent<Ladder2D>();
		l2d.downPoint = Kit.WorldGo("down", new Vector3(13, 0.2f, 0)).transform;
		l2d.upPoint = Kit.WorldGo("up", new Vector3(13, 3.5f, 0)).transform;
		ladder.SetActive(true);
		// Walking right at about 5 units per second carries the pawn into the ladder trigger.
		// Inside it gravityScale drops to 0, and Vertical input climbs at +5 and descends at -5.
		Input.SetAxis("Horizontal", 1);
		Engine.Run(0.2f);
		Assert.InRange(rg.velocity.x, 4.9f, 5f);
		Engine.Run(0.3f);
		Assert.Equal(0f, rg.gravityScale);
		Input.SetAxis("Horizontal", 0);
		Input.SetAxis("Vertical", 1);
		Engine.Run(0.3f);
		Assert.InRange(rg.velocity.y, 4.9f, 5f);
		Engine.Run(1f);
		Input.SetAxis("Vertical", -1);
		Engine.Run(0.5f);
		Assert.InRange(rg.velocity.y, -5f, -4.9f);
		Engine.Run(0.5f);
		// After climbing down out of the trigger, gravityScale is back to 2.
		Assert.Equal(2f, rg.gravityScale);
		Input.SetAxis("Vertical", 0);

		// A wall at x=10 lies to the left. Running into it and jumping twice 0.1 seconds apart
		// gives velocity (5, 9), with the horizontal part pointing away from the wall, and sets
		// t_NoControl above 0.6.
		Kit.WorldGo("wall", new Vector3(10, 2, 0)).AddComponent<BoxCollider2D>().size = new Vector2(1, 4);
		Input.SetAxis("Horizontal", -1);
		Engine.Run(0.6f);
		Jump();
		Engine.Run(0.1f);
		Jump();
		Assert.Equal(new Vector2(5, 9), rg.velocity);
		Assert.True(pawn.t_NoControl > 0.6f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J39_PlatformerTakesDamageDiesRespawnsAndCountsKills()
	{
		Engine.Reset();
		var pawn = Kit.WorldPlatformer(Faction.Resistance);
		var eve = Kit.WorldRemote2d("Eve", Faction.Alliance);
		Assert.Equal(8, eve.gameObject.layer);
		// A serialized snapshot of the local pawn serves as the wire data. Slot 0 is replaced with
		// 80 and slot 1 with (16,0,0), and the asserts show that Eve reads them as hp and
		// position.
		var sent = new PhotonStream(true, null);
		pawn.OnPhotonSerializeView(sent, default(PhotonMessageInfo));
		var data = sent.ToArray();
		data[0] = 80f;
		data[1] = new Vector3(16, 0, 0);
		eve.OnPhotonSerializeView(new PhotonStream(false, data), default(PhotonMessageInfo));
		Engine.Run(0.2f);
		Assert.Equal(16f, eve.transform.position.x, 3);
		Assert.Equal(80f, eve.hp.c);

		// Advances past the 5.3 second mark where J39 saw the layer change, before the first hit
		// lands.
		Engine.Run(5.1f);
		var rg = pawn.rg2d;
		// With no defense, a 30 damage hit takes hp from 100 to 70 and sets velocity to the hit
		// force (4,4).
		pawn.OnHit(new DmgInfo { from = eve, dmg = 30, force = new Vector3(4, 4, 0) });
		Assert.Equal(70f, pawn.hp.c);
		Assert.Equal(new Vector2(4, 4), rg.velocity);
		// Defense 50 halves both damage and knockback: the same hit now costs 15 (70 to 55) and
		// yields velocity (2,2).
		StatStatic.Get(pawn.s.statSs, StatType.Defense).c = 50;
		Engine.Run(1.5f);
		pawn.OnHit(new DmgInfo { from = eve, dmg = 30, force = new Vector3(4, 4, 0) });
		Assert.Equal(55f, pawn.hp.c);
		Assert.Equal(new Vector2(2, 2), rg.velocity);
		Assert.True(UiControl.ins.r.cr_buff.gameObject.activeSelf);
		// A 400 damage hit right after the second one is ignored and hp stays 55. The same hit 1.3
		// seconds later kills.
		pawn.OnHit(new DmgInfo { from = eve, dmg = 400 });
		Assert.Equal(55f, pawn.hp.c);

		Engine.Run(1.3f);
		pawn.OnHit(new DmgInfo { from = eve, dmg = 400 });
		var chat = ChatManager.ins.GetComponentInChildren<Text>(true);
		Assert.EndsWith("Eve punished Player.", chat.text);
		// Death disables the pawn, moves it to layer 12 and clears localCtrl. It records one death
		// both in csd and in the Photon player properties, and one of the three ad log lines is
		// expected.
		Assert.False(pawn.enabled);
		Assert.Equal(12, pawn.gameObject.layer);
		Assert.Null(GameManager.ins.localCtrl);
		Assert.Equal(1, User.ins.csd.deaths);
		Assert.Equal(1, PhotonNetwork.player.CustomProperties["deaths"]);
		Assert.Contains(Engine.logs, l => l == "interstial ad show!" || l == "video ad show!" || l == "no ad");
		// Respawn comes between 5.8 and 6.2 seconds after the kill, with hp back to 100 and the
		// pawn at x=10.
		Engine.Run(5.8f);
		Assert.False(pawn.enabled);
		Engine.Run(0.4f);
		Assert.Same(pawn, GameManager.ins.localCtrl);
		Assert.Equal(100f, pawn.hp.c);
		Assert.Equal(10f, pawn.transform.position.x);

		// Rpc_onDie with the local player as killer credits a kill: a chat line, gold at 103 and a
		// kills property of 1. A Fall death with no killer posts the fall line and leaves
		// csd.kills at 1.
		eve.pView.RPC("Rpc_onDie", PhotonTargets.All, (int)Die.Type.OnAttacked, PhotonNetwork.player, Vector3.zero);
		Assert.EndsWith("Player punished Eve.", chat.text);
		Assert.Equal(103f, User.ins.csd.gold);
		Assert.Equal(1, PhotonNetwork.player.CustomProperties["kills"]);
		eve.pView.RPC("Rpc_onDie", PhotonTargets.All, (int)Die.Type.Fall, null, Vector3.zero);
		Assert.EndsWith("Eve falled.", chat.text);
		Assert.Equal(1, User.ins.csd.kills);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J39_SkillsDashStrikeThrowGuardAndBuff()
	{
		Engine.Reset();
		// The guard's isUseToggleOn is set false; later steps drive that slot with separate press
		// and release calls.
		var knifeP = Build.Prefab("p_knife").AddComponent<Shot>();
		var guard = Kit.WorldSkill(new Action.Guard(), new object[0]);
		Build.Set(guard, "isUseToggleOn", false);
		// Skills are passed in slot order 0 to 4: dash, melee, knife throw, guard and buff. The
		// buttons, ToggleBtnSlotItem indices and skills[1] later address them by that index.
		var pawn = Kit.WorldPlatformer(Faction.Resistance,
			Kit.WorldSkill(new Action.Transfer(), new object[] { "duration", 0.3f, "vel", new Vector2(12, 0), "isShowTrail", true }, (StatType.StaminaConsume, 30)),
			Kit.WorldSkill(new Action.Melee(), new object[] { "duration", 0.2f, "knockBackForce", new Vector3(1, 1, 0) },
				(StatType.Power, 20), (StatType.AttackRange, 1.5f), (StatType.KnockBack, 3), (StatType.CoolTime, 2)),
			Kit.WorldSkill(new Action.Range(), new object[] { "shotP", knifeP }, (StatType.Power, 15), (StatType.KnockBack, 1)),
			guard,
			Kit.WorldSkill(new Action.CastBuff(), new object[] { "buffLv", 2, "duration", 1f }));
		var rg = pawn.rg2d;
		var trail = pawn.GetComponentInChildren<TrailRenderer>(true).gameObject;
		// Dash: one step after the press the pawn moves at (12,0) with gravity off and the trail
		// shown, and stamina sits between 70 and 71 after the 30 StaminaConsume.
		Engine.Run(0.6f);
		UiControl.ins.Toggle_btn0_0(true);
		Engine.Step();
		Assert.Equal(new Vector2(12, 0), rg.velocity);
		Assert.Equal(0f, rg.gravityScale);
		Assert.True(trail.activeSelf);
		Assert.InRange(pawn.stamina.c, 70f, 71f);
		// Checked at 0.4, past the 0.3 second duration: gravity is back to 2 and the trail is
		// hidden.
		Engine.Run(0.4f);
		Assert.Equal(2f, rg.gravityScale);
		Assert.False(trail.activeSelf);

		// A layer 8 box one unit ahead records hits. During the melee it is hit twice for Power
		// 20, with force (3,3,0), which is knockBackForce (1,1,0) times KnockBack 3. The melee
		// cooldown then reads CoolTime 2.
		var foe = Kit.WorldGo("foe", pawn.transform.position + new Vector3(1, 0.5f, 0));
		foe.layer = 8;
		foe.AddComponent<BoxCollider2D>().size = new Vector2(0.5f, 1);
		var hits = foe.AddComponent<Kit.WorldHits>().hits;
		UiControl.ins.Toggle_btn0_1(true);
		Engine.Run(0.3f);
		Assert.Equal(2, hits.Count);
		Assert.Equal(20, hits[0].dmg);
		Assert.Equal(new Vector3(3, 3, 0), hits[0].force);
		Assert.Same(pawn, hits[0].from);
		Assert.Equal(2f, pawn.skills[1].coolTime.c);

		// Slot 2 throws the knife, and the pooled knife appears at the LaunchPoint child's
		// position.
		pawn.ToggleBtnSlotItem(0, true, null, 2);
		Engine.Step();
		Assert.Equal(pawn.transform.FindChild("LaunchPoint").position, PoolManager.ins.transform.FindChild("p_knife").GetChild(0).position);

		// Guard raises Defense to 100 and sets the GuardOn anim type, and releasing it restores 0.
		// The guard is then pressed again, the pawn lifted 3 units so isOnGround turns false, and
		// released in the air. Defense must still return to 0 and speedFactor to 1.
		var defense = StatStatic.Get(pawn.s.statSs, StatType.Defense);
		pawn.ToggleBtnSlotItem(0, true, null, 3);
		Engine.Step();
		Assert.Equal(100f, defense.c);
		Assert.Equal((int)AnimParam.Type2.GuardOn, pawn.anim.GetInteger(AnimParam.type));
		pawn.ToggleBtnSlotItem(0, false, null, 3);
		Engine.Step();
		Assert.Equal(0f, defense.c);
		pawn.ToggleBtnSlotItem(0, true, null, 3);
		Engine.Step();
		rg.position += Vector2.up * 3;
		Engine.Step();
		Assert.False((bool)Build.Get(pawn, "isOnGround"));
		pawn.ToggleBtnSlotItem(0, false, null, 3);
		Engine.Step();
		Assert.Equal(0f, defense.c);
		Assert.Equal(1f, (float)Build.Get(pawn, "speedFactor"));

		// Buff level 2 raises Speed from 5 to 7 for its 1 second duration, and Speed is back to 5
		// by 1.1.
		var speed = StatStatic.Get(pawn.s.statSs, StatType.Speed);
		pawn.ToggleBtnSlotItem(0, true, null, 4);
		Engine.Step();
		Assert.Equal(7f, speed.c);
		Engine.Run(1.1f);
		Assert.Equal(5f, speed.c);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J40_PoolReusesReturnedObjects()
	{
		// Two GetShot calls create two objects named after the prefab under one p_shot group below
		// the pool. Returning one deactivates it, and the next GetShot hands back that same
		// instance, reactivated at the new position.
		Engine.Reset();
		var pool = Build.PoolManager();
		var shotP = Build.Prefab("p_shot").AddComponent<Shot>();
		var s1 = pool.GetShot(shotP, Vector3.one, Quaternion.identity);
		var s2 = pool.GetShot(shotP, Vector3.one, Quaternion.identity);
		Assert.Equal("p_shot", s1.name);
		Assert.Same(pool.transform.FindChild("p_shot"), s1.transform.parent);
		Assert.Same(s1.transform.parent, s2.transform.parent);
		pool.ReturnObjToPool(shotP, s1);
		Assert.False(s1.gameObject.activeSelf);
		Assert.Same(s1, pool.GetShot(shotP, Vector3.up, Quaternion.identity));
		Assert.True(s1.gameObject.activeSelf);
		Assert.Equal(Vector3.up, s1.transform.position);

		// A PoolObject with delayToPool 1 returns itself: it is still active at 0.9 and inactive
		// by 1.1.
		var fxP = Build.Prefab("p_fx");
		fxP.AddComponent<PoolObject>().delayToPool = 1f;
		var fx = pool.GetObjectFromPool(fxP.transform, Vector3.zero, Quaternion.identity);
		Assert.Same(pool.transform.FindChild("p_fx"), fx.parent);
		Engine.Run(0.9f);
		Assert.True(fx.gameObject.activeSelf);
		Engine.Run(0.2f);
		Assert.False(fx.gameObject.activeSelf);
		Assert.Same(fx, pool.GetObjectFromPool(fxP.transform, Vector3.right, Quaternion.identity));
		Assert.Equal(Vector3.right, fx.position);
		// CheckAndReturnObjToPool puts an object that was re-parented elsewhere back under its
		// group. ReturnObjToPool on an object the pool never issued throws KeyNotFoundException.
		fx.SetParent(Build.Go("holder").transform);
		pool.CheckAndReturnObjToPool(fx);
		Assert.Same(pool.transform.FindChild("p_fx"), fx.parent);
		Assert.Throws<KeyNotFoundException>(() => pool.ReturnObjToPool(Build.Go("stranger").transform));
	}

	/// <summary>
	/// Builds a shot prefab with the given speed whose attack mask is 1|256, which sets bits 0 and
	/// 8.
	/// </summary>
	static T ShotPrefab<T>(string name, float speed = 100f) where T : Shot
	{
		var shot = Build.Prefab(name).AddComponent<T>();
		shot.speed = speed;
		shot.lmask_attackable = 1 | 256;
		return shot;
	}

	[Fact]
	public void J41_ProjectilesHitOtherTagsAndPassTheirOwn()
	{
		Engine.Reset();
		var pool = Build.PoolManager();
		// The shooter and friend are both tagged Player, the enemy is created without a tag
		// argument, and the wall sits behind the shooter at z=-5.
		var player = Kit.WorldShooter("Player");
		var friend = Kit.WorldTarget("friend", new Vector3(0, 0, 4), "Player");
		var enemy = Kit.WorldTarget("enemy", new Vector3(0, 0, 8));
		Kit.WorldTarget("wall", new Vector3(0, 0, -5), "Untagged", 0);
		var bulletP = ShotPrefab<Bullet>("p_bullet");
		bulletP.p_hit = Build.Prefab("p_spark").transform;
		// Takes a bullet from the pool and initializes it with 30 damage from the player; the
		// rotation sets its flight direction.
		Bullet Fire(Quaternion rot)
		{
			var b = (Bullet)pool.GetShot(bulletP, Vector3.zero, rot);
			b.Init(new DmgInfo { dmg = 30, prefab = bulletP, from = player });
			return b;
		}
		// Fired forward, the bullet passes the Player-tagged friend at z=4, hits the enemy at z=8
		// once and is back in the pool within 0.09 seconds.
		var bullet = Fire(Quaternion.identity);
		Engine.Run(0.09f, 0.03f);
		Assert.Empty(friend.hits);
		Assert.Equal(30, enemy.hits.Single().dmg);
		Assert.False(bullet.gameObject.activeSelf);
		// Turned 180 degrees, the same pooled instance comes back and hits the wall at z=-5. The
		// p_spark group then holds two effects, one per impact.
		Assert.Same(bullet, Fire(Quaternion.Euler(0, 180, 0)));
		Engine.Run(0.06f, 0.03f);
		Assert.False(bullet.gameObject.activeSelf);
		Assert.Equal(2, pool.transform.FindChild("p_spark").childCount);
		// Pitch -90 points the bullet straight up where nothing is hit. It is still active at 2.9
		// seconds and gone by 3.05.
		Fire(Quaternion.Euler(-90, 0, 0));
		Engine.Run(2.9f, 0.03f);
		Assert.True(bullet.gameObject.activeSelf);
		Engine.Run(0.15f, 0.03f);
		Assert.False(bullet.gameObject.activeSelf);

		// A throwable launched at speed 20 from (3,1,0) hits the 3-unit-tall target at z=10 for 10
		// damage and ends between y -1 and 0.8.
		var other = Kit.WorldTarget("other", new Vector3(3, 0, 10), "Hostile");
		other.transform.localScale = new Vector3(1, 3, 1);
		var throwP = ShotPrefab<ThrowableNonPhysics>("p_throw", 20f);
		var thrown = pool.GetShot(throwP, new Vector3(3, 1, 0), Quaternion.identity);
		thrown.Init(new DmgInfo { dmg = 10, prefab = throwP, from = Kit.WorldShooter("Hostile") });
		Engine.Run(1.5f, 0.03f);
		Assert.Equal(10, other.hits.Single().dmg);
		Assert.InRange(thrown.transform.position.y, -1f, 0.8f);
		// Dropped at speed 1 from (-6,6,0) above a flat pad, the throwable lands on it for 5
		// damage. The enemy still has only its single earlier hit.
		var pad = Kit.WorldTarget("pad", new Vector3(-6, 0, 1));
		pad.transform.localScale = new Vector3(1, 0.1f, 4);
		var dropped = pool.GetShot(throwP, new Vector3(-6, 6, 0), Quaternion.identity);
		dropped.speed = 1f;
		dropped.Init(new DmgInfo { dmg = 5, prefab = throwP, from = player });
		Engine.Run(1.5f, 0.03f);
		Assert.Equal(5, pad.hits.Single().dmg);
		Assert.Single(enemy.hits);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J41_MissileHomesGrenadeExplodesInFiveMetres()
	{
		Engine.Reset();
		var pool = Build.PoolManager();
		var player = Kit.WorldShooter("Player");
		// The missile flies at speed 40, guided, with a forceAtShot of 20 and a nonBoostDuration
		// of 0.2. Its mesh and afterburner fields are set privately through Build.Set.
		var missileP = ShotPrefab<Missile>("p_missile", 40f);
		missileP.gameObject.AddComponent<Rigidbody>().useGravity = false;
		Build.Set(missileP, "mesh", Build.Go("mesh", missileP.transform));
		Build.Set(missileP, "ptc_afterBurner", missileP.gameObject.AddComponent<ParticleSystem>());
		Build.Set(missileP, "isGuided", true);
		missileP.forceAtShot = 20f;
		missileP.nonBoostDuration = 0.2f;
		var target = Kit.WorldTarget("target", new Vector3(6, 0, 25));
		target.gameObject.AddComponent<Rigidbody>().isKinematic = true;
		var to = target.gameObject.AddComponent<Actor>();
		// Each launch gives the missile the target's Actor as its to field.
		Missile Launch()
		{
			var m = (Missile)pool.GetShot(missileP, Vector3.zero, Quaternion.identity);
			m.Init(new DmgInfo { dmg = 50, prefab = missileP, from = player, to = to });
			return m;
		}
		// Steps in 0.03 increments until the target is hit or 3 seconds pass. The target at
		// (6,0,25) is off the launch axis, so a hit whose force has positive x and z shows the
		// missile turned toward it.
		var missile = Launch();
		while (target.hits.Count == 0 && Time.time < 3) Engine.Step(0.03f);
		var hit = target.hits.Single();
		Assert.Equal(50, hit.dmg);
		Assert.True(hit.force.x > 0.1f && hit.force.z > 0.5f);
		Assert.Equal(0, target.missed);
		// After the hit the missile stays active for a further 6.9 seconds and is gone 0.15 later.
		Engine.Run(6.9f, 0.03f);
		Assert.True(missile.gameObject.activeSelf);
		Engine.Run(0.15f, 0.03f);
		Assert.False(missile.gameObject.activeSelf);
		// With the target moved behind the launch point, the next missile misses and missed
		// becomes 1.
		target.transform.position = new Vector3(0, 0, -10);
		Launch();
		Engine.Run(3.5f, 0.03f);
		Assert.Equal(1, target.missed);

		// The grenade uses delayToDestroy 1 and an Explosion prefab. The near target at (3,0,3) is
		// about 4.24 units away, inside five metres; the far one is 12 away.
		var grenadeP = ShotPrefab<Grenade>("p_grenade");
		grenadeP.gameObject.AddComponent<Rigidbody>().useGravity = false;
		grenadeP.gameObject.AddComponent<SphereCollider>().isTrigger = true;
		grenadeP.delayToDestroy = 1f;
		grenadeP.p_explosion = Build.Prefab("p_explosion").transform;
		grenadeP.p_explosion.gameObject.AddComponent<Explosion>();
		var near = Kit.WorldTarget("near", new Vector3(3, 0, 3));
		var far = Kit.WorldTarget("far", new Vector3(0, 0, 12));
		var wallNear = Kit.WorldTarget("wallNear", new Vector3(-3, 0, 3), "Enemy", 0);
		var grenade = pool.GetShot(grenadeP, Vector3.zero, Quaternion.identity);
		grenade.Init(new DmgInfo { prefab = grenadeP, from = player, force = new Vector3(0, 0, 2) });
		// The blast falls between 1.4 and 1.6 seconds. Near takes 100 damage with force (45, 90),
		// while far and the Enemy-tagged wallNear take nothing.
		Engine.Run(1.4f);
		Assert.Empty(near.hits);
		Engine.Run(0.2f);
		var blast = near.hits.Single();
		Assert.Equal(100, blast.dmg);
		Assert.Equal(45f, blast.force.x, 1);
		Assert.Equal(90f, blast.force.y, 1);
		Assert.Empty(far.hits);
		Assert.Empty(wallNear.hits);
		Assert.False(grenade.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J41_ProjectileHitsExplosiveSparksBeamFadesFromItsWidth()
	{
		Engine.Reset();
		var pool = Build.PoolManager();
		// A plain Projectile on a rigidbody moving at 5 along z reaches the target at z=2 within
		// 0.3 seconds and deals 100.
		var target = Kit.WorldTarget("target", new Vector3(0, 0, 2));
		var puck = Build.Go("puck");
		puck.AddComponent<SphereCollider>();
		var rg = puck.AddComponent<Rigidbody>();
		rg.useGravity = false;
		rg.velocity = new Vector3(0, 0, 5);
		puck.AddComponent<Projectile>();
		Engine.Run(0.3f);
		Assert.Equal(100, target.hits.Single().dmg);

		var bombP = Build.Prefab("p_bomb");
		bombP.AddComponent<SphereCollider>().isTrigger = true;
		bombP.AddComponent<Rigidbody>().isKinematic = true;
		bombP.AddComponent<CollisionExplosive>().p_sparkTr = Build.Prefab("p_bombSpark").transform;
		// The pooled bomb starts at z=-3 and is at z=-0.8 after 0.2 seconds, 2.2 units closer to
		// the target. By 0.5 it is inactive and one spark sits in p_bombSpark.
		var bomb = pool.GetObjectFromPool(bombP.transform, new Vector3(0, 0, -3), Quaternion.identity);
		bomb.GetComponent<CollisionExplosive>().Init(new DmgInfo());
		Engine.Run(0.2f);
		Assert.Equal(-0.8f, bomb.position.z, 1);
		Engine.Run(0.3f);
		Assert.False(bomb.gameObject.activeSelf);
		Assert.Equal(1, pool.transform.FindChild("p_bombSpark").childCount);

		var beamP = Build.Prefab("p_beam");
		beamP.AddComponent<LineRenderer>();
		beamP.AddComponent<Beam>().ptc_hit = Build.Go("ptc_hit", beamP.transform).AddComponent<ParticleSystem>();
		var beam = pool.GetObjectFromPool(beamP.transform, Vector3.zero, Quaternion.identity).GetComponent<Beam>();
		var line = beam.GetComponent<LineRenderer>();
		// With the target as fireRoot, the beam starts with width 0.49 and alpha 0.98, and its end
		// point is 1000 units past the root at z=2 (1002). The end width is smaller after 0.1
		// seconds, and the beam is back in the pool by 1.1.
		beam.Init(new DmgInfo_Beam { fireRoot = target.transform });
		Assert.Equal(0.49f, line.startWidth, 3);
		Assert.Equal(0.98f, line.startColor.a, 3);
		Assert.Equal(new Vector3(0, 0, 1002), line.GetPosition(1));
		Engine.Run(0.1f);
		Assert.InRange(line.endWidth, 0.01f, 0.4f);
		Engine.Run(1f);
		Assert.False(beam.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Builds a layer 8 crate with 100 hp, a pooled destroy effect, two stage objects (broken
	/// inactive, whole active) and a debris prefab with a rigidbody. Callers pass an inactive
	/// object so every part is in place before it is enabled.
	/// </summary>
	static Destroyable Crate(GameObject go)
	{
		go.layer = 8;
		go.AddComponent<BoxCollider>();
		go.AddComponent<HitEffectCtrl>().destroy.prefabs = new[] { Build.Prefab("p_destroyFx").transform };
		var crate = go.AddComponent<Destroyable>();
		((StatS)Build.Get(crate, "_hp")).c = 100;
		crate.destroyedGos = new[] { Build.Go("broken", go.transform, false), Build.Go("whole", go.transform) };
		crate.p_debris = Build.Prefab("p_debris").transform;
		crate.p_debris.gameObject.AddComponent<Rigidbody>();
		return crate;
	}

	[Fact]
	public void J42_DestroyableSwapsStagesAndBreaks()
	{
		Engine.Reset();
		var pool = Build.PoolManager();
		var crossHair = Build.CrossHair(Build.Go("Canvas_master").transform);
		var crateGo = Build.Go("crate", null, false);
		var crate = Crate(crateGo);
		crateGo.SetActive(true);
		var hp = (StatS)Build.Get(crate, "_hp");
		// A Player shooter's 30 damage takes hp to 70 and sets the crosshair hitFactor to 1; the
		// whole stage stays shown.
		crate.OnHit(new DmgInfo { dmg = 30, from = Kit.WorldShooter("Player", true) });
		Assert.Equal(70, hp.c);
		Assert.Equal(1f, (float)Build.Get(crossHair, "hitFactor"));
		Assert.True(crate.destroyedGos[1].activeSelf);

		// An Explosion's Init deals 30 more, down to 40. One step later the whole stage is
		// destroyed, broken is shown and three debris pieces are active.
		Build.Go("blast").AddComponent<Explosion>().SendMessage("Init", new DmgInfo { dmg = 30 });
		Assert.Equal(40, hp.c);
		Assert.Empty(Engine.exceptions);
		Engine.Step();
		Assert.True(crate.destroyedGos[1] == null);
		Assert.True(crate.destroyedGos[0].activeSelf);
		var debris = pool.transform.FindChild("p_debris");
		Assert.Equal(3, debris.childCount);
		Assert.True(debris.GetChild(0).gameObject.activeSelf);
		// Checks that all three debris pieces are back in the pool after 3 seconds; it is reused
		// after the crate breaks.
		System.Action returned = () => { Engine.Run(3f); Assert.All(Enumerable.Range(0, 3), i => Assert.False(debris.GetChild(i).gameObject.activeSelf)); };
		returned();

		// Two 50 hits take hp to -10, one destroy effect is spawned, and the crate object is
		// destroyed a step later.
		crate.OnHit(new DmgInfo { dmg = 50 });
		crate.OnHit(new DmgInfo { dmg = 50 });
		Assert.Equal(-10, hp.c);
		Assert.Equal(1, pool.transform.FindChild("p_destroyFx").childCount);
		Engine.Step();
		Assert.True(crate == null);
		returned();
		// A fresh crate hit for 60 reaches the broken stage at 40, and a 50 hit one second later
		// destroys it. By 3.1 seconds after the first debris set, three other pieces are active
		// and none of the first set, and all are gone one second after that.
		var crate2 = Crate(Build.Go("crate2", null, false));
		crate2.gameObject.SetActive(true);
		crate2.OnHit(new DmgInfo { dmg = 60 });
		Engine.Step();
		var active = new System.Func<List<Transform>>(() => Enumerable.Range(0, debris.childCount).Select(debris.GetChild).Where(t => t.gameObject.activeSelf).ToList());
		var first = active();
		Engine.Run(1f);
		crate2.OnHit(new DmgInfo { dmg = 50 });
		Engine.Run(2.1f);
		Assert.Equal(3, active().Except(first).Count());
		Assert.Empty(active().Intersect(first));
		Engine.Run(1f);
		Assert.Empty(active());

		// The same crate, instantiated as a networked scene object in a created room, is also
		// destroyed one step after a 100 damage hit.
		var prefab = Build.Prefab("crateNet");
		prefab.AddComponent<PhotonView>();
		Crate(prefab);
		Engine.AddResource("crateNet", prefab);
		PhotonNetwork.CreateRoom("r", null, null);
		Engine.Step();
		var netCrate = PhotonNetwork.InstantiateSceneObject("crateNet", Vector3.zero, Quaternion.identity, 0, null).GetComponent<Destroyable>();
		netCrate.OnHit(new DmgInfo { dmg = 100 });
		Engine.Step();
		Assert.True(netCrate == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J43_FireCastBurnsWaterPutsOutSteamFindsTarget()
	{
		Engine.Reset();
		var pool = Build.PoolManager();
		Kit.WorldGo("floor", new Vector3(0, -0.5f, 0)).AddComponent<BoxCollider>().size = new Vector3(20, 1, 20);
		var fireP = Build.Prefab("p_fire");
		fireP.AddComponent<BoxCollider>().size = new Vector3(1, 2, 1);
		Build.Go("ptc", fireP.transform).AddComponent<ParticleSystem>();
		// The caster is created inactive at height 2 above the floor and holds still through 4.9
		// seconds. By 5.6 it moves at 3 along z, and a Fire sits on the floor (y=0) at z 1.4 to
		// 1.9.
		var caster = Kit.WorldGo("caster", new Vector3(0, 2, 0), false);
		caster.AddComponent<Rigidbody>();
		caster.AddComponent<SphereCollider>().isTrigger = true;
		caster.AddComponent<FireCaster>().p_fire = fireP.AddComponent<Fire>();
		caster.SetActive(true);
		Engine.Run(4.9f);
		Assert.Equal(new Vector3(0, 2, 0), caster.transform.position);
		Engine.Run(0.7f);
		var fire = Object.FindObjectOfType<Fire>();
		Assert.Equal(0f, fire.transform.position.y, 3);
		Assert.InRange(fire.transform.position.z, 1.4f, 1.9f);
		Assert.Equal(3f, caster.GetComponent<Rigidbody>().velocity.z, 3);

		var ptcP = Build.Prefab("p_squirt");
		ptcP.AddComponent<SphereCollider>().isTrigger = true;
		ptcP.AddComponent<Rigidbody>().isKinematic = true;
		Build.Go("ptc", ptcP.transform).AddComponent<ParticleSystem>();
		ptcP.AddComponent<SquirtParticle>();
		// Creates an active Squirt at pos, sets its private particle fields through Build.Set and
		// turns it on.
		Squirt NewSquirt(Vector3 pos)
		{
			var squirtGo = Kit.WorldGo("squirt", pos, false);
			var s = squirtGo.AddComponent<Squirt>();
			Build.Set(s, "initPtc", Build.Go("initPtc", squirtGo.transform).AddComponent<ParticleSystem>());
			Build.Set(s, "p_ptc", ptcP.transform);
			squirtGo.SetActive(true);
			s.Toggle(true);
			return s;
		}
		// Squirts from 2.5 units behind and 0.3 above the fire for 0.22 seconds, then stops.
		var squirt = NewSquirt(fire.transform.position + new Vector3(0, 0.3f, -2.5f));
		Engine.Run(0.22f);
		squirt.Toggle(false);
		Engine.Run(0.08f);
		var particle = pool.transform.FindChild("p_squirt").GetChild(0);
		var drops = new List<float>();
		float last = fire.lifTime;
		// Records each change of lifTime until the fire deactivates, capped at 700 steps. Every
		// decrement is 1 except a single 10, there are 10 or 11 changes, and lifTime ends at 0
		// with the extinguished log. The single particle is active at step 60 and inactive by step
		// 68.
		for (int i = 0; i < 700 && fire.gameObject.activeSelf; i++)
		{
			Engine.Step();
			if (fire.lifTime != last) { drops.Add(fire.lifTime - last); last = fire.lifTime; }
			if (i == 60 || i == 68) Assert.Equal(i == 60, particle.gameObject.activeSelf);
		}
		Assert.Equal(1, particle.parent.childCount);
		Assert.Equal(-10f, drops.Single(d => d != -1f));
		Assert.InRange(drops.Count, 10, 11);
		Assert.Equal(0f, fire.lifTime);
		Assert.Contains("extinguished", Engine.logs);
		Assert.Same(pool.transform.FindChild("p_fire(Clone)"), fire.transform.parent);
		// Taking the pooled fire out again relights it, and after 4.1 seconds its lifTime is 15 to
		// 17.
		var relit = pool.GetObjectFromPool(fire.transform, fire.transform.position, Quaternion.identity).GetComponent<Fire>();
		Engine.Run(4.1f);
		Assert.InRange(relit.lifTime, 15f, 17f);
		// A second squirt far from the fire reuses the only particle, which shows up within 2
		// units of the nozzle.
		var squirt2 = NewSquirt(new Vector3(10, 1, 0));
		Engine.Run(0.3f);
		Assert.True(particle.gameObject.activeSelf);
		Assert.InRange(Vector3.Distance(particle.position, squirt2.tr.position), 0f, 2f);

		// Steam with range 5 and mask 256 (bit 8), with a victim 3 units ahead, logs three damage
		// applications in 3.1 seconds.
		var steam = Build.Go("steam", null, false).AddComponent<Steam>();
		steam.ptcs = new[] { Build.Go("nozzle", steam.transform).AddComponent<ParticleSystem>() };
		steam.lMask = 256;
		steam.dist = 5;
		steam.gameObject.SetActive(true);
		Kit.WorldTarget("victim", new Vector3(0, 0, 3)).gameObject.AddComponent<Actor>();
		Engine.Run(3.1f);
		Assert.Equal(3, Engine.logs.Count(l => l == "apply steam dmg!"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J44_InteractableGlowsProgressesAndTakes()
	{
		Engine.Reset();
		// The herb can stack, and the pawn already holds a quantity of 2 in slot 1000.
		var herbP = Kit.Item<Thing>("Things/Herb", Thing.Type.RawMaterial);
		herbP.canStack = true;
		var pawn = Kit.WorldHuman(Build.ItemS("Things/Herb", 1000, -1, (ActorData.Type.Quantity, 2)));
		ResourceManager.ins.slotItems.Add(herbP);
		var herb = Object.Instantiate(herbP);
		// The take point is one unit in front of the camera, and after 0.4 seconds it glows with
		// emission (0.1, 0.2, 0).
		var take = Kit.WorldItr<Interactable>("herbItr", pawn.localInput.currentCam.camTr.position + pawn.transform.forward,
			new Interaction.Take { thing = herb, requiredTime = 1 });
		herb.transform.SetParent(take.transform, false);
		var jui = Jui.ins.ui;
		var btn = UiControl.ins.r.interactBtn;
		Engine.Run(0.4f);
		Assert.Equal(new Color(.1f, .2f, 0f), take.renderers[0].material.GetColor("_EmissionColor"));
		// Pressing interact hides the button, clears the glow and shows Processing. With
		// requiredTime 1 the herb still exists at 0.9 and is taken by 1.1, stacking quantity
		// 2+1=3.
		Build.Click(btn);
		Assert.False(btn.activeSelf);
		Assert.Equal(Color.black, take.renderers[0].material.GetColor("_EmissionColor"));
		Assert.Equal("Processing", Txt(jui.cg_progress));
		Engine.Run(0.9f);
		Assert.True(herb != null);
		Engine.Run(0.2f);
		Assert.Equal("Complete", Txt(jui.cg_toast));
		var herbS = pawn.s.thingSs.Single(t => t.path == "Things/Herb");
		Assert.Equal(3, ActorStatic.Get(herbS.datas, ActorData.Type.Quantity).val);
		Assert.True(herb == null);

		// A Take holding an item list adds the new entry at uiSlotIdx 1000 and destroys the
		// interactable after one step.
		var crate = Kit.WorldItr<Interactable>("crate", Vector3.right * 5, new Interaction.Take { thingSs = new List<SlotItemS> { Build.ItemS("Things/Herb", 3) } });
		crate.OnInteract(pawn);
		Engine.Step();
		Assert.Equal(1000, pawn.s.thingSs.Last().uiSlotIdx);
		Assert.True(crate == null);

		// Two interactions on one object open a selection popup titled ??? with one option each.
		// Choosing the first plays its Hello dialog.
		var npc = Kit.WorldItr<Interactable>("npc", Vector3.left * 5);
		npc.interactions.Add(new Interaction.Talk { dials = new List<JLang.Data> { Kit.D("Hello") } });
		npc.interactions.Add(new Interaction.TalkRandom { dials = new List<JLang.Data> { Kit.D("Bye") } });
		npc.OnInteract(pawn);
		Assert.Equal("???", Txt(jui.rt_select.Find("popup/txt_title")));
		var options = jui.rt_select.Find("popup/sr/content");
		Assert.Equal(2, options.childCount);
		Build.Click(options.GetChild(0).gameObject);
		Engine.Run(0.7f);
		Assert.Equal("Hello", Txt(jui.cg_dialog.transform.Find("txt_msg")));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J44_DoorOpensWithItsKeyOnlyAndHoldFollowsTheHolder()
	{
		Engine.Reset();
		Kit.Item<Thing>("Things/Key", Thing.Type.RawMaterial);
		// The key carries Keycode 7, the door's keycode. It is removed from the inventory first so
		// the locked path is tested.
		var pawn = Kit.WorldHuman(Build.ItemS("Things/Key", 1000, -1, (ActorData.Type.Keycode, 7)));
		var key = pawn.s.thingSs.Last();
		pawn.s.thingSs.Remove(key);
		var door = Kit.WorldItr<InteractalbeTranslate>("door", new Vector3(5, 0, 0));
		door.isMove = true;
		door.posA = new Vector3(5, 0, 0);
		door.posB = new Vector3(5, 3, 0);
		Build.Set(door, "keycode", 7f);
		Build.Set(door, "dials_locked", new List<JLang.Data> { Kit.D("Locked") });
		// Without the key the door is on layer 0 right after the interaction and shows Locked. It
		// is back on layer 20 by 4 seconds and still at posA.
		door.OnInteract(pawn);
		Assert.Equal(0, door.gameObject.layer);
		Engine.Run(1f);
		Assert.Equal("Locked", Txt(Jui.ins.ui.cg_dialog.transform.Find("txt_msg")));
		Engine.Run(3f);
		Assert.Equal(20, door.gameObject.layer);
		Assert.Equal(door.posA, door.transform.position);

		// With the key returned, interacting consumes it and brings the door to posB within 1.1
		// seconds. A second interaction moves it back to posA.
		pawn.s.thingSs.Add(key);
		door.OnInteract(pawn);
		Assert.DoesNotContain(key, pawn.s.thingSs);
		Engine.Run(1.1f);
		Assert.Equal(door.posB, door.transform.position);
		Assert.Equal(20, door.gameObject.layer);
		door.OnInteract(pawn);
		Engine.Run(1.1f);
		Assert.Equal(door.posA, door.transform.position);

		// A held Thing owned by the pawn becomes kinematic and takes the pawn's rotation on the
		// next step.
		var box = Build.Go("box", null, false);
		box.AddComponent<Rigidbody>();
		box.AddComponent<BoxCollider>();
		box.AddComponent<Interactable>();
		var thing = box.AddComponent<Thing>();
		box.SetActive(true);
		thing.s.owner = pawn;
		thing.Hold();
		pawn.transform.rotation = Quaternion.Euler(0, 90, 0);
		Engine.Step();
		Assert.True(box.GetComponent<Rigidbody>().isKinematic);
		Assert.Equal(pawn.transform.rotation, box.transform.rotation);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J44_LadderClimbsToTopExitAndPortalOpensStages()
	{
		Engine.Reset();
		var pawn = Kit.WorldHuman();
		var ladder = Kit.WorldItr<Ladder>("ladder", new Vector3(1, 0, 3));
		ladder.down = Kit.WorldGo("down", new Vector3(1, 0, 2.5f)).transform;
		ladder.up = Kit.WorldGo("up", new Vector3(1, 5, 2.5f)).transform;
		// Interacting makes the pawn kinematic and disables local input. By 1.1 seconds it is in
		// LadderStay at the down point's z of 2.5.
		ladder.OnInteract(pawn);
		Assert.True(pawn.rg.isKinematic);
		Assert.False(pawn.localInput.enabled);
		Engine.Run(1.1f);
		Assert.Equal("LadderStay", pawn.anim.currentState);
		Assert.Equal(2.5f, pawn.transform.position.z, 2);
		// With Vertical held and 0.1 of upward root motion per step, the loop runs until the pawn
		// is 1.7 below the top point (y 3.3). TopExit follows with a trigger collider, and a
		// second later the pawn is in Loco with input, physics and collider restored.
		Input.SetAxis("Vertical", 1);
		pawn.anim.deltaPosition = new Vector3(0, 0.1f, 0);
		while (pawn.transform.position.y < 5 - 1.7f) Engine.Step();
		Engine.Run(0.3f);
		Assert.Equal("TopExit", pawn.anim.currentState);
		Assert.True(pawn.GetComponent<CapsuleCollider>().isTrigger);
		Engine.Run(1f);
		Assert.Equal("Loco", pawn.anim.currentState);
		Assert.True(pawn.localInput.enabled);
		Assert.False(pawn.rg.isKinematic || pawn.GetComponent<CapsuleCollider>().isTrigger);

		// With two stages the portal shows its stage buttons, one per stage. With one stage left,
		// interacting loads it directly: the loading canvas and title appear, and the active scene
		// is 4_forest after 0.5 seconds.
		pawn.s.isStoryShown = true;
		var portalUi = Build.UiPortal(null);
		var portal = Kit.WorldItr<Portal>("portal", new Vector3(-5, 0, 0));
		portal.stages = new List<Stage> { Build.StageAsset("Forest", "4_forest", Stage.Mode.Single), Build.StageAsset("Cave", "5_cave", Stage.Mode.Single) };
		portal.OnInteract(pawn);
		var buttons = (Transform)Build.Get(portalUi, "root_btn_stages");
		Assert.True(buttons.parent.gameObject.activeSelf);
		Assert.Equal(2, buttons.childCount);
		portal.stages.RemoveAt(1);
		Build.Scene("4_forest", () => Build.App(null));
		portal.OnInteract(pawn);
		Engine.Run(0.04f);
		Assert.True(SceneControl.ins.r.cv.gameObject.activeSelf);
		Assert.Equal("Village", SceneControl.ins.r.txt_sceneTitle.text);
		Engine.Run(0.5f);
		Assert.Equal("4_forest", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Adds T to a new inactive world object so its fields can be set before it is enabled.
	/// </summary>
	static T Platform<T>(string name, Vector3 pos) where T : Component
	{
		return Kit.WorldGo(name, pos, false).AddComponent<T>();
	}

	[Fact]
	public void J45_PlatformsFollowTheClock()
	{
		Engine.Reset();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("r", null, null);
		Engine.Step();
		var gm = Build.Go("GameManager").AddComponent<GameManager>();
		gm.enabled = false;
		// The spline runs from x=0 to x=12. GameManager is disabled and photonT is set by hand to
		// drive the platforms.
		var spline = Build.Go("spline").AddComponent<Dreamteck.Splines.SplineComputer>();
		spline.SetPoints(new[] { new Dreamteck.Splines.SplinePoint(Vector3.zero), new Dreamteck.Splines.SplinePoint(new Vector3(12, 0, 0)) });
		Platform2D Plat2d(bool inverse, bool onSpline)
		{
			var p = Platform<Platform2D>("plat2d", new Vector3(1, 1, 0));
			p.gameObject.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
			if (onSpline) p.gameObject.AddComponent<Dreamteck.Splines.BlankUser>().spline = spline;
			Build.Set(p, "isInverse", inverse);
			Build.Set(p, "endOffset", new Vector3(4, 0, 0));
			Build.Set(p, "curve", AnimationCurve.Linear(0, 0, 1, 1));
			p.gameObject.SetActive(true);
			return p;
		}
		// Builds three platforms the same way: forward on the spline, inverse on the spline, and
		// off the spline using endOffset (4,0,0) from (1,1,0).
		var ahead = Plat2d(false, true);
		var back = Plat2d(true, true);
		var pingPong = Plat2d(false, false);

		var moving = Platform<PlatformMoving>("moving", new Vector3(0, 0, 5));
		var rg = moving.gameObject.AddComponent<Rigidbody>();
		rg.isKinematic = true;
		Build.Set(Build.Set(moving, "rg", rg), "tr", moving.transform);
		Build.Set(moving, "relEndPos", new Vector3(10, 0, 0));
		Build.Set(moving, "curve", AnimationCurve.Linear(0, 0, 1, 1));
		moving.gameObject.SetActive(true);

		var net = Platform<PlatformNet>("net", Vector3.zero);
		net.endPod = new Vector3(6, 0, 0);
		net.gameObject.SetActive(true);

		// At photonT 3.75 the forward platform is a quarter along the 12-unit spline (x=3) and the
		// inverse one mirrors it (12-3=9). The off-spline one is three quarters of the way from
		// x=1 to x=5 (x=4); at 7.5 it is halfway back (x=3).
		gm.photonT = 3.75f;
		Engine.Step();
		Assert.Equal(3f, ahead.transform.position.x, 3);
		Assert.Equal(9f, back.transform.position.x, 3);
		Assert.Equal(new Vector3(4, 1, 0), pingPong.transform.position);
		gm.photonT = 7.5f;
		Engine.Step();
		Assert.Equal(3f, pingPong.transform.position.x, 3);

		// At photonT 2 the moving platform faces Euler(-90,0,10) and is 4 units along its 10-unit
		// relEndPos. After 1.44 more seconds the net platform is between x 1.5 and 3 on its way to
		// 6.
		gm.photonT = 2f;
		Engine.Run(0.04f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 0, 10), moving.transform.rotation) < 0.01f);
		Assert.Equal(4f, moving.transform.position.x, 3);
		Engine.Run(1.44f);
		Assert.InRange(net.transform.position.x, 1.5f, 3f);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J45_PadsBounceCushionAndPoseTheHuman()
	{
		Engine.Reset();
		var human = Kit.WorldHuman();
		// Stops the human, places it at the given height and puts a trigger pad of type T one unit
		// above it, overlapping it for the next step.
		T Pad<T>(float height) where T : Component
		{
			human.rg.velocity = Vector3.zero;
			human.transform.position = new Vector3(0, height, 0);
			var pad = Kit.WorldGo(typeof(T).Name, new Vector3(0, height + 1, 0));
			pad.AddComponent<BoxCollider>().isTrigger = true;
			return pad.AddComponent<T>();
		}
		// Moves a pad 50 units aside so each pad is tested alone.
		void Away(Component pad) { pad.transform.position += Vector3.right * 50; }
		// Jump pad: vertical velocity becomes 15 and sprint is cleared.
		human.isOnSprint = true;
		var jump = Pad<PlatformJump>(2);
		Engine.Step();
		Assert.Equal(15f, human.rg.velocity.y);
		Assert.False(human.isOnSprint);
		Away(jump);

		// A cushion with factor 10, entered falling at -6, gives FallingLoop, tAir 1.5 and a
		// reflect log. One step later vertical speed is between -5.4 and -5.
		var cushion = Pad<PlatformCusion>(2);
		cushion.cusionFactor = 10;
		human.rg.velocity = new Vector3(0, -6, 0);
		Engine.Step();
		Assert.Equal("FallingLoop", human.anim.currentState);
		Assert.Equal(1.5f, human.tAir, 1);
		Assert.Contains("reflect !", Engine.logs);
		Engine.Step();
		Assert.InRange(human.rg.velocity.y, -5.4f, -5f);
		Away(cushion);

		// The force-anim pad puts the human in Crouch, and leaving it sets checkType.
		var pose = Pad<PlatformForceAnim>(0);
		pose.ani = "Crouch";
		Engine.Step();
		Assert.Equal("Crouch", human.anim.currentState);
		Away(pose);
		Engine.Step();
		Assert.True(human.anim.GetBool("checkType"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J46_NpcPostsLinesSpacedByLengthThenWaitsItsInterval()
	{
		Engine.Reset();
		var chat = Build.Chat(null);
		var npcGo = Build.Go("npc", null, false);
		var anim = Build.Go("model", npcGo.transform).AddComponent<Animator>();
		anim.enabled = false;
		// The fullName Bob: is the prefix of every posted line.
		npcGo.AddComponent<Actor>().fullName = Kit.D("Bob: ");
		var npc = npcGo.AddComponent<PawnNpc>();
		Build.Set(npc, "initAniName", "Idle");
		Build.Set(npc, "msgss", new List<List<JLang.Data>> {
			new List<JLang.Data> { Kit.D("Hi"), Kit.D("Nice day") }, new List<JLang.Data> { Kit.D("Buy my wares"), Kit.D("Cheap") } });
		npcGo.SetActive(true);
		// The disabled Animator is still in Idle, at normalized time 1.3 after 1.4 seconds.
		Engine.Run(1.4f);
		Assert.Equal("Idle", anim.currentState);
		Assert.Equal(1.3f, anim.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

		// Records each new last chat line with its time, until 40 seconds.
		var posts = new List<(float at, string line)>();
		while (Time.time < 40)
		{
			Engine.Step();
			var line = Txt(chat).Split('\n').Last();
			if (line != "" && (posts.Count == 0 || posts.Last().line != line)) posts.Add((Time.time, line));
		}
		// Groups post in the order shown, and the first post comes between 5 and 15.1 seconds.
		// Within a group the gap after a line is 0.35 seconds per character of that line without
		// the prefix: Buy my wares has 12 (4.2 s) and Hi has 2 (0.7 s). Between groups the gap is
		// Cheap's 5×0.35 plus an interval of 9 to 11.1 seconds.
		Assert.Equal(new[] { "Bob: Buy my wares", "Bob: Cheap", "Bob: Hi", "Bob: Nice day" }, posts.Select(p => p.line));
		Assert.InRange(posts[0].at, 5f, 15.1f);
		Assert.Equal(12 * 0.35f, posts[1].at - posts[0].at, 1);
		Assert.InRange(posts[2].at - posts[1].at, 5 * 0.35f + 9, 5 * 0.35f + 11.1f);
		Assert.Equal(2 * 0.35f, posts[3].at - posts[2].at, 1);
		Assert.Empty(Engine.exceptions);
	}
}
