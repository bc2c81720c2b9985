// The match scenes' pieces: GameManager (3D) or GameManager_2dPlatformer with its scene PhotonView, the Stage with
// spawn roots per faction, ChatManager, UiPlayerList, and the 2D roster (PawnSelector_2d, PawnSimple2D previews).
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>The scene's GameManager (or a subclass) on a scene PhotonView (viewID 1) that observes it.</summary>
		public static T MatchManager<T>(Transform parent = null, params GameObject[] sceneObjs) where T : global::GameManager
		{
			var go = Go("GameManager", parent, false);
			var view = go.AddComponent<PhotonView>();
			view.viewID = 1;
			var gm = go.AddComponent<T>();
			view.ObservedComponents = new List<Component> { gm };
			Set(gm, "sceneObjs", sceneObjs);
			go.SetActive(true);
			return gm;
		}

		public static GameManager_2dPlatformer MatchManager2d(Transform parent, PawnSelector_2d selector)
		{
			return Set(MatchManager<GameManager_2dPlatformer>(parent), "pawnSelector", selector);
		}

		/// <summary>Stage on go (a scene object, or a Prefab root for a stage's "_stageGo"): mode, one spawn root
		/// per faction ("spawn_Alliance"… at x = 0, 10, 20, 30), the background camera "bgCam", bgm and ambient clips.</summary>
		public static Stage MatchStage(GameObject go, Stage.Mode mode)
		{
			var stage = go.AddComponent<Stage>();
			stage.mode = mode;
			stage.spawnRoots = new Dictionary<Faction, List<Transform>>();
			foreach (Faction f in Enum.GetValues(typeof(Faction)))
			{
				var root = Go("spawn_" + f, go.transform).transform;
				root.localPosition = new Vector3(10f * (int)f, 0f, 0f);
				stage.spawnRoots[f] = new List<Transform> { root };
			}
			stage.bgCam = Go("bgCam", go.transform).AddComponent<Camera>();
			stage.aClip_bgm = new AudioClip("bgm_" + mode);
			stage.aClip_ambient = new AudioClip("ambient_" + mode);
			return stage;
		}

		/// <summary>Registers the stage's background prefab (path + "_stageGo") with its Stage: the 3D GameManager swaps the scene's Stage for it.</summary>
		public static Stage StageGo(string path, Stage.Mode mode)
		{
			var go = Prefab(path.Substring(path.LastIndexOf('/') + 1) + "_stageGo");
			var stage = MatchStage(go, mode);
			stage.path = path;
			Engine.AddResource(path + "_stageGo", go);
			return stage;
		}

		/// <summary>The 2D match scene: Stage, App, EventSystem, an orthographic main camera at z -10, a Canvas with ChatManager,
		/// UiPlayerList, UiGold, Jui and the roster (PawnSelector_2d), GameManager_2dPlatformer.</summary>
		public static GameManager_2dPlatformer MatchScene2d(string stagePath, Stage.Mode mode, float version = 0.9f)
		{
			MatchStage(Go("Stage"), mode).path = stagePath;
			App(null, version);
			Go("EventSystem").AddComponent<UnityEngine.EventSystems.EventSystem>();
			var cam = Go("Main Camera");
			cam.tag = "MainCamera";
			cam.transform.position = new Vector3(0f, 0f, -10f);
			cam.AddComponent<Camera>().orthographic = true;
			var canvas = Ui("Canvas").AddComponent<Canvas>().transform;
			Chat(canvas);
			PlayerList(canvas);
			var gold = Ui("UiGold", canvas);
			Text("txt_gold", gold.transform);
			gold.AddComponent<UiGold>();
			Jui(canvas);
			return MatchManager2d(null, PawnSelector2d(canvas));
		}

		/// <summary>ChatManager with its UiChatText (Text "txt_chat").</summary>
		public static global::ChatManager Chat(Transform parent)
		{
			var go = Ui("ChatManager", parent);
			var ui = go.AddComponent<UiChatText>();
			Set(ui, "txt_chat", Text("txt_chat", go.transform));
			return Set(go.AddComponent<global::ChatManager>(), "uiChatText", ui);
		}

		/// <summary>UiPlayerList: inactive "root" holding txt_info and the rows' parent, a UiPlayerLi row prefab.</summary>
		public static UiPlayerList PlayerList(Transform parent)
		{
			var go = Ui("UiPlayerList", parent);
			var list = go.AddComponent<UiPlayerList>();
			var root = Ui("root", go.transform, false);
			Set(list, "root", root);
			Set(list, "txt_info", Text("txt_info", root.transform));
			Set(list, "root_uiPlayerLis", Ui("root_uiPlayerLis", root.transform).transform);
			var p = Prefab("p_uiPlayerLi");
			p.AddComponent<RectTransform>();
			var li = p.AddComponent<UiPlayerLi>();
			li.txt_playerLv = Text("txt_playerLv", p.transform);
			li.txt_playerName = Text("txt_playerName", p.transform);
			li.txt_playerDescirption = Text("txt_playerDescirption", p.transform);
			li.txt_playerState = Text("txt_playerState", p.transform);
			li.img_faction = Ui("img_faction", p.transform).AddComponent<Image>();
			li.img_playerState = Ui("img_playerState", p.transform).AddComponent<Image>();
			return Set(list, "p_uiPlayerLi", li);
		}

		/// <summary>The 2D roster window (inactive until Toggle(true)); previews go under "pawnsRoot" (a scene root at 0);
		/// btn_select/btn_buy are wired to OnClick_select/OnClick_buy.</summary>
		public static PawnSelector_2d PawnSelector2d(Transform parent)
		{
			var go = Ui("PawnSelector_2d", parent, false);
			var sel = go.AddComponent<PawnSelector_2d>();
			var r = (PawnSelector_2d.R)Get(sel, "r");
			var tr = go.transform;
			r.txt_name = Text("txt_name", tr);
			r.txt_descritpon = Text("txt_descritpon", tr);
			r.txt_info0 = Text("txt_info0", tr);
			r.sc_info1 = Ui("sc_info1", tr).AddComponent<ScrollRect>();
			r.txt_info1 = Text("txt_info1", r.sc_info1.transform);
			r.tr_selectMark = Go("tr_selectMark", tr).transform;
			r.pawnsRoot = Go("pawnsRoot").transform;
			r.btn_select = Button("btn_select", tr, sel.OnClick_select);
			r.btn_buy = Button("btn_buy", tr, sel.OnClick_buy);
			r.txt_price = r.btn_buy.GetComponentInChildren<Text>(true);
			r.go_comingSoon = Ui("go_comingSoon", tr, false);
			return sel;
		}

		/// <summary>A roster pawn prefab registered at Resources path (its s.path): PhotonView without owner, Rigidbody2D,
		/// Animator, a SpriteRenderer and a CircleCollider2D, roster order idx, statRs Hp 100 and Price.</summary>
		public static PawnSimple2D Pawn2d(string path, int idx, float price)
		{
			var go = Prefab(path);
			go.AddComponent<PhotonView>();
			go.AddComponent<Rigidbody2D>();
			go.AddComponent<Animator>();
			go.AddComponent<SpriteRenderer>();
			go.AddComponent<CircleCollider2D>();
			var pawn = go.AddComponent<PawnSimple2D>();
			pawn.idx = idx;
			pawn.fullName = new JLang.Data(path, path);
			pawn.description = new JLang.Data("A fighter.", "전사.");
			pawn.s.path = path;
			pawn.statRs = new List<StatR> { new StatR { t = StatType.Hp, i = 100 }, new StatR { t = StatType.Price, i = price } };
			Engine.AddResource(path, go);
			return pawn;
		}
	}
}
