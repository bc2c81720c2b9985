// The title scenes as the scene files hold them: "1_title" (the persistent object with User, SceneControl's loading
// canvas and StoryManager; TitleManager with its start button; UiGold, FactionManager, Jui, an EventSystem) and
// "1_title_additive" (PawnSelector with its panels, row prefab and preview pawns); the Stage asset a PawnS names.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		public const string StagePath = "Stages/Village", StageSceneName = "2_village", PawnPath = "Pawns/Human";

		/// <summary>A [Serializable] value as Unity's serializer gives it: null strings and lists filled.</summary>
		public static T Serialized<T>(T v)
		{
			foreach (var f in typeof(T).GetFields())
				if (!f.IsDefined(typeof(NonSerializedAttribute), false) && f.GetValue(v) == null)
					if (f.FieldType == typeof(string)) f.SetValue(v, "");
					else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(v, Activator.CreateInstance(f.FieldType));
			return v;
		}

		public static PawnS StartingPawn(string name = "Hero", int lv = 1, Faction faction = Faction.Alliance)
		{
			return Serialized(new PawnS { name = name, path = PawnPath, faction = faction, stage = StagePath, lv = lv });
		}

		public static Sprite Icon(string name)
		{
			var s = Sprite.Create(new Texture2D(1, 1), new Rect(0, 0, 1, 1), Vector2.zero);
			s.name = name;
			return s;
		}

		/// <summary>The object kept across scenes: User (csd lv 1 "Player" 100 G, s.pawns), two AudioSources (bgm, ambient),
		/// SceneControl (its inactive loading canvas, tips) and StoryManager (one story).</summary>
		public static GameObject Persistent(params PawnS[] pawns)
		{
			var go = Go("Persistent", null, false);
			var user = go.AddComponent<User>();
			user.csd = new User.CloudSaveData { lv = 1, nick = "Player", gold = 100, data = "" };
			user.s.pawns = pawns.ToList();
			var bgm = go.AddComponent<AudioSource>();
			var ambient = go.AddComponent<AudioSource>();
			var sc = go.AddComponent<SceneControl>();
			var r = sc.r;
			r.cv = Ui("cv_loading", go.transform, false).AddComponent<Canvas>();
			r.cg_loading = Panel<CanvasGroup>("cg_loading", r.cv.transform, true);
			var tr = r.cg_loading.transform;
			r.img_progressBar = Ui("img_progressBar", tr).AddComponent<Image>();
			r.txt_sceneTitle = Text("txt_sceneTitle", tr);
			r.txt_sceneDescription = Text("txt_sceneDescription", tr);
			r.txt_gameTip = Text("txt_gameTip", tr);
			r.progressTxt = Ui("progressTxt", tr).AddComponent<UiChatText>();
			Set(r.progressTxt, "txt_chat", Text("txt_chat", r.progressTxt.transform));
			r.go_loadingMini = Ui("go_loadingMini", r.cv.transform, false);
			r.txt_loadingMiniMsg = Text("txt_loadingMiniMsg", r.go_loadingMini.transform);
			r.cg_stroy = Panel<CanvasGroup>("cg_stroy", r.cv.transform);
			r.txt_stroy = Text("txt_stroy", r.cg_stroy.transform);
			r.aSources_bgm.Add(bgm);
			r.aSources_ambient.Add(ambient);
			Set(sc, "tips", new List<JLang.Data> { new JLang.Data("Tip: Esc shows the players in the room.", "팁: Esc 키로 플레이어 목록을 봅니다.") });
			var story = go.AddComponent<StoryManager>();
			story.stories.Add(new Story { requirement = Serialized(new Requirement()), dials = new List<List<JLang.Data>> { new List<JLang.Data> {
				new JLang.Data("The war reached the valley.", "전쟁이 계곡에 닿았다."), new JLang.Data("You took up arms.", "당신은 무기를 들었다.") } } });
			go.SetActive(true);
			return go;
		}

		/// <summary>FactionManager with an icon and title per faction.</summary>
		public static FactionManager Factions(Transform parent)
		{
			var fm = Go("FactionManager", parent).AddComponent<FactionManager>();
			foreach (Faction f in Enum.GetValues(typeof(Faction)))
				fm.factionInfos.Add(new FactionInfo { faction = f, icon = Icon("icon_" + f), title = new JLang.Data(f.ToString(), f.ToString()) });
			return fm;
		}

		/// <summary>Panel "pn_title" (UiGold, loading image, inactive start button) and TitleManager.</summary>
		public static TitleManager Title(Transform canvas)
		{
			var pn = Ui("pn_title", canvas).transform;
			var gold = Ui("UiGold", pn);
			Text("txt_gold", gold.transform);
			gold.AddComponent<UiGold>();
			var tm = Go("TitleManager").AddComponent<TitleManager>();
			tm.imgGo_loading = Ui("img_loading", pn);
			tm.btnGo_start = Button("btn_start", pn, tm.OnClick_start).gameObject;
			tm.btnGo_start.SetActive(false);
			return tm;
		}

		/// <summary>The whole "1_title" scene.</summary>
		public static void TitleScene(params PawnS[] pawns)
		{
			Persistent(pawns);
			Go("EventSystem").AddComponent<EventSystem>();
			var canvas = Ui("Canvas").AddComponent<Canvas>().transform;
			Factions(null);
			Title(canvas);
			Jui(canvas);
		}

		/// <summary>A row prefab: faction icon, name, inspector-wired select/delete buttons, detail button.</summary>
		public static UiCharacterLi CharacterLi()
		{
			var go = Prefab("p_li");
			go.AddComponent<RectTransform>();
			var li = go.AddComponent<UiCharacterLi>();
			li.img_faction = Ui("img_faction", go.transform).AddComponent<Image>();
			li.txt_name = Text("txt_name", go.transform);
			li.btn_select = Button("btn_select", go.transform, li.OnClick_select);
			li.btn_delete = Button("btn_delete", go.transform, li.OnClick_delete);
			li.btn_detail = Button("btn_detail", go.transform);
			return li;
		}

		/// <summary>A preview pawn prefab (Rigidbody, a LODGroup of two levels), its stats in statRs and, as saved
		/// in the inspector, in s.statSs (without the non-serialized max and reference).</summary>
		public static Pawn PreviewPawn(string name, string description, params StatR[] statRs)
		{
			var go = Prefab(name);
			go.AddComponent<Rigidbody>();
			var pawn = go.AddComponent<Pawn>();
			pawn.fullName = new JLang.Data(name, name);
			pawn.description = new JLang.Data(description, description);
			pawn.statRs = statRs.ToList();
			pawn.s = HumanS(name);
			pawn.s.statSs = statRs.Select(x => new StatS { t = x.t, c = x.i }).ToList();
			var lod = Go("mesh", go.transform).AddComponent<LODGroup>();
			lod.SetLODs(new[] { 0, 1 }.Select(i => new LOD(0.5f - i * 0.4f, new Renderer[] { Go("lod" + i, lod.transform).AddComponent<MeshRenderer>() })).ToArray());
			return pawn;
		}

		/// <summary>PawnSelector with pn_pawnSelect (title, add button, rows) and pn_pawnCreate (name, description,
		/// prev/next, create/cancel), its camera and 3D root (inactive), and the preview pawns.</summary>
		public static PawnSelector PawnSelector(Transform canvas, params Pawn[] refPawns)
		{
			var go = Ui("PawnSelector", canvas, false);
			var ps = go.AddComponent<PawnSelector>();
			var sel = Ui("pn_pawnSelect", go.transform, false).transform;
			Set(ps, "pn_pawnSelect", sel.gameObject);
			Set(ps, "txt_title", Text("txt_title", sel));
			Set(ps, "btn_addNewCharacter", Button("btn_addNewCharacter", sel, ps.TryAddNewCharacter));
			ps.liRoot = Ui("liRoot", sel).transform;
			ps.p_li = CharacterLi();
			var cre = Ui("pn_pawnCreate", go.transform, false).transform;
			Set(ps, "pn_pawnCreate", cre.gameObject);
			Set(ps, "txt_pawnName", Text("txt_pawnName", cre));
			Set(ps, "txt_pawnDescription", Text("txt_pawnDescription", cre));
			Set(ps, "btn_pawnPrev", Button("btn_pawnPrev", cre, ps.OnClick_showPawnToBeCreated_prev));
			Set(ps, "btn_pawnNext", Button("btn_pawnNext", cre, ps.OnClick_showPawnToBeCreated_next));
			Button("btn_create", cre, ps.OnClick_createPawn);
			Button("btn_cancle", cre, ps.OnClick_createPawn_cancle);
			var cam = Go("cam_pawnSelect", null, false);
			cam.AddComponent<Camera>();
			Set(ps, "cam", cam.transform);
			Set(ps, "root_3d", Go("root_3d", null, false).transform);
			Set(ps, "refPawns", refPawns.ToList());
			go.SetActive(true);
			return ps;
		}

		/// <summary>Registers "1_title" (the User holding pawns) and "1_title_additive" (two preview pawns).</summary>
		public static void TitleScenes(params PawnS[] pawns)
		{
			Scene("1_title", () => TitleScene(pawns.Select(p => p.Duplicate()).ToArray()));
			var refPawns = new[] {
				PreviewPawn("Soldier", "A trained rifleman.", new StatR { t = StatType.Hp, i = 100 }, new StatR { t = StatType.Stamina, i = 50 }),
				PreviewPawn("Scout", "Fast and light.", new StatR { t = StatType.Hp, i = 70 }, new StatR { t = StatType.Speed, i = 8 }) };
			Scene("1_title_additive", () => PawnSelector(Ui("Canvas_additive").AddComponent<Canvas>().transform, refPawns));
		}

		/// <summary>The Stage asset SceneControl loads by a PawnS's stage path: title, description, scene, mode, ads, sounds.</summary>
		public static Stage StageAsset(string path, string sceneName, Stage.Mode mode, Stage.AdInfo.AdOnStart ad = Stage.AdInfo.AdOnStart.None, Stage.AdInfo.BannerMode banner = Stage.AdInfo.BannerMode.None)
		{
			var stage = Prefab(path.Substring(path.LastIndexOf('/') + 1)).AddComponent<Stage>();
			stage.path = path;
			stage.sceneName = sceneName;
			stage.mode = mode;
			stage.title = new JLang.Data("Village", "마을");
			stage.description = new JLang.Data("A quiet village behind the front.", "전선 뒤의 조용한 마을.");
			stage.adInfo = new Stage.AdInfo { adOnStart = ad, bannerMode = banner };
			stage.aClip_bgm = new AudioClip("bgm_village");
			stage.aClip_ambient = new AudioClip("ambient_wind");
			Engine.AddResource(path, stage.gameObject);
			return stage;
		}

		/// <summary>App: game name, version (room property), ad unit ids.</summary>
		public static global::App App(Transform parent, float version = 0.9f)
		{
			var app = Go("App", parent).AddComponent<global::App>();
			app.gameName = "JGame";
			app.version = version;
			app.bannerId = "banner"; app.interstisialId = "interstitial"; app.videoId = "video";
			return app;
		}
	}
}
