/*
 * Exercises vehicles, turrets and AI controllers on the engine host. Rides are built through Kit
 * helpers and activated, then driven through UiControl buttons, direct ApplyInput or
 * ToggleBtnSlotItem calls, or attached AI components. Motion, weapon, state and log results are
 * checked after fixed stretches of simulated time. Many checks sit just before and just after a
 * timer boundary, so the Run durations carry the meaning of each check. Private fields are read
 * and written through Build.Get and Build.Set.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class VehicleTests
{
	/// <summary>
	/// Builds the pawn prefab and a single-player world for Bob, then spawns the local human.
	/// </summary>
	static PawnHuman Human()
	{
		Build.PawnHuman();
		Build.PawnWorld(Stage.Mode.Single, Build.HumanS("Bob"));
		return Build.SpawnHuman();
	}

	[Fact]
	public void J33_HumanBoardsAndLeavesCarAndSitsInChairDrivingItsRide()
	{
		Engine.Reset();
		var pawn = Human();
		var car = Kit.Car(new Vector3(5, 0, 0));
		// The door is a child interactable whose only interaction boards this car.
		var door = Build.Go("door", car.transform).AddComponent<Interactable>();
		var board = new Interaction.Board();
		Build.Set(board, "ride", car);
		door.interactions = new List<Interaction> { board };
		// Both the car's thing list and its save data name a vulcan. The saved entry carries level
		// 2 and a second argument of 3, which UpdateThings later keeps as uiSlotIdx.
		Build.Set(car, "slotItems", new List<SlotItem> { Kit.Gun("vulcan", null, Thing.Type.Vulcan, null) });
		var saved = Build.ItemS("vulcan", 3);
		saved.lv = 2;
		car.s.thingSs.Add(saved);
		car.gameObject.SetActive(true);
		Engine.Step();
		var rg = car.GetComponent<Rigidbody>();
		// The body is made kinematic so the test can see boarding turn physics back on.
		rg.isKinematic = true;

		// Boarding parents the hidden pawn at the car origin, hands control and camera to the car,
		// and plays the start sound. 0.6 s later the looping engine clip is playing.
		door.OnInteract(pawn);
		Engine.Run(0.5f);
		Assert.Same(car.tr, pawn.tr.parent);
		Assert.Equal(Vector3.zero, pawn.tr.localPosition);
		Assert.False(pawn.gameObject.activeSelf);
		Assert.Same(pawn, car.rider);
		Assert.True(car.enabled && car.localInput.enabled && !rg.isKinematic);
		Assert.Same(car, Build.Get(car.localInput, "ctrl"));
		Assert.True(car.localInput.currentCam.camRoot.gameObject.activeSelf);
		Assert.Equal("engineStart", car.aSource.lastOneShot.name);
		Engine.Run(0.6f);
		Assert.Equal("engineOn", car.aSource.clip.name);
		Assert.True(car.aSource.isPlaying);

		// Getting out reactivates the pawn 2 units to the car's left (-2 on x). It disables the
		// car, its input and its sound, makes the body kinematic again and returns control to the
		// pawn.
		UiControl.ins.OnClick_getOut();
		Assert.True(pawn.gameObject.activeSelf);
		Assert.Null(pawn.tr.parent);
		Assert.Equal(car.tr.position + new Vector3(-2, 0, 0), pawn.tr.position);
		Assert.True(!car.enabled && !car.localInput.enabled && rg.isKinematic && !car.aSource.enabled);
		Assert.Same(pawn, Build.Get(pawn.localInput, "ctrl"));
		Assert.Null(car.rider);

		// UpdateThings replaces the saved entry with a new object but keeps its level and UI slot
		// index.
		Engine.CallMethod(car, "UpdateThings", null, false);
		Assert.NotSame(saved, car.s.thingSs[0]);
		Assert.Equal(2, car.s.thingSs[0].lv);
		Assert.Equal(3, car.s.thingSs[0].uiSlotIdx);

		var rt = Kit.RideTurret(new Vector3(0, 0, -5), Thing.Type.Missile, null);
		rt.gameObject.SetActive(true);
		// The ride turret gets its own active input before the chair is linked to it.
		rt.localInput.Activate(rt, false);
		var chair = Build.Go("chair", null, false).AddComponent<Chair>();
		chair.rootOnSit = Build.Go("seat", chair.transform).transform;
		chair.rootOnSit.position = new Vector3(0, 0.5f, -4);
		chair.ride = rt;
		chair.gameObject.SetActive(true);
		// Sitting parents the pawn at the seat and starts the sit animation. With Horizontal 1 the
		// turret does not turn during the first 0.9 s, but it has turned more than 5 degrees by
		// 1.4 s. The pawn's own component and input stay off.
		chair.OnInteract(pawn);
		Assert.Equal(chair.rootOnSit.position, pawn.tr.position);
		Assert.Same(chair.rootOnSit, pawn.tr.parent);
		Assert.Equal("SitChairStart", pawn.anim.currentState);
		Input.SetAxis("Horizontal", 1);
		Engine.Run(0.9f);
		Assert.Equal(Quaternion.identity, rt.yAxisRoot.localRotation);
		Engine.Run(0.5f);
		Assert.True(rt.yAxisRoot.localEulerAngles.y > 5);
		Assert.False(pawn.enabled || pawn.localInput.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J34_CarBicyclePlaneAndMannedTurretFollowTheirInput()
	{
		Engine.Reset();
		Kit.VehicleWorld();
		var plane = Kit.Plane("plane", new Vector3(0, 0, 0), true);
		// The plane starts with a forward speed of 20 before it is activated.
		plane.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 20);
		plane.gameObject.SetActive(true);
		Engine.Step();
		var ui = (UiControl)Build.Get(plane.localInput, "ctrlUi");
		// Half a second of accelerating gives a thrust of 4 to 5. Boost then adds 14 to 21 within
		// 0.3 s, and the HUD shows thrust and forward speed rounded to whole numbers.
		ui.Toggle_accel(true);
		Engine.Run(0.5f);
		Assert.InRange(plane.accelForce, 4, 5);
		float a = plane.accelForce;
		ui.Toggle_accel(false);
		ui.Toggle_boost(true);
		Engine.Run(0.3f);
		Assert.InRange(plane.accelForce, a + 14, a + 21);
		ui.Toggle_boost(false);
		Engine.Run(0.3f);
		Assert.Equal(plane.accelForce.ToString("0"), plane.hud.txt_accel.text);
		Assert.Equal(plane.relVel.z.ToString("0"), plane.hud.txt_speed.text);
		// Evade ends before 5.1 s and a hit of 40 stuns for under 1.1 s; both return to Fly. The
		// next 60 kills the plane, and its boom log appears between 8.8 and 9.2 s after death.
		ui.Evade();
		Assert.Equal(Controllable.State.Evade, plane.state);
		Engine.Run(5.1f);
		Assert.Equal(Controllable.State.Fly, plane.state);
		plane.OnHit(new DmgInfo { dmg = 40 });
		Assert.Equal(Controllable.State.Hitted, plane.state);
		Engine.Run(1.1f);
		Assert.Equal(Controllable.State.Fly, plane.state);
		plane.OnHit(new DmgInfo { dmg = 60 });
		Assert.Equal(Controllable.State.Dead, plane.state);
		Assert.False(plane.enabled);
		Engine.Run(8.8f);
		Assert.DoesNotContain("boom!", Engine.logs);
		Engine.Run(0.4f);
		Assert.Contains("boom!", Engine.logs);

		var bike = Kit.Bicycle(new Vector3(50, 0, 0));
		var handle = bike.GetComponent<VehiclePartsControl>().parts[0].tr;
		bike.gameObject.SetActive(true);
		// With Vertical 1 and Horizontal 0.5, each settled step turns the bicycle 5 degrees and
		// adds 0.32 forward speed, and the handle is held at 30 degrees about x.
		Input.SetAxis("Vertical", 1);
		Input.SetAxis("Horizontal", 0.5f);
		Engine.Run(0.5f);
		var rg = bike.GetComponent<Rigidbody>();
		var v0 = rg.velocity;
		var yaw = rg.rotation.eulerAngles.y;
		Engine.Step();
		Assert.Equal(yaw + 5, rg.rotation.eulerAngles.y, 1);
		Assert.Equal(0.32f, Vector3.Dot(rg.velocity - v0, bike.tr.forward), 2);
		Assert.True(Quaternion.Angle(Quaternion.AngleAxis(30, Vector3.right), handle.localRotation) < 0.1f);

		var car = Kit.Car(new Vector3(-50, 0, 0));
		car.gameObject.SetActive(true);
		// With Vertical still 1, each car step adds 1 to speed, and the held Horizontal spins it
		// at 1 about y. maxSpeed 20 caps the speed; with the throttle released and drag 1, the car
		// coasts down to 10 to 15 in half a second.
		car.localInput.Activate(car);
		Engine.Run(0.2f);
		var crg = car.GetComponent<Rigidbody>();
		float speed = crg.velocity.magnitude;
		Engine.Step();
		Assert.Equal(speed + 1, crg.velocity.magnitude, 2);
		Assert.Equal(1, crg.angularVelocity.y, 2);
		car.maxSpeed = 20;
		Engine.Run(1f);
		Assert.Equal(20, crg.velocity.magnitude, 2);
		Input.SetAxis("Vertical", 0);
		crg.drag = 1;
		Engine.Run(0.5f);
		Assert.InRange(crg.velocity.magnitude, 10, 15);

		var rt = Kit.RideTurret(Vector3.zero, Thing.Type.Missile, null);
		rt.gameObject.SetActive(true);
		// Input (0.5, 1) over 0.1 s turns the yaw by 5 and the pitch by -10, a rate of 100 degrees
		// per second per unit of input. The y-axis root keeps its fixed -90 about x.
		rt.ApplyInput(new Vector2(0.5f, 1), Vector2.zero, 0.1f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(-90, 5, 0), rt.yAxisRoot.localRotation) < 0.01f);
		Assert.True(Quaternion.Angle(Quaternion.Euler(-10, 0, 0), rt.xAxisRoot.localRotation) < 0.01f);

		// A plane whose saved thing list is null still takes damage, 40 out of 100 leaving 60, and
		// keeps its input enabled.
		var bare = Kit.Plane("bare", new Vector3(0, 50, 0), true);
		bare.s.thingSs = null;
		bare.gameObject.SetActive(true);
		Engine.Step();
		bare.OnHit(new DmgInfo { dmg = 40 });
		Assert.Equal(60, bare.hp.c);
		Assert.True(bare.localInput.enabled);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J34_HovercraftAndSpiderHoverOnAiBaseInputAndHoverMotorLifts()
	{
		Engine.Reset();
		var ground = Build.Go("ground");
		ground.transform.position = new Vector3(0, -0.5f, 0);
		ground.AddComponent<BoxCollider>().size = new Vector3(200, 1, 200);
		// Both hover rides are driven by AiBase with enemy checks on, and the spider hovers from a
		// single child point.
		var hover = Hover<RideHovercraft>(new Vector3(0, 2, 0));
		var spider = Hover<RideHovercraftSpider>(new Vector3(20, 2, 0));
		spider.hoverPoints = new[] { Build.Go("point", spider.transform).transform };
		hover.gameObject.SetActive(true);
		spider.gameObject.SetActive(true);
		var motorGo = Build.Go("motor", null, false);
		motorGo.transform.position = new Vector3(40, 2, 0);
		var motorRg = motorGo.AddComponent<Rigidbody>();
		// HoverMotor is checked on its own, on a plain rigidbody 2 above the ground.
		motorGo.AddComponent<HoverMotor>();
		motorGo.SetActive(true);
		Input.SetAxis("Vertical", 1);
		Engine.Step();
		Assert.Equal(1, hover.rg.drag);
		Assert.True(hover.rg.velocity.y > 0);
		Assert.False(spider.rg.useGravity);
		Assert.True(spider.rg.velocity.y > 0);
		// Each of the two AiBase components starts its own enemy-check routine.
		Assert.Equal(2, Kit.Routines().Count(r => r == "IEnum_checkEnemy"));
		// After one step the motor's upward speed is (1.5 / 3.5 × 65 − 9.81) × 0.02 ≈ 0.361, its
		// upward term minus gravity over the step. The motor also logs the ground it hits, and the
		// next step brings its forward speed to 1.8.
		Assert.Equal((1.5f / 3.5f * 65 - 9.81f) * 0.02f, motorRg.velocity.y, 3);
		Assert.Contains("ground", Engine.logs);
		Engine.Step();
		Assert.Equal(1.8f, motorRg.velocity.z, 3);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Adds controller T to a vehicle body with gravity on, gives T a mesh root, and adds an AiBase
	/// that controls T and checks for enemies. The caller activates the object.
	/// </summary>
	static T Hover<T>(Vector3 pos) where T : Controllable
	{
		var go = Kit.Vehicle(typeof(T).Name, pos, false);
		go.GetComponent<Rigidbody>().useGravity = true;
		var c = go.AddComponent<T>();
		Build.Set(c, "meshRoot", Build.Go("mesh", go.transform).transform);
		var ai = go.AddComponent<AiBase>();
		ai.ctrl = c;
		ai.checkEnemy = true;
		return c;
	}

	/// <summary>
	/// Reads the private damage record a shot carries.
	/// </summary>
	static DmgInfo Dmg(Shot shot) { return (DmgInfo)Build.Get(shot, "d"); }

	[Fact]
	public void J35_PlaneGunFiresPooledShotsReloadsItsMagazineAndSpreads()
	{
		Engine.Reset();
		Kit.VehicleWorld();
		var ammo = Kit.Ammo();
		Kit.Gun("vulcan", null, Thing.Type.Vulcan, ammo);
		Kit.Gun("spread", null, Thing.Type.Spread, ammo);
		// The vulcan has power 7, magazine 4 and reload 1 s, and starts with 4 loaded. The spread
		// gun has zero accuracy factor, and a pooled ammo item holds a reserve of 1000.
		var plane = Kit.Plane("plane", Vector3.zero, true,
			Kit.ItemS("vulcan", 0, 0, 4, (StatType.Power, 7), (StatType.AccuracyFactor, 0), (StatType.MagCapa, 4), (StatType.ReloadTime, 1)),
			Kit.ItemS("spread", 1, 1, 0, (StatType.AccuracyFactor, 0)), Kit.ItemS("ammo", 1000, -1, 0));
		plane.gameObject.SetActive(true);
		Engine.Run(0.1f);
		var ui = UiControl.ins;
		var mag = plane.btnThings[0].s.datas.Get(ActorData.Type.AmmoInMag);
		// Each press fires two shots, taking the magazine from 4 to 2. The second press empties it
		// and starts the reload shown as R, during which a press returns null and adds no bullets.
		// After 1 s the magazine is full again at 4.
		ui.Toggle_btn0_0(true);
		var shots = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(2, shots.Length);
		Assert.Equal(7, Dmg(shots[0]).dmg);
		Assert.Same(plane, Dmg(shots[1]).from);
		Assert.Equal("2", CrossHair.ins.txt_ammo.text);
		Assert.Equal(2, mag.val);
		ui.Toggle_btn0_0(true);
		Engine.Run(0.2f);
		Assert.Equal("R", CrossHair.ins.txt_ammo.text);
		Assert.Null(plane.ToggleBtnSlotItem(0, true));
		Assert.Equal(4, Object.FindObjectsOfType<Bullet>().Length);
		Engine.Run(1f);
		Assert.Equal("4", CrossHair.ins.txt_ammo.text);
		Assert.Equal(4, mag.val);

		// The spread gun fires on release, not on press. Six new shots of 10 damage join the four
		// left from the vulcan.
		ui.Toggle_btn1_0(true);
		Assert.Equal(4, Object.FindObjectsOfType<Bullet>().Length);
		ui.Toggle_btn1_0(false);
		shots = Object.FindObjectsOfType<Bullet>();
		Assert.Equal(10, shots.Length);
		Assert.Equal(6, shots.Count(b => Dmg(b).dmg == 10));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J35_RideTurretMissileLocksOnItsTargetAndOverheats()
	{
		Engine.Reset();
		Kit.VehicleWorld();
		var target = Kit.Plane("target", new Vector3(0, 0, 50), false);
		target.gameObject.SetActive(true);
		var ammo = Kit.Ammo();
		var rt = Kit.RideTurret(Vector3.zero, Thing.Type.Missile, ammo, (StatType.Power, 30), (StatType.AccuracyFactor, 0), (StatType.MagCapa, 8), (StatType.ReloadTime, 1));
		var mag = new ActorData { type = ActorData.Type.AmmoInMag, val = 8 };
		rt.btnThings[0].s.datas.Add(mag);
		rt.gameObject.SetActive(true);
		Engine.Run(0.1f);
		// Each of four locked presses fires two shots and registers one on the target, spending
		// all 8 rounds. During the 1 s reload a press returns null; afterwards it fires again and
		// adds a fifth lock.
		for (int i = 0; i < 4; i++) rt.ToggleBtnSlotItem(0, true, target);
		var locked = (List<Shot>)Build.Get(target, "lockedOnShots");
		Assert.Equal(4, locked.Count);
		Assert.Same(target, Dmg(locked[0]).to);
		Assert.Equal(0, mag.val);
		Assert.Equal(8, Object.FindObjectsOfType<Bullet>().Length);
		Engine.Run(0.25f);
		Assert.Equal("R", CrossHair.ins.txt_ammo.text);
		Assert.Null(rt.ToggleBtnSlotItem(0, true, target));
		Engine.Run(1f);
		Assert.Equal("8", CrossHair.ins.txt_ammo.text);
		Assert.NotNull(rt.ToggleBtnSlotItem(0, true, target));
		Assert.Equal(5, locked.Count);

		// This gun fires every 0.05 s with a heat capacity of 3 and a heat delay of 1. At 0.5 s
		// the ammo text is blank; by 0.8 s it shows H with heat at 4.
		var gun = Kit.RideTurret(new Vector3(5, 0, 0), Thing.Type.AutomaticRifle, ammo, (StatType.Power, 5), (StatType.AtkInterval, 0.05f), (StatType.AccuracyFactor, 0), (StatType.HeatCapa, 3), (StatType.HeatDelay, 1));
		gun.gameObject.SetActive(true);
		gun.localInput.Activate(gun, false);
		Engine.Run(0.1f);
		var heat = gun.btnThings[0].s.stats.Get(StatType.HeatCapa);
		UiControl.ins.Toggle_btn0_0(true);
		Engine.Run(0.5f);
		Assert.Equal("", CrossHair.ins.txt_ammo.text);
		Engine.Run(0.3f);
		Assert.Equal("H", CrossHair.ins.txt_ammo.text);
		Assert.Equal(4, heat.c);

		// A press, release and press with a 0.5 s interval spends 8 of 99 rounds over 1.2 s.
		var auto = Kit.RideTurret(new Vector3(10, 0, 0), Thing.Type.AutomaticRifle, ammo, (StatType.Power, 5), (StatType.AtkInterval, 0.5f), (StatType.AccuracyFactor, 0), (StatType.MagCapa, 99), (StatType.ReloadTime, 1));
		auto.btnThings[0].s.datas.Add(new ActorData { type = ActorData.Type.AmmoInMag, val = 99 });
		auto.gameObject.SetActive(true);
		Engine.Run(0.1f);
		auto.ToggleBtnSlotItem(0, true);
		auto.ToggleBtnSlotItem(0, false);
		auto.ToggleBtnSlotItem(0, true);
		Engine.Run(1.2f);
		Assert.Equal(91, auto.btnThings[0].s.datas.Get(ActorData.Type.AmmoInMag).val);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J36_Turret2AxisTracksFiresInBurstsLosesTargetAndDies()
	{
		Engine.Reset();
		Build.PoolManager();
		var enemy = Kit.Target("enemy", new Vector3(0, 0, 10));
		var det = Kit.Detector<DetectorDistAngRay>(null);
		Actor lost = null;
		det.e_detectionLost.AddListener(a => lost = a);
		var t = Kit.Turret2Axis(Vector3.zero, det, Kit.Ammo());
		var light = t.GetComponent<Light>();
		var audio = t.GetComponent<AudioSource>();
		// Within 1.5 s the turret takes the target, turns its light red, and points the x-axis
		// root's down vector within 5 degrees of one unit above the enemy.
		Engine.Run(1.5f);
		Assert.Same(enemy.tr, t.target);
		Assert.Equal(Color.red, light.color);
		Assert.True(Vector3.Angle(t.xAxisRoot.rotation * Vector3.down, enemy.tr.position + Vector3.up - t.xAxisRoot.position) < 5);
		// Fire comes in bursts: 10 to 14 sounds in 1.6 s, none in the next 2.8 s, then more.
		// Deactivate stops fire for 6 s, and Activate resumes it.
		Engine.Run(1.6f);
		int burst = audio.oneShotCount;
		Assert.InRange(burst, 10, 14);
		Engine.Run(2.8f);
		Assert.Equal(burst, audio.oneShotCount);
		Engine.Run(0.5f);
		Assert.True(audio.oneShotCount > burst);
		t.Deactivate();
		burst = audio.oneShotCount;
		Engine.Run(6f);
		Assert.Equal(burst, audio.oneShotCount);
		t.Activate();
		Engine.Run(0.5f);
		Assert.True(audio.oneShotCount > burst);

		// Moved behind the turret, the enemy stays the target for at least 2.9 s and is dropped
		// within one more second. Dropping it raises the lost event and clears the light.
		enemy.tr.position = new Vector3(0, 0, -10);
		Engine.Run(2.9f);
		Assert.Same(enemy.tr, t.target);
		Engine.Run(1f);
		Assert.Null(t.target);
		Assert.Same(enemy, lost);
		Assert.Equal(Color.clear, light.color);

		// hp starts at 30, so 20 leaves 10. The next 10 destroys the turret after one step and
		// logs boom!.
		t.OnHit(new DmgInfo { dmg = 20 });
		Assert.Equal(10, t.hp.c);
		t.OnHit(new DmgInfo { dmg = 10 });
		Engine.Step();
		Assert.True(t == null);
		Assert.Contains("boom!", Engine.logs);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J36_TurretFiresMissilesAtTheNearestTaggedTargetEverySixSeconds()
	{
		Engine.Reset();
		Build.PoolManager();
		Kit.Gun("missile", null, Thing.Type.Missile, Kit.Ammo());
		var near = Kit.Plane("near", new Vector3(0, 0, 20), false);
		var far = Kit.Plane("far", new Vector3(0, 0, 40), false);
		near.gameObject.SetActive(true);
		far.gameObject.SetActive(true);
		Kit.Target("untagged", new Vector3(0, 0, 5));
		var det = Kit.Detector<DetectorOnlyDistance>(null);
		det.dist = 50;
		// Only near, at 20, is fired on; far, at 40, gets no lock.
		var turret = Kit.Turret(Vector3.zero, det, "missile", (StatType.Power, 30), (StatType.AccuracyFactor, 0));
		Engine.Step();
		var locked = (List<Shot>)Build.Get(near, "lockedOnShots");
		Assert.Single(locked);
		Assert.Equal(30, Dmg(locked[0]).dmg);
		Assert.Empty((List<Shot>)Build.Get(far, "lockedOnShots"));
		// Moved to 100, past the detection range of 50, near still remains the detector's target.
		// The next missile comes between 5.8 and 6.2 s after the first.
		near.tr.position = new Vector3(0, 0, 100);
		Engine.Run(5.8f);
		Assert.Single(locked);
		Engine.Run(0.4f);
		Assert.Equal(2, locked.Count);
		Assert.Same(near, det.target);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J37_AiHumanPunchesInTwoSecondCyclesAndSoldierTakesEnemiesAndJumpsDown()
	{
		Engine.Reset();
		var pawn = Human();
		var prefab = Resources.Load<PawnHuman>(Build.PawnPath);
		prefab.s = Build.HumanS("Guard");
		// A mask of 1 limits the detector to layer 0.
		var det = Kit.Detector<DetectorDistAndAngle>(prefab.transform);
		det.lMask = 1;
		prefab.GetComponent<PawnHumanAi>().detector = det;
		// The detector and its persistent listener are set on the prefab, so the scene copy
		// inherits both and its detector follows the copy's own transform.
		det.e_detected.AddPersistentListener(prefab.GetComponent<PawnHumanAi>().OnTargetDetected);
		var ai = PhotonNetwork.InstantiateSceneObject(Build.PawnPath, new Vector3(0, 0, -2), Quaternion.identity, 0, null).GetComponent<PawnHuman>();
		// The punch cycle seen here: ready at 1 s, fire at 3 s and still at 4 s, ready again at
		// 4.5 s. A cleared target is found again within 0.5 s.
		Engine.Run(1f);
		var hai = ai.GetComponent<PawnHumanAi>();
		Assert.Same(pawn, hai.target);
		Assert.Same(pawn, hai.detector.target);
		Assert.Same(ai.tr, hai.detector.tr);
		Assert.Equal("punch001_ready", ai.anim.GetCurrentStateName(1));
		Engine.Run(2f);
		Assert.Equal("punch001_fire", ai.anim.GetCurrentStateName(1));
		Engine.Run(1f);
		Assert.Equal("punch001_fire", ai.anim.GetCurrentStateName(1));
		Engine.Run(0.5f);
		Assert.Equal("punch001_ready", ai.anim.GetCurrentStateName(1));
		hai.target = null;
		Engine.Run(0.5f);
		Assert.Same(pawn, hai.target);
		// In Patrol, the locomotion clip advances 0.04 of normalized time per step.
		hai.state = PawnHumanAi.State.Patrol;
		ai.anim.Play("loco");
		var t0 = ai.anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
		Engine.Step();
		Assert.Equal(t0 + 0.04f, ai.anim.GetCurrentAnimatorStateInfo(0).normalizedTime, 4);

		var soldier = Kit.Vehicle("soldier", new Vector3(100, 0, 0), false).AddComponent<Pawn>();
		var soldierAi = soldier.gameObject.AddComponent<PawnAiSoldier>();
		soldier.s.faction = Faction.Friendly;
		var foe = Kit.Vehicle("foe", new Vector3(110, 0, 0), false).AddComponent<Pawn>();
		foe.s.faction = Faction.Hostile;
		soldier.gameObject.SetActive(true);
		foe.gameObject.SetActive(true);
		// The target is sampled every 0.5 s for 6 s and must take exactly two values: null and the
		// foe.
		var seen = new HashSet<Pawn>();
		for (int i = 0; i < 12; i++)
		{
			Engine.Run(0.5f);
			seen.Add(soldierAi.target);
		}
		Assert.Equal(new HashSet<Pawn> { null, foe }, seen);
		var raider = Kit.Vehicle("raider", new Vector3(115, 0, 0), false).AddComponent<Pawn>();
		var raiderAi = raider.gameObject.AddComponent<PawnAiSoldier>();
		raider.s.faction = Faction.Hostile;
		raider.gameObject.SetActive(true);
		seen.Clear();
		for (int i = 0; i < 12; i++)
		{
			Engine.Run(0.5f);
			seen.Add(raiderAi.target);
		}
		Assert.Equal(new HashSet<Pawn> { null, soldier }, seen);
		// Neither engagement moved the soldier from its start.
		Assert.Equal(new Vector3(100, 0, 0), soldier.tr.position);
		var corners = (List<Vector3>)Build.Get(soldierAi, "corners");
		// A corner 0.3 away is consumed at once. The next one lies 1 lower, which triggers
		// jumpDown with an upward speed of 8.
		corners.Clear();
		corners.Add(new Vector3(100.3f, 0, 0));
		corners.Add(new Vector3(101, -1, 0));
		Engine.Step();
		Assert.Single(corners);
		Assert.Contains("jumpDown", Engine.logs);
		Assert.Equal(8, soldier.rg.velocity.y, 3);
		Object.Destroy(foe.gameObject);
		Object.Destroy(raider.gameObject);
		Engine.Step();
		// With both foes gone, a corner 5 ahead on z sets the stored relative direction to 0.2 on
		// z after one step.
		corners[0] = new Vector3(100, 0, 5);
		Build.Set(soldierAi, "relDir", Vector3.zero);
		Engine.Step();
		Assert.Equal(0.2f, ((Vector3)Build.Get(soldierAi, "relDir")).z, 3);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J38_AiPlanesSteerToWaypointAndWingSlotChaseAndPursueEnemies()
	{
		Engine.Reset();
		var enemy = Kit.Vehicle("enemy", new Vector3(0, 0, 100), false).AddComponent<Pawn>();
		enemy.s.faction = Faction.Hostile;
		var plane = Kit.Plane("ai", Vector3.zero, false);
		// LayerMask 256 limits the radar rays to layer 8, so the AI plane on layer 9 is outside
		// that mask.
		plane.gameObject.layer = 9;
		plane.accelForce = 500;
		plane.maxSpeed = 1000;
		plane.GetComponent<Rigidbody>().velocity = new Vector3(0, 0, 100);
		var tracker = plane.gameObject.AddComponent<UnityStandardAssets.Utility.WaypointProgressTracker>();
		tracker.target = Build.Go("wp").transform;
		// The waypoint lies 100 to the right and 100 ahead, so the steering input goes to positive
		// x.
		tracker.target.position = new Vector3(100, 0, 100);
		var det = Kit.Detector<DetectorDistAngRay>(Build.Go("radar").transform);
		det.dist = 200;
		Build.Set(det, "lMask_ray", (LayerMask)256);
		var ai = plane.gameObject.AddComponent<AiFlight>();
		ai.detector = det;
		det.e_detected.AddPersistentListener(ai.OnTargetDetected);
		det.e_detectionLost.AddPersistentListener(ai.OnTargetDetectionLost);
		var wing = Kit.Plane("pawnAi", new Vector3(-200, 0, 100), false);
		wing.transform.rotation = Quaternion.Euler(0, 90, 0);
		wing.gameObject.AddComponent<Pawn>().s.faction = Faction.Friendly;
		var pai = wing.gameObject.AddComponent<PawnAiFlight>();
		plane.gameObject.SetActive(true);
		wing.gameObject.SetActive(true);
		Engine.Run(0.1f);
		Assert.True(((Vector2)Build.Get(ai, "moveInput")).x > 0.1f);
		Assert.True(plane.tr.forward.x > 0.1f);
		Assert.Equal(AiFlight.State.Idle, ai.state);
		// Assigning a left wingman turns the steering to negative x within 0.4 s.
		ai.wingL = wing;
		Engine.Run(0.4f);
		Assert.True(((Vector2)Build.Get(ai, "moveInput")).x < -0.1f);

		// Once the enemy appears, the AI switches to Chase and logs the detection, and within 2.5
		// s more the wingman is in FreeFight against it, aiming mostly along +x. The AI then moves
		// randomly after 7.5 s and chases again 9 s later. With the enemy moved behind, it goes
		// Idle within 4 s, clears its enemy and stays Idle for 10 s.
		enemy.gameObject.SetActive(true);
		Engine.Run(0.6f);
		Assert.Equal(AiFlight.State.Chase, ai.state);
		Assert.Contains("enemy detected.", Engine.logs);
		Engine.Run(2.5f);
		Assert.Equal(PawnAiFlight.State.FreeFight, pai.state);
		Assert.Same(enemy, pai.target);
		Assert.True(((Vector3)Build.Get(pai, "targetVector")).normalized.x > 0.8f);
		Engine.Run(7.5f);
		Assert.Equal(AiFlight.State.RandomMove, ai.state);
		Engine.Run(9f);
		Assert.Equal(AiFlight.State.Chase, ai.state);
		enemy.tr.position = new Vector3(0, 0, -100);
		Engine.Run(4f);
		Assert.Equal(AiFlight.State.Idle, ai.state);
		Assert.Null(ai.enemy);
		Assert.Contains("enemydetecion lost", Engine.logs);
		Engine.Run(10f);
		Assert.Equal(AiFlight.State.Idle, ai.state);
		Assert.Empty(Engine.exceptions);
	}
}
