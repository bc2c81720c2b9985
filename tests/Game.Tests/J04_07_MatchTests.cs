/*
 * End-to-end tests that drive the game through the Host test engine. Engine.Reset clears the
 * world, and Build and Engine.Add* create objects, scenes and resources. Time moves only through
 * Engine.Step, which runs one frame, or Engine.Run, which runs a number of seconds. The tests
 * cover profile prefs, joining a Photon room, spawn faction per stage mode, buying a pawn in the
 * 2D arena, returning to title on disconnect, and the lobby rides, camera and portals.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Host;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class MatchTests
{
	/// <summary>
	/// Invokes GameManager's non-public OnPhotonSerializeView by reflection. A stream built with
	/// false and values is read by the manager. One built with true and null collects what it
	/// writes, which ToArray returns.
	/// </summary>
	static void Serialize(GameManager gm, PhotonStream stream)
	{
		typeof(GameManager).GetMethod("OnPhotonSerializeView", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(gm, new object[] { stream, new PhotonMessageInfo() });
	}

	// The 3D match: User with pawns[0] at PawnPath, SceneControl.stage; PawnPath and "flight" hold Controllable + PhotonView.
	static GameManager Match3d(Stage.Mode mode)
	{
		Build.Persistent(Build.StartingPawn());
		// Each prefab gets a PhotonView and a Controllable and is registered under its path, so
		// the mode can pick either one; FlightTest spawns "flight(Clone)".
		foreach (var path in new[] { Build.PawnPath, "flight" })
		{
			var go = Build.Prefab(path);
			go.AddComponent<PhotonView>();
			go.AddComponent<Controllable>();
			Engine.AddResource(path, go);
		}
		// The stage asset goes into SceneControl.ins.stage before the stage object and scene are
		// built for the same path and mode.
		SceneControl.ins.stage = Build.StageAsset(Build.StagePath, Build.StageSceneName, mode);
		Build.StageGo(Build.StagePath, mode);
		Build.StageScene(Build.StagePath, mode);
		return GameManager.ins;
	}

	[Fact]
	public void J4_ProfileLoadsSavesAndShowsGold()
	{
		Engine.Reset();
		// Prefs are seeded before any User exists, so the first frame loads nick Bob, level 3 and
		// 250 gold.
		PlayerPrefs.SetString("csd", "{\"lv\":3,\"nick\":\"Bob\",\"gold\":250}");
		PlayerPrefs.SetString("userS", "{\"pawns\":[]}");
		var user = Build.Go("User").AddComponent<User>();
		// Only one User survives: after the frame User.ins is the first and the second compares
		// equal to null.
		var second = Build.Go("User2").AddComponent<User>();
		var gold = Build.Go("UiGold");
		var txtGold = Build.Text("Text", gold.transform);
		gold.AddComponent<UiGold>();
		var root = Build.Go("profile", null, false);
		var popup = Build.Ui("popup", root.transform);
		var txt = Build.Text("txt", popup.transform);
		var profile = Build.Set(Build.Set(root.AddComponent<UiUserProfile>(), "popupGo", popup), "txt_profile", txt);
		root.SetActive(true);
		Engine.Step();

		Assert.Same(user, User.ins);
		Assert.True(second == null);
		Assert.Equal("Bob", user.csd.nick);
		// Gold goes from 250 to 300 (250 + 50), and the label shows it without decimals.
		user.AddGold(50);
		Assert.Equal("300", txtGold.text);
		// SaveCsd writes csd only, with gold as the float 300.0. userS keeps the seeded text until
		// SaveAllAndSync rewrites it with a preferences field.
		user.SaveCsd();
		Assert.Contains("\"gold\":300.0", PlayerPrefs.GetString("csd"));
		Assert.Equal("{\"pawns\":[]}", PlayerPrefs.GetString("userS"));
		user.SaveAllAndSync();
		Assert.Equal("{\"preferences\":null,\"pawns\":[]}", PlayerPrefs.GetString("userS"));
		profile.Toggle(true);
		Assert.Equal("Nick : Bob\nLv : 3\nGold : 300\nKills : 0\nDeaths : 0", txt.text);
	}

	[Fact]
	public void J5_MatchConnectsCreatesRoomSpawnsAndSyncs()
	{
		Engine.Reset();
		var gm = Match3d(Stage.Mode.Single);
		var chat = ChatManager.ins.GetComponentInChildren<Text>();
		// The first frame instantiates the Village stage object and posts the connecting notice.
		// The next frame reaches the lobby.
		Engine.Step();
		Assert.Equal("Village_stageGo(Clone)", Stage.ins.name);
		Assert.Contains("System : Connecting...", chat.text);
		Engine.Step();
		Assert.True(PhotonNetwork.insideLobby);
		Serialize(gm, new PhotonStream(false, new object[] { 5f }));
		Engine.Run(0.2f);
		Assert.Equal(5f, gm.photonT, 3);
		Engine.Run(2.2f);
		// Counts one exact log line. It appears 7 times by the time the room is joined and once
		// more after the room is left and rejoined.
		Assert.Equal(7, Engine.logs.Count(l => l == "??????????aaaaa"));
		Assert.True(PhotonNetwork.inRoom);
		var props = PhotonNetwork.room.CustomProperties;
		// Room properties hold the stage name, the mode as an int (Single is 0) and the version
		// 0.9f.
		Assert.Equal(new object[] { "Village", 0, 0.9f }, new[] { props["stage"], props["mode"], props["version"] });
		Assert.Equal(10, PhotonNetwork.room.MaxPlayers);

		var ctrl = gm.localCtrl;
		Assert.Equal(Faction.Alliance, ctrl.faction);
		Assert.Equal(Controllable.NetState.Playing, ctrl.netState);
		var pp = PhotonNetwork.player.CustomProperties;
		Assert.Equal(new object[] { 0, 0, 0 }, new[] { pp["factionIdx"], pp["kills"], pp["deaths"] });
		// The local pawn stands on the first Alliance spawn root, and the background camera is
		// off.
		Assert.Equal(Stage.ins.spawnRoots[Faction.Alliance][0].position, ctrl.transform.position);
		Assert.False(Stage.ins.bgCam.gameObject.activeSelf);
		var t = gm.photonT;
		Engine.Step();
		// Inside a room, one frame adds 0.02 to photonT, and a writing stream emits that value
		// first.
		Assert.Equal(t + 0.02f, gm.photonT, 4);
		var w = new PhotonStream(true, null);
		Serialize(gm, w);
		Assert.Equal(gm.photonT, w.ToArray()[0]);

		var list = (GameObject)Build.Get(UiPlayerList.ins, "root");
		Input.SetKey(KeyCode.Escape, true);
		Engine.Step();
		Assert.True(list.activeSelf);
		// The RPC is applied at once and appends "Ann : hi" on a new chat line.
		gm.pView.RPC("Rpc_addNetMsg", PhotonTargets.All, "Ann : ", "hi", (int)ChatType.Notice);
		Assert.EndsWith("\nAnn : hi", chat.text);

		var room = PhotonNetwork.room.Name;
		// 0.1 s after LeaveRoom the client is in a room with the same name again.
		PhotonNetwork.LeaveRoom();
		Engine.Run(0.1f);
		Assert.Equal(room, PhotonNetwork.room.Name);
		Assert.Equal(8, Engine.logs.Count(l => l == "??????????aaaaa"));
		Assert.Empty(Engine.exceptions);
	}

	/// <summary>
	/// DeathMatch gives Hostile. TeamDeathMatch gives Resistance, because the only other member is
	/// the Alliance ally below. FlightTest spawns the flight prefab as Alliance.
	/// </summary>
	[Theory]
	[InlineData(Stage.Mode.DeathMatch, Faction.Hostile, "Pawns/Human(Clone)")]
	[InlineData(Stage.Mode.TeamDeathMatch, Faction.Resistance, "Pawns/Human(Clone)")]
	[InlineData(Stage.Mode.FlightTest, Faction.Alliance, "flight(Clone)")]
	public void SpawnFollowsStageMode(Stage.Mode mode, Faction faction, string spawned)
	{
		Engine.Reset();
		var gm = Match3d(mode);
		// The ally is disabled, so it runs no Update, but it is still there when the team is
		// chosen.
		var ally = Build.Go("ally").AddComponent<PawnHuman>();
		ally.faction = Faction.Alliance;
		ally.enabled = false;
		Engine.Run(2.5f);
		Assert.Equal(spawned, gm.localCtrl.name);
		Assert.Equal(faction, gm.localCtrl.faction);
		Assert.False(Stage.ins.bgCam.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void TeamToSpawnIsTheSmallerExposedTeam()
	{
		Engine.Reset();
		var gm = Build.MatchManager<GameManager>();
		// Only controllables with isExposeInPlayerList set count as team members.
		void Ctrl(Faction f, bool exposed)
		{
			var c = Build.Go(f.ToString()).AddComponent<Controllable>();
			c.faction = f;
			c.isExposeInPlayerList = exposed;
		}
		// Exposed members are 1 Alliance to 0 Resistance, so Resistance is chosen. After two
		// exposed Resistance members it is 1 to 2, so Alliance is chosen.
		Ctrl(Faction.Alliance, true);
		Ctrl(Faction.Resistance, false);
		Ctrl(Faction.Resistance, false);
		Assert.Equal(Faction.Resistance, gm.GetTeamFactionToSpawn());
		Ctrl(Faction.Resistance, true);
		Ctrl(Faction.Resistance, true);
		Assert.Equal(Faction.Alliance, gm.GetTeamFactionToSpawn());
	}

	/// <summary>
	/// Points the mouse at the preview and gives the press and the release separate frames.
	/// </summary>
	static void Click(PawnSimple2D preview)
	{
		Input.mousePosition = Camera.main.WorldToScreenPoint(preview.transform.position);
		Input.SetMouseButton(0, true);
		Engine.Step();
		Input.SetMouseButton(0, false);
		Engine.Step();
	}

	[Fact]
	public void J6_RosterBuysSelectsAndSpawnsIn2dMatch()
	{
		Engine.Reset();
		// Pawn i costs 300*i. They are built in reverse, yet the previews come back sorted by idx
		// 0..5.
		for (int i = 5; i >= 0; i--) Build.Pawn2d("P2d_" + i, i, 300 * i);
		var hero = Build.StartingPawn();
		hero.path = "P2d_0";
		var user = Build.Persistent(hero).GetComponent<User>();
		SceneControl.ins.stage = Build.StageAsset("Stages/Arena", "3_arena", Stage.Mode.DeathMatch);
		var gm = Build.MatchScene2d("Stages/Arena", Stage.Mode.DeathMatch);
		var sel = (PawnSelector_2d)Build.Get(gm, "pawnSelector");
		var r = (PawnSelector_2d.R)Build.Get(sel, "r");
		var sr = SceneControl.ins.r;
		Engine.Step();
		Assert.Equal("Connecting...", sr.txt_loadingMiniMsg.text);
		Assert.True(sr.go_loadingMini.activeSelf);
		Engine.Run(2.5f);
		Assert.False(sr.go_loadingMini.activeSelf);
		Assert.True(sr.aSources_bgm[0].isPlaying);
		Assert.Equal("bgm_DeathMatch", sr.aSources_bgm[0].clip.name);
		Assert.Equal(0.2f, sr.aSources_bgm[0].volume);
		Assert.Equal("Player", PhotonNetwork.player.NickName);
		var props = PhotonNetwork.player.CustomProperties;
		Assert.Equal(new object[] { 1, 0, 0 }, new[] { props["lv"], props["kills"], props["deaths"] });
		Assert.True(sel.gameObject.activeSelf);
		Assert.False(ChatManager.ins.gameObject.activeSelf);
		var previews = r.pawnsRoot.GetComponentsInChildren<PawnSimple2D>();
		Assert.Equal(new[] { 0, 1, 2, 3, 4, 5 }, previews.Select(p => p.idx));
		Assert.Equal(new Vector3(-6.5f, 2f, 0f), previews[1].transform.localPosition);
		Assert.Equal(new Vector3(-8.5f, 0f, 0f), previews[5].transform.localPosition);
		Assert.Equal("P2d_0", r.txt_name.text);
		Assert.True(r.btn_select.gameObject.activeSelf);

		Click(previews[1]);
		Assert.Equal("P2d_1", r.txt_name.text);
		// P2d_1 costs 300. Buying first fails, and after adding 250 it leaves 50, so the user
		// started with 100 (100 + 250 - 300 = 50).
		Assert.Equal("Buy (300G)", r.txt_price.text);
		Build.Click(r.btn_buy.gameObject);
		Assert.Equal("Not enough gold.", Jui.ins.ui.cg_toast.GetComponentInChildren<Text>().text);
		user.AddGold(250);
		Build.Click(r.btn_buy.gameObject);
		var popup = Jui.ins.ui.cg_yesNoPopup.transform;
		Assert.Equal("It will cost 300G. Do you want to buy?", popup.Find("txt_msg").GetComponent<Text>().text);
		// Confirming spends the gold, adds the pawn as pawns[1] and saves it into userS.
		Build.Click(popup.Find("btn_yes").gameObject);
		Assert.Equal(50f, user.csd.gold);
		Assert.Equal("50", UiGold.ins.GetComponentInChildren<Text>().text);
		Assert.Equal("P2d_1", user.s.pawns[1].path);
		Assert.Contains("P2d_1", PlayerPrefs.GetString("userS"));
		Assert.True(r.btn_select.gameObject.activeSelf);

		// Select moves the pawn into pawns[0] and spawns it as Hostile. The selector then closes
		// and chat opens.
		Build.Click(r.btn_select.gameObject);
		Assert.Equal("P2d_1", user.s.pawns[0].path);
		Assert.Equal("P2d_1(Clone)", gm.localCtrl.name);
		Assert.Equal(Faction.Hostile, gm.localCtrl.faction);
		Assert.False(sel.gameObject.activeSelf);
		Assert.True(ChatManager.ins.gameObject.activeSelf);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J6_DisconnectGoesBackToTitle()
	{
		Engine.Reset();
		Build.Persistent(Build.StartingPawn());
		Build.MatchScene2d("Stages/Arena", Stage.Mode.DeathMatch);
		// Registers the scene that Disconnect returns to.
		Engine.AddScene("0_title", () => Build.Go("title"));
		Engine.Run(0.1f);
		PhotonNetwork.Disconnect();
		Engine.Run(0.2f);
		Assert.Equal("0_title", SceneManager.GetActiveScene().name);
	}

	[Fact]
	public void J7_LobbyShowsRidesOrbitsAndOpensShops()
	{
		Engine.Reset();
		Build.PawnWorld(Stage.Mode.Lobby, Build.HumanS());
		Build.PawnHuman();
		var pawn = Build.SpawnHuman();
		foreach (var n in new[] { "Tank", "Jet" })
		{
			// The rides are registered under "Rides/", and the shop lists Tank, then Jet.
			var ride = Build.Prefab(n).AddComponent<Ride>();
			ride.fullName = new JLang.Data(n, n);
			Engine.AddResource("Rides/" + n, ride.gameObject);
		}
		var lm = Build.Go("LobbyManager").AddComponent<LobbyManager>();
		lm.pawn_ridesShop = Build.Go("ridesShop").AddComponent<Pawn>();
		lm.pawn_ridesShop.s.rideSs = new List<RideS> { new RideS { pName = "Rides/Tank" }, new RideS { pName = "Rides/Jet" } };
		lm.pawn_thingsShop = Build.Go("thingsShop").AddComponent<Pawn>();
		lm.uiPlayer = UiPlayer.ins;
		var cam = Build.Go("cam").transform;
		Build.Set(Build.Set(lm, "camTr", cam), "angX", 20f);
		Portal NewPortal(string stage)
		{
			Engine.AddScene(stage, () => { });
			var portal = Build.Go("portal_" + stage).AddComponent<Portal>();
			portal.stages = new List<Stage> { Build.StageAsset(stage, stage, Stage.Mode.Single) };
			return portal;
		}
		lm.portal_single = NewPortal("Solo");
		lm.portal_multi = NewPortal("Duel");
		Engine.Step();

		var tank = lm.selectedRide;
		Assert.Equal("Tank(Clone)", tank.name);
		Assert.Same(tank, User.ins.ride);
		// The camera sits at (0, 0, -18) rotated by Euler(20, 0.1, 0) and looks at (0, -1, 0).
		Assert.True((Quaternion.Euler(20f, 0.1f, 0f) * new Vector3(0f, 0f, -18f) - cam.position).magnitude < 1e-4f);
		Assert.True(Vector3.Angle(cam.forward, Vector3.down - cam.position) < 0.01f);
		// One frame of mouse X 1 and Y 1 moves angY from 0.1 to 6.1 and angX from 20 to 14. Mouse
		// Y 10 would give -46, and angX is held at 0.
		Input.SetMouseButton(0, true);
		Input.SetAxis("Mouse X", 1f);
		Input.SetAxis("Mouse Y", 1f);
		Engine.Step();
		Assert.Equal(14f, (float)Build.Get(lm, "angX"), 4);
		Assert.Equal(6.1f, (float)Build.Get(lm, "angY"), 4);
		Input.SetAxis("Mouse Y", 10f);
		Engine.Step();
		Assert.Equal(0f, (float)Build.Get(lm, "angX"));

		// Stepping past either end logs "min" or "max" and keeps the selection. Switching hides
		// the previous ride, and switching back reuses the same Tank.
		lm.OnClick_prevRide();
		Assert.Equal("min", Engine.logs.Last());
		lm.OnClick_nextRide();
		Assert.Equal("Jet(Clone)", lm.selectedRide.name);
		Assert.False(tank.gameObject.activeSelf);
		lm.OnClick_nextRide();
		Assert.Equal("max", Engine.logs.Last());
		lm.OnClick_prevRide();
		Assert.Same(tank, lm.selectedRide);
		Assert.True(tank.gameObject.activeSelf);

		// The things shop opens the player window with the shop pawn and the current ride in its
		// private fields.
		lm.OnClick_thingsShop();
		Assert.True(UiPlayer.ins.r.root.activeSelf);
		Assert.Same(lm.pawn_thingsShop, Build.Get(UiPlayer.ins, "otherPawn"));
		Assert.Same(tank, Build.Get(UiPlayer.ins, "playerRide"));
		Assert.Same(pawn, User.ins.pawn);
		// Each portal sets SceneControl's stage to its first stage after one frame.
		lm.OnClick_single();
		Engine.Step();
		Assert.Equal("Solo", SceneControl.ins.stage.name);
		lm.OnClcik_multi();
		Engine.Step();
		Assert.Equal("Duel", SceneControl.ins.stage.name);
		Assert.Empty(Engine.exceptions);
	}
}
