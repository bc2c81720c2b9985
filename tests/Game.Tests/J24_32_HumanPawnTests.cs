/*
 * Runs the human pawn on a scripted engine host. Each test resets the engine, builds a world and a
 * local human through the static helpers, then feeds input or calls pawn methods directly. It
 * advances time with Step or Run and checks animator parameters, rigidbody state, UI text and
 * network properties. The helpers edit shared resources before spawning (the pawn prefab, its AI
 * detector, its PhotonView id), so they must run after Engine.Reset and before the frames that
 * spawn. Every test ends by requiring that the engine recorded no exceptions.
 */
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class HumanPawnTests
{
	/// <summary>
	/// Resource path of the rifle; LocalHuman registers a weapon there on first use, and assertions
	/// compare item paths against it.
	/// </summary>
	const string Rifle = "Things/Rifle";

	/// <summary>
	/// Builds the prefabs only when Resources lacks them, so later calls after the same reset reuse
	/// them. With no items passed, Bob gets a single rifle item; otherwise he gets exactly the
	/// given items. Returns the spawned local human of the requested faction.
	/// </summary>
	static PawnHuman LocalHuman(Faction faction = Faction.Alliance, params SlotItemS[] items)
	{
		if (Resources.Load<GameObject>(Build.PawnPath) == null) Build.PawnHuman();
		if (Resources.Load<GameObject>(Rifle) == null) Rifled();
		Build.PawnWorld(Stage.Mode.Single, Build.HumanS("Bob", items.Length > 0 ? items : new[] { Build.ItemS(Rifle, 1, 1) }));
		return Build.SpawnHuman(faction);
	}

	/// <summary>
	/// Base stats shared by every gun here: magazine 30, no critical chance, critical rate 2 and
	/// zero accuracy factor. Each weapon appends its own Power, which J29 reads back as bullet
	/// damage (30 for the rifle).
	/// </summary>
	static readonly (StatType, float)[] Gun = { (StatType.MagCapa, 30), (StatType.CrtChance, 0), (StatType.CrtRate, 2), (StatType.AccuracyFactor, 0) };

	static WeaponHuman Rifled() { return Build.WeaponHuman(Rifle, Thing.Type.ManualRifle, Gun.Append((StatType.Power, 30)).ToArray()); }

	/// <summary>
	/// Edits the loaded prefab before instantiating, so the scene copy starts as Guard with a
	/// distance-only detector that has no target tags.
	/// </summary>
	static PawnHuman SceneHuman()
	{
		var prefab = Resources.Load<PawnHuman>(Build.PawnPath);
		prefab.s = Build.HumanS("Guard");
		prefab.GetComponent<PawnHumanAi>().detector = new DetectorOnlyDistance { tr = prefab.transform, targetTags = new string[0] };
		return PhotonNetwork.InstantiateSceneObject(Build.PawnPath, new Vector3(0, 0, 2), Quaternion.identity, 0, null).GetComponent<PawnHuman>();
	}

	// Another client's human, instantiated here as PUN does for it (its view ids, its factionIdx).
	static PawnHuman RemoteHuman(Faction faction)
	{
		var owner = PhotonNetwork.JoinRemotePlayer("Eve");
		owner.SetCustomProperties(new Hashtable { { "factionIdx", (int)faction } });
		var view = Resources.Load<GameObject>(Build.PawnPath).GetComponent<PhotonView>();
		// PUN gives each player a block of view ids starting at player ID times 1000, so id + 1
		// places this view in Eve's block rather than the local player's.
		view.viewID = owner.ID * 1000 + 1;
		var pawn = Object.Instantiate(view).GetComponent<PawnHuman>();
		// Puts the shared prefab's id back to 0 once the copy exists, so later instantiations of
		// the same prefab are not placed in Eve's block.
		view.viewID = 0;
		return pawn;
	}

	static BoxCollider Box(Vector3 center, Vector3 size)
	{
		var box = Build.Go("box").AddComponent<BoxCollider>();
		box.size = size;
		box.transform.position = center;
		return box;
	}

	/// <summary>
	/// Places a box so that its top face lies at top. With top at the origin and size.y 1, the
	/// center ends up at y -0.5.
	/// </summary>
	static void Ground(Vector3 top, Vector3 size) { Box(top - Vector3.up * size.y * 0.5f, size); }

	[Fact]
	public void J24_LocalInputFeedsKeysMouseAndTouchToThePawn()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		Ground(Vector3.zero, new Vector3(10, 1, 10));
		var input = pawn.localInput.curInput;
		Input.SetAxis("Vertical", 1f);
		Input.SetAxis("Mouse X", 1f);
		Input.mousePosition = new Vector3(100, 300);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Assert.Equal(0.6f, pawn.anim.GetFloat(AnimParam.moveY), 3);
		Assert.Equal(0f, input.look.x);
		Input.SetMouseButton(0, false);
		Engine.Step();
		// The button is released for one step and pressed again at x 1000. Only after that does
		// Mouse X read as 0.4 of look.
		Input.mousePosition = new Vector3(1000, 300);
		Input.SetMouseButton(0, true);
		Input.SetKey(KeyCode.LeftShift, true);
		Engine.Step();
		Assert.Equal(0.4f, input.look.x, 3);
		Assert.True(pawn.isOnSprint);
		Assert.Equal(10, pawn.anim.GetInteger(AnimParam.type));
		Input.SetKey(KeyCode.LeftShift, false);
		// Space, R and E go down in the same step that Shift is released. The sprint ends and the
		// jump state takes the base layer.
		Input.SetKey(KeyCode.Space, true);
		Input.SetKey(KeyCode.R, true);
		Input.SetKey(KeyCode.E, true);
		Engine.Step();
		Assert.False(pawn.isOnSprint);
		Assert.Equal("Jump", pawn.anim.currentState);
		// Turning the control UI off must zero moveY even though Vertical is still held at 1.
		UiControl.ins.isEnable = false;
		Engine.Step();
		Assert.Equal(0f, pawn.anim.GetFloat(AnimParam.moveY));
		Assert.Empty(Engine.exceptions);

		// The dual-touch input is read from a private field and driven by hand, outside the engine
		// step.
		var touch = (JInputDualTouch)Build.Get(pawn.localInput, "touch");
		touch.Init();
		Input.SetTouches(new Touch { position = new Vector2(100, 100), phase = TouchPhase.Began });
		touch.UpdateInput(0.02f);
		// A drag of (3, 4) pixels between the two updates reads as move (0.3, 0.4), which is 0.1
		// per pixel with these settings.
		Input.SetTouches(new Touch { position = new Vector2(103, 104), phase = TouchPhase.Moved });
		touch.UpdateInput(0.02f);
		Assert.Equal(new Vector2(0.3f, 0.4f), touch.move);

		// A vehicle input with its third-person camera cleared and its control UI skipping the
		// interactable check must still run a frame without throwing.
		var camless = Kit.Vehicle("camless", new Vector3(0, 0, 50), true).GetComponent<LocalInput>();
		Build.Set(camless, "tpsCam", null);
		Build.Set(Build.Get(camless, "ctrlUi"), "checkInteractable", false);
		camless.gameObject.SetActive(true);
		camless.Activate(camless.gameObject.AddComponent<Controllable>());
		Engine.Step();
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J26_HumanSpawnsWithInventoryStatsInputAndUi()
	{
		Engine.Reset();
		var pawn = LocalHuman(Faction.Resistance);
		// One second of engine time lets the spawn-time setup finish before any state is
		// inspected.
		Engine.Run(1f);

		Assert.Empty(Engine.exceptions);
		Assert.Equal("human_Resistance_" + Application.platform, pawn.name);
		// The faction tag sits on the body, slot 1 and the shield collider as well as on the pawn
		// itself.
		Assert.True(new Component[] { pawn, pawn.body, pawn.slots[1], pawn.shieldBoxCol }.All(c => c.CompareTag("Resistance")));
		Assert.Same(pawn, User.ins.pawn);
		// The bare hand in slot 0 fills button 0 and is visible at spawn. The rifle from the item
		// list sits on button 1 but stays inactive.
		var hand = pawn.slots[0].slotItem as WeaponHuman;
		Assert.Equal(Thing.Type.Hand, hand.type);
		Assert.Same(hand, pawn.btnThings[0]);
		Assert.True(hand.gameObject.activeSelf);
		Assert.Equal(Rifle, pawn.btnThings[1].s.path);
		Assert.False(pawn.btnThings[1].gameObject.activeSelf);
		Assert.Equal(0, pawn.anim.GetInteger(AnimParam.type));
		Assert.Equal(100, pawn.hp.m);
		Assert.Equal(100, pawn.stamina.c);
		Assert.True(pawn.localInput.enabled);
		Assert.IsType<JInputKeyboardAndMouse>(pawn.localInput.curInput);
		Assert.Same(UiControl.ins.transform.parent, GameObject.Find("Canvas_master").transform);
		Assert.False(pawn.shieldBoxCol.gameObject.activeSelf);
		Assert.True(pawn.fpsCamRoot.gameObject.activeSelf);
		Assert.Equal("0", UiPlayer.ins.r.txt_playerGold.text);
		Assert.Equal(2, UiPlayer.ins.r.root_uiSlotLis.childCount);

		// Nothing on button 0, then no item list at all: the human still spawns with empty hands.
		foreach (var items in new[] { new System.Collections.Generic.List<SlotItemS> { Build.ItemS(Rifle, 1, 1) }, null })
		{
			// A fresh saved pawn on each pass keeps the previous pass's item list from carrying
			// over.
			User.ins.s.pawns[0] = Build.HumanS("Ann");
			User.ins.s.pawns[0].thingSs = items;
			var bare = Build.SpawnHuman();
			Assert.Empty(Engine.exceptions);
			Assert.Null(bare.btnThings[0]);
			Assert.Equal(100, bare.hp.m);
			Assert.True(bare.localInput.enabled);
		}
	}

	[Fact]
	public void J26_SceneAiRemoteCopyExpAndCreatureHit()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		var ai = SceneHuman();
		var remote = RemoteHuman(Faction.Resistance);
		// One step lets the scene AI and the remote copy start up. The scene object becomes
		// Hostile while the local human is Alliance, and the remote takes Resistance from Eve's
		// factionIdx property.
		Engine.Step();
		Assert.Equal(Faction.Hostile, ai.faction);
		Assert.True(ai.CompareTag("Hostile"));
		Assert.True(ai.GetComponent<PawnHumanAi>().enabled);
		Assert.False(ai.localInput.enabled);
		Assert.Equal(Thing.Type.Hand, ai.btnThings[0].type);
		Assert.Equal(Faction.Resistance, remote.faction);
		// The remote copy is kinematic and is moved by PawnHumanNet rather than by physics.
		Assert.True(remote.rg.isKinematic);
		Assert.True(remote.GetComponent<PawnHumanNet>().enabled);
		Assert.Empty(Engine.exceptions);

		// A fresh human given 250 experience reaches level 3 with 2 skill points.
		pawn.AddExp(250);
		Assert.Equal(3, pawn.s.lv);
		Assert.Equal(2, pawn.s.skillPoint);
		// A bare Pawn prefab, spawned over the network after the saved pawn is replaced by a
		// starting pawn, still becomes the user's pawn.
		var plain = Build.Prefab("plain");
		plain.AddComponent<PhotonView>();
		plain.AddComponent<Pawn>();
		Engine.AddResource("plain", plain);
		User.ins.s.pawns[0] = Build.StartingPawn("Ann");
		var annPawn = PhotonNetwork.Instantiate("plain", Vector3.zero, Quaternion.identity, 0).GetComponent<Pawn>();
		Engine.Step();
		Assert.Same(annPawn, User.ins.pawn);

		var creature = Build.Go("creature").AddComponent<PawnCreature>();
		Engine.Step();
		// OnHit arrives as a Unity message. The == null check relies on Unity's overloaded
		// equality, which reports destroyed objects as null.
		creature.SendMessage("OnHit", new DmgInfo { dmg = 50 });
		Engine.Step();
		Assert.True(creature == null);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J25_FreeCameraMovesAndTurnsFromAxesAndMouse()
	{
		Engine.Reset();
		var god = Build.Go("god");
		god.AddComponent<Rigidbody>();
		god.AddComponent<GodMovement>();
		Input.SetAxis("Vertical", 1f);
		Engine.Step();
		// z is sampled after the first step, so the next step's displacement is measured on its
		// own.
		var z = god.transform.position.z;
		Engine.Step();
		// Walk speed 6 and sprint speed 20 are divided by 3.6 and multiplied by the 0.02 s step.
		// That gives about 0.0333 and 0.1111 units per step.
		Assert.Equal(6f / 3.6f * 0.02f, god.transform.position.z - z, 4);
		Input.SetKey(KeyCode.LeftShift, true);
		z = god.transform.position.z;
		Engine.Step();
		Assert.Equal(20f / 3.6f * 0.02f, god.transform.position.z - z, 4);
		Input.SetMouseButton(0, true);
		Input.SetAxis("Mouse X", 1f);
		Input.SetAxis("Mouse Y", 100f);
		Engine.Run(0.5f);
		// Unity reports eulerAngles in the range 0 to 360, so 290 is a pitch of -70. A Mouse Y of
		// 100 over half a second ends there, while Mouse X keeps adding yaw.
		Assert.Equal(290f, god.transform.eulerAngles.x, 2);
		Assert.True(god.transform.eulerAngles.y > 10f);
	}

	[Fact]
	public void J27_HumanTurnsWalksSprintsJumpsClimbsFallsAndSwims()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		Engine.Step();
		Input.SetKey(KeyCode.Space, true);
		Engine.Step();
		Input.SetKey(KeyCode.Space, false);
		Assert.Equal("Jump", pawn.anim.currentState);
		// The jump sets an upward speed of 7. After 0.3 s the body is 1.5 to 1.8 above the ground
		// top.
		Assert.Equal(7f, pawn.rg.velocity.y, 3);
		Engine.Run(0.3f);
		Assert.InRange(pawn.rg.position.y, 1.5f, 1.8f);
		Engine.Run(1.5f);
		// With local input off, the keyboard no longer feeds the pawn, and the direct Jump and
		// ApplyInput calls below decide its motion.
		pawn.localInput.enabled = false;
		Engine.Step();
		// Each obstacle is disabled before the next one is built, so each Jump sees only one. A
		// 3-high wall gives Climb2m, a block 1.1 high and 1.2 deep gives Climb1m, and a slab 1.1
		// high and 0.2 deep gives Vault1m.
		var wall = Box(new Vector3(0, 1.5f, 0.8f), new Vector3(2, 3, 0.2f));
		pawn.Jump();
		Assert.Equal("Climb2m", pawn.anim.currentState);
		wall.enabled = false;
		var block = Box(new Vector3(0, 0.55f, 1.5f), new Vector3(2, 1.1f, 1.2f));
		pawn.Jump();
		Assert.Equal("Climb1m", pawn.anim.currentState);
		block.enabled = false;
		Box(new Vector3(0, 0.55f, 1f), new Vector3(2, 1.1f, 0.2f));
		pawn.Jump();
		Assert.Equal("Vault1m", pawn.anim.currentState);

		// Root motion of 0.03 forward in a 0.02 s step, scaled by 1.45, gives 0.03 × 1.45 / 0.02 =
		// 2.175. Look x of 1 turns the yaw by 3 degrees, and look y of -100 leaves the pitch at
		// 70.
		pawn.anim.deltaPosition = new Vector3(0, 0, 0.03f);
		pawn.ApplyInput(Vector2.up, new Vector2(1, -100), 0.02f);
		Assert.Equal(3f, pawn.transform.eulerAngles.y, 2);
		Assert.Equal(0.03f * 1.45f / 0.02f, pawn.rg.velocity.z, 4);
		Assert.Equal(70f, pawn.lookAngX);

		pawn.ToggleSprint(true);
		Assert.Equal(10, pawn.anim.GetInteger(AnimParam.type));
		// One camera update at full blend shows the sprint field of view of 80.
		pawn.localInput.currentCam.UpdateCam(false, Vector2.zero, Vector2.zero, 1f);
		Assert.Equal(80f, pawn.localInput.currentCam.cam.fieldOfView);
		// Sprint drains 10 stamina per second, so 0.02 s takes 100 down to 99.8. With only 0.1
		// left, the next tick ends the sprint and resets the animator type to 0.
		pawn.ApplyInput(Vector2.zero, Vector2.zero, 0.02f);
		Assert.Equal(99.8f, pawn.stamina.c, 3);
		pawn.stamina.c = 0.1f;
		pawn.ApplyInput(Vector2.zero, Vector2.zero, 0.02f);
		Assert.False(pawn.isOnSprint);
		Assert.Equal(0, pawn.anim.GetInteger(AnimParam.type));
		pawn.ToggleSprint(true);
		// A 4.9 s tick empties stamina to 0 and cancels the sprint. Two 0.1 s ticks then refill it
		// to 1, a recovery of 5 per second, and the sprint can be toggled on again.
		pawn.ApplyInput(Vector2.zero, Vector2.zero, 4.9f);
		Assert.False(pawn.isOnSprint);
		Assert.Equal(0f, pawn.stamina.c);
		pawn.ApplyInput(Vector2.zero, Vector2.zero, 0.1f);
		pawn.ApplyInput(Vector2.zero, Vector2.zero, 0.1f);
		Assert.Equal(1f, pawn.stamina.c, 3);
		pawn.ToggleSprint(true);
		Assert.True(pawn.isOnSprint);
		pawn.ToggleSprint(false);

		// hp carries over between passes, so the harmless -10 landing comes first and leaves 100.
		// The -20 landing then costs 40 and leaves 60. Each pass lifts the pawn to 10 for a step
		// before placing it 0.05 above the ground with the test speed.
		foreach (var vy in new[] { -10f, -20f })
		{
			pawn.rg.position = new Vector3(0, 10, 0);
			Engine.Step();
			pawn.rg.position = new Vector3(0, 0.05f, 0);
			pawn.rg.velocity = new Vector3(0, vy, 0);
			Engine.Step();
			Assert.Equal(vy < -15f ? 60f : 100f, pawn.hp.c, 3);
		}

		// These state-machine behaviours are invoked directly with default state info.
		new SetHeight { height = 1f }.OnStateEnter(pawn.anim, default, 0);
		Assert.Equal(1f, pawn.GetComponent<CapsuleCollider>().height);
		// With tDamp 50, a single update brings layer 1 to its target weight of 0.7.
		var layer1 = new SetLayer1Weight { targetWeight = 0.7f, spineLookFactor = 0.5f, tDamp = 50f };
		pawn.anim.SetInteger(AnimParam.type, 3);
		layer1.OnStateEnter(pawn.anim, default, 1);
		layer1.OnStateUpdate(pawn.anim, default, 1);
		Assert.Equal(0.7f, pawn.anim.GetLayerWeight(1), 3);
		Assert.Equal(0.5f, pawn.anim.GetFloat(AnimParam.spineLookFactor));
		// SetType applies on state exit, and the type is read only after 0.6 s of engine time.
		new SetType { type = 2 }.OnStateExit(pawn.anim, default, 0);
		Engine.Run(0.6f);
		Assert.Equal(2, pawn.anim.GetInteger(AnimParam.type));

		Build.PoolManager();
		// The water trigger spans y -10 to 2 over a floor whose top is at -10, so a pawn placed at
		// y 0 starts inside it. Entering gives type 15 and drag 5.
		Ground(new Vector3(50, -10, 0), new Vector3(20, 1, 20));
		var water = Box(new Vector3(50, -4, 0), new Vector3(20, 12, 20));
		water.isTrigger = true;
		Build.Set(water.gameObject.AddComponent<Water>(), "p_splashes", new[] { Build.Prefab("splash").transform });
		pawn.rg.position = new Vector3(50, 0, 0);
		Engine.Run(0.1f);
		Assert.NotNull(pawn.water);
		Assert.Equal(15, pawn.anim.GetInteger(AnimParam.type));
		Assert.Equal(5f, pawn.rg.drag);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J28_EquipSwitchesItemsAndDispatchesAttacks()
	{
		Engine.Reset();
		// Here the rifle lands in slot 1 without a button, so button 0 holds the hand.
		var pawn = LocalHuman(Faction.Alliance, Build.ItemS(Rifle, 1));
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		Engine.Run(0.5f);
		var hand = pawn.btnThings[0];
		var rifle = (WeaponHuman)pawn.slots[1].slotItem;
		// Pressing and then releasing with the hand moves layer 1 from the ready punch to the fire
		// punch.
		pawn.ToggleBtnSlotItem(1, true);
		Assert.Equal("punch001_ready", pawn.anim.GetCurrentStateName(1));
		Assert.Equal(1, pawn.anim.GetInteger(AnimParam.type));
		pawn.ToggleBtnSlotItem(1, false);
		Assert.Equal("punch001_fire", pawn.anim.GetCurrentStateName(1));

		// The shortcut starts a swap. At 0.2 s the hand has left its button and the first-person
		// mesh is tilted 10 to 80 degrees. After another 0.6 s the rifle holds button 0, the hand
		// is hidden and the tilt is back to 0.
		UiShortCutManager.ins.OnClick_shortCut(1);
		Engine.Run(0.2f);
		Assert.Equal(-1, hand.s.GetBtnIdx());
		Assert.InRange(pawn.fpsMeshRoot.localEulerAngles.x, 10f, 80f);
		Engine.Run(0.6f);
		Assert.Same(rifle, pawn.btnThings[0]);
		Assert.Equal(0, rifle.s.GetBtnIdx());
		Assert.False(hand.gameObject.activeSelf);
		Assert.True(rifle.gameObject.activeSelf);
		Assert.Same(pawn.fpsMeshRoot, rifle.fpsWeapon.parent);
		Assert.Equal(3, pawn.anim.GetInteger(AnimParam.type));
		Assert.Equal(0f, pawn.fpsMeshRoot.localEulerAngles.x, 3);
		var marks = (Image[])Build.Get(pawn.slots[1].shortCutBtn, "img_selectedMarks");
		Assert.True(marks[0].gameObject.activeSelf);
		pawn.ToggleBtnSlotItem(0, true);
		Assert.Equal("탄약이 없습니다.", Jui.ins.ui.cg_toast.GetComponentInChildren<Text>().text);

		// Registers a melee weapon under Things/Sword so that Rpc_syncEquip can resolve that path.
		Build.WeaponHuman("Things/Sword", Thing.Type.Melee);
		var remote = RemoteHuman(Faction.Resistance);
		Engine.Step();
		// The RPC equips by resource path. The rifle gives type 3, the sword gives type 2 with the
		// melee idle on layer 1, and an empty path clears slot 0 and returns to type 0.
		remote.Rpc_syncEquip(Rifle);
		Assert.Equal(Rifle, remote.slots[0].slotItem.s.path);
		Assert.Equal(3, remote.anim.GetInteger(AnimParam.type));
		remote.Rpc_syncEquip("Things/Sword");
		Engine.Step();
		Assert.Equal("Things/Sword", remote.slots[0].slotItem.s.path);
		Assert.Equal(2, remote.anim.GetInteger(AnimParam.type));
		Assert.Equal("melee001_idle", remote.anim.GetCurrentStateName(1));
		remote.Rpc_syncEquip(string.Empty);
		Engine.Step();
		Assert.True(remote.slots[0].slotItem == null);
		Assert.Equal(0, remote.anim.GetInteger(AnimParam.type));
		Assert.Empty(Engine.exceptions);
	}

	static string Toast() { return Jui.ins.ui.cg_toast.GetComponentInChildren<Text>().text; }

	[Fact]
	public void J29_RifleAimsFiresReloadsAutoFiresMeleeAndGrenade()
	{
		Engine.Reset();
		var ammo = Kit.Ammo();
		// Builds the pawn prefab with four slots: right hand, two weapon slots and a consumable
		// slot.
		Build.PawnHuman(Build.PawnPath, Slot.Type.HandR, Slot.Type.WeaponA, Slot.Type.WeaponB, Slot.Type.Consumable);
		Build.PoolManager();
		Rifled().ammo = ammo;
		// The automatic variant fires every 0.1 s at power 20, and the grenade reuses the ammo's
		// shot prefab.
		Build.WeaponHuman("Things/Auto", Thing.Type.AutomaticRifle, Gun.Append((StatType.AtkInterval, 0.1f)).Append((StatType.Power, 20)).ToArray()).ammo = ammo;
		Build.Set(Build.WeaponHuman("Things/Nade", Thing.Type.Grenade), "overridePShot", ammo.p_shot);
		// The ammo item keeps a reserve of 5 in its Quantity data. Reloads draw from this object,
		// which the test later edits directly.
		var quantity = new ActorData { type = ActorData.Type.Quantity, val = 5 };
		var ammoS = Build.ItemS("ammo", 1000);
		ammoS.datas.Add(quantity);
		// Starting loadout: the rifle with 10 in its magazine, the automatic with 5, and two
		// grenades.
		var pawn = LocalHuman(Faction.Alliance, Build.ItemS(Rifle, 1, 0, (ActorData.Type.AmmoInMag, 10)),
			Build.ItemS("Things/Auto", 2, -1, (ActorData.Type.AmmoInMag, 5)), Build.ItemS("Things/Nade", 3, -1, (ActorData.Type.Quantity, 2)), ammoS);
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		var rifle = (WeaponHuman)pawn.btnThings[0];
		var inMag = rifle.s.datas.Get(ActorData.Type.AmmoInMag);
		Engine.Run(0.5f);

		// Holding the button for a second enters aim with a 12 degree field of view. Releasing
		// fires once, taking the magazine from 10 to 9, and the crosshair gap factor reads 100.
		pawn.ToggleBtnSlotItem(0, true);
		Engine.Run(1f);
		Assert.True(pawn.isOnAim);
		Assert.Equal(12f, pawn.localInput.currentCam.cam.fieldOfView, 1);
		pawn.ToggleBtnSlotItem(0, false);
		Assert.Equal(9, inMag.val);
		Assert.Equal("9", CrossHair.ins.txt_ammo.text);
		Assert.Equal(100f, (float)Build.Get(CrossHair.ins, "gapFactor0"));
		var bullet = PoolManager.ins.GetComponentInChildren<Bullet>();
		Assert.Equal(30f, ((DmgInfo)Build.Get(bullet, "d")).dmg);

		// The extra argument 1 requests a reload. After 2.7 s the magazine holds 9 + 5 = 14 and
		// the reserve is 0, so a second request reports No Ammo. With a reserve of 3 and a full
		// magazine of 30, the request reports Mag is full.
		pawn.ToggleBtnSlotItem(0, true, null, 1);
		Engine.Run(2.7f);
		Assert.Equal(14, inMag.val);
		Assert.Equal(0, quantity.val);
		pawn.ToggleBtnSlotItem(0, true, null, 1);
		Assert.Equal("No Ammo", Toast());
		quantity.val = 3;
		inMag.val = 30;
		pawn.ToggleBtnSlotItem(0, true, null, 1);
		Assert.Equal("Mag is full", Toast());
		// Pressing fire with an empty magazine starts a reload, which moves all 3 reserve rounds
		// in.
		inMag.val = 0;
		pawn.ToggleBtnSlotItem(0, true);
		Engine.Run(2.7f);
		Assert.Equal(3, inMag.val);

		UiShortCutManager.ins.OnClick_shortCut(2);
		Engine.Run(0.8f);
		var autoInMag = pawn.btnThings[0].s.datas.Get(ActorData.Type.AmmoInMag);
		// Holding the automatic for 0.25 s at a 0.1 s interval fires 3 of its 5 rounds.
		pawn.ToggleBtnSlotItem(0, true);
		Engine.Run(0.25f);
		pawn.ToggleBtnSlotItem(0, false);
		Engine.Run(0.3f);
		Assert.Equal(2, autoInMag.val);

		UiShortCutManager.ins.OnClick_shortCut(0);
		Engine.Run(0.8f);
		// After switching with shortcut 0, one tap at a target 1 ahead lands exactly one hit of
		// 15.
		var target = Kit.WorldTarget("target", new Vector3(0, 1.5f, 1f));
		pawn.ToggleBtnSlotItem(0, true);
		pawn.ToggleBtnSlotItem(0, false);
		Engine.Run(0.5f);
		Assert.Equal(15f, target.hits.Single().dmg);

		// The throw spends one of the two grenades. Its bullet is picked out by its 100 damage and
		// leaves pitched at 325, which is 35 degrees upward.
		UiShortCutManager.ins.OnClick_shortCut(3);
		Engine.Run(0.8f);
		pawn.ToggleBtnSlotItem(0, true);
		pawn.ToggleBtnSlotItem(0, false);
		Engine.Run(0.3f);
		Assert.Equal(1, pawn.btnThings[0].s.datas.Get(ActorData.Type.Quantity).val);
		var nade = PoolManager.ins.GetComponentsInChildren<Bullet>().Single(b => ((DmgInfo)Build.Get(b, "d")).dmg == 100);
		Assert.Equal(325f, nade.transform.eulerAngles.x, 2);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J30_HumanTakesHitsBlocksDiesAndRewardsTheKiller()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		var victim = SceneHuman();
		Engine.Run(0.5f);
		// Damage 20 with critical rate 2 removes 40, leaving 60, and posts Critical!. A force of
		// 100 forward shows on the victim as a speed of 3.
		victim.OnHit(new DmgInfo { dmg = 20, crtRate = 2, from = pawn, force = Vector3.forward * 100 });
		Assert.Equal(60f, victim.hp.c);
		Assert.Equal("bumpFront", victim.anim.currentState);
		Assert.Equal(3f, victim.rg.velocity.z, 3);
		Assert.Equal("Critical!", Jui.ins.ui.txt_gameMsg.text);
		Assert.Equal(1f, (float)Build.Get(CrossHair.ins, "hitFactor"));

		var hand = (WeaponHuman)victim.btnThings[0];
		// With defense 100, the raised guard absorbs a hit that carries no offense, while offense
		// 100 breaks through for the full 20. A hit on the shield collider itself leaves hp alone
		// and puts the attacker in the blocked state.
		hand.defensePoint = 100;
		hand.Use(victim, true, null, 1);
		Assert.True(victim.shieldBoxCol.gameObject.activeSelf);
		victim.OnHit(new DmgInfo { dmg = 20, from = pawn });
		Assert.Equal(60f, victim.hp.c);
		victim.OnHit(new DmgInfo { dmg = 20, from = pawn, offensePoint = 100 });
		Assert.Equal(40f, victim.hp.c);
		victim.shieldBoxCol.SendMessage("OnHit", new DmgInfo { dmg = 20, from = pawn });
		Assert.Equal("melee001_blocked", pawn.anim.GetCurrentStateName(1));
		Assert.Equal(40f, victim.hp.c);
		hand.Use(victim, false, null, 1);
		Assert.False(victim.shieldBoxCol.gameObject.activeSelf);

		// Two hits of 50 take the victim from 40 to dead. The killer gets 100 gold and 1 kill, and
		// kills and deaths are mirrored into the local player's custom properties.
		var props = PhotonNetwork.player.CustomProperties;
		var gold = pawn.s.gold;
		for (int i = 0; i < 2; i++)
			victim.OnHit(new DmgInfo { dmg = 50, from = pawn, offensePoint = 100 });
		Assert.Equal(Controllable.State.Dead, victim.state);
		Assert.Equal("You killed Guard\n Gold +100\n Exp +100", Jui.ins.ui.txt_gameMsg.text);
		Assert.Equal(1, props["kills"]);
		Assert.Equal((gold + 100, 1, 0), (pawn.s.gold, pawn.s.kills, victim.s.kills));
		Assert.Equal(1, victim.s.deaths);
		pawn.OnHit(new DmgInfo { dmg = 500 });
		Assert.Equal(1, props["deaths"]);
		Assert.EndsWith("! >  You died.", ChatManager.ins.GetComponentInChildren<Text>().text);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J31_HumanHoldsRotatesAndThrowsAnObject()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		Engine.Run(0.5f);
		// Layer 20 is the crate's own layer. While the crate is held it moves to layer 10 with
		// drag 5 and no gravity, and the hand is hidden.
		var crate = Box(new Vector3(0, 1, 2), Vector3.one).gameObject;
		crate.layer = 20;
		var rg = crate.AddComponent<Rigidbody>();
		crate.AddComponent<Interactable>().interactions.Add(new Interaction.Hold { requiredTime = 0.2f, interctionT = 0.5f });
		crate.GetComponent<Interactable>().OnInteract(pawn);
		Engine.Run(0.3f);
		Assert.Equal(10, crate.layer);
		Assert.Equal(5f, rg.drag);
		Assert.False(rg.useGravity);
		Assert.False(pawn.btnThings[0].gameObject.activeSelf);
		Engine.Run(1.5f);
		var camTr = pawn.localInput.currentCam.camTr;
		// Once settled, the crate sits within 0.2 of a point 3 in front of the camera and is back
		// on layer 20.
		Assert.True(Vector3.Distance(camTr.position + camTr.forward * 3f, rg.position) < 0.2f);

		Assert.Equal(20, crate.layer);
		var rot = crate.transform.rotation;
		// Dragging with the left button rotates the held crate and suspends camera look. Look
		// returns when the button is released.
		Input.mousePosition = new Vector3(640, 360);
		Input.SetMouseButton(0, true);
		Input.SetAxis("Mouse X", 1f);
		Engine.Run(0.2f);
		Assert.False(pawn.localInput.curInput.isLookEnable);
		Assert.True(Quaternion.Angle(rot, crate.transform.rotation) > 30f);
		Input.SetMouseButton(0, false);
		Engine.Step();
		Assert.True(pawn.localInput.curInput.isLookEnable);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Assert.False(pawn.localInput.curInput.isLookEnable);

		// Releasing button 0 throws the crate. Gravity returns, drag drops to 0.2, and the crate
		// leaves faster than 15 along the camera's forward.
		pawn.ToggleBtnSlotItem(0, false);
		Engine.Step();
		Assert.True(pawn.localInput.curInput.isLookEnable);
		Assert.True(rg.useGravity);
		Assert.Equal(0.2f, rg.drag);
		Assert.True(Vector3.Dot(rg.velocity, camTr.forward) > 15f);
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// Builds the object inactive, so the PhotonView id and the kinematic body are in place before
	/// T's start-up runs on activation.
	/// </summary>
	static T Net<T>(int viewID, Vector3 pos) where T : Component
	{
		var go = Build.Go("net" + viewID, null, false);
		go.transform.position = pos;
		go.AddComponent<PhotonView>().viewID = viewID;
		go.AddComponent<Rigidbody>().isKinematic = true;
		var c = go.AddComponent<T>();
		go.SetActive(true);
		return c;
	}

	/// <summary>
	/// Runs a component's writer into a writing stream, then wraps the written values in a reading
	/// stream, as one network send would deliver them.
	/// </summary>
	static PhotonStream Sent(System.Action<PhotonStream, PhotonMessageInfo> write)
	{
		var w = new PhotonStream(true, null);
		write(w, default);
		return new PhotonStream(false, w.ToArray());
	}

	[Fact]
	public void J32_StreamsCopyStateAndRemoteCopiesLerp()
	{
		Engine.Reset();
		var pawn = LocalHuman();
		Ground(Vector3.zero, new Vector3(20, 1, 20));
		var remote = RemoteHuman(Faction.Resistance);
		Engine.Run(0.5f);
		remote.anim.Play("loco");
		pawn.anim.SetInteger(AnimParam.type, 3);
		pawn.anim.SetFloat(AnimParam.moveY, 0.5f);
		pawn.lookAngX = 20f;
		pawn.body.tr.position = new Vector3(0, 0, 4);
		var from = remote.rg.position;
		// One serialization copies animator type, moveY and pitch exactly. Position and animation
		// time are then smoothed over the following steps.
		remote.GetComponent<PawnHumanNet>().OnPhotonSerializeView(Sent(pawn.GetComponent<PawnHumanNet>().OnPhotonSerializeView), default);
		Assert.Equal(3, remote.anim.GetInteger(AnimParam.type));
		Assert.Equal(0.5f, remote.anim.GetFloat(AnimParam.moveY));
		Assert.Equal(20f, remote.lookAngX);
		var t = remote.anim.GetCurrentAnimatorStateInfo(0).normalizedTime;
		Engine.Step();
		Engine.Step();
		// The remote's own PawnHuman and AI components end up disabled. After two steps its z
		// matches one 0.15 lerp toward the sent position, and its animation has advanced 0.08 of
		// normalized time.
		Assert.False(remote.enabled);
		Assert.False(remote.GetComponent<PawnHumanAi>().enabled);
		Assert.Equal(Vector3.Lerp(from, new Vector3(0, 0, 4), 0.15f).z, remote.rg.position.z, 3);
		Assert.Equal(t + 0.08f, remote.anim.GetCurrentAnimatorStateInfo(0).normalizedTime, 3);

		remote.Rpc_syncEquip(Rifle);
		Engine.Step();
		// Once the rifle is synced, the remote's hand IK targets the right-hand root and has been
		// solved at least once.
		var ik = remote.body.ccdIk.solver;
		Assert.Equal(remote.body.handRikRoot.position, ik.IKPosition);
		Assert.True(ik.updateCount > 0);

		// The local car uses id 1002 and the copy uses Eve's block plus 2. After one step the copy
		// has covered 10 percent of the gap, moving from z 0 to 1 toward 10.
		var car = Net<RideCarNet>(1002, new Vector3(0, 0, 10));
		var remoteCar = Net<RideCarNet>(remote.pView.owner.ID * 1000 + 2, Vector3.zero);
		remoteCar.OnPhotonSerializeView(Sent(car.OnPhotonSerializeView), default);
		Engine.Step();
		Assert.Equal(1f, remoteCar.transform.position.z, 3);
		Assert.Empty(Engine.exceptions);

		// A second, offline room tests the 2D pawn. It gets Eve's view id and a Resistance
		// instantiation payload, and the game manager is disabled.
		Engine.Reset();
		PhotonNetwork.offlineMode = true;
		PhotonNetwork.CreateRoom("room", new RoomOptions(), TypedLobby.Default);
		Engine.Step();
		var eve = PhotonNetwork.JoinRemotePlayer("Eve");
		var prefab = Build.Pawn2d("p2d", 0, 0);
		prefab.gameObject.AddComponent<UiMarkController>();
		var view = prefab.GetComponent<PhotonView>();
		view.viewID = eve.ID * 1000 + 1;
		view.instantiationData = new object[] { Faction.Resistance };
		Build.Go("GameManager").AddComponent<GameManager_2dPlatformer>().enabled = false;
		var p2d = Object.Instantiate(prefab);
		Engine.Step();
		// The raw values are read in the order the 2D pawn's serializer expects. One step moves x
		// 15 percent of the way toward 10, giving 1.5, and the type 2 reaches the animator.
		p2d.OnPhotonSerializeView(new PhotonStream(false, new object[] { 100f, new Vector3(10, 0, 0), Quaternion.identity, 2, 0f, 0f }), default);
		Engine.Step();
		Assert.Equal(1.5f, p2d.transform.position.x, 3);
		Assert.Equal(2, p2d.anim.GetInteger(AnimParam.type));
		Assert.Empty(Engine.exceptions);
	}
}
