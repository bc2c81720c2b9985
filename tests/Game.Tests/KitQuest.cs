/*
 * Builds quest-test fixtures: localized text, quest prefabs with fixed info and reward, item
 * prefabs registered as resources, and a full quest scene. Quests and items made by Quest and Item
 * are meant to be passed to QuestWorld, which puts them into the ResourceManager and QuestManager
 * before the local Pawn appears.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;

static partial class Kit
{
	/// <summary>
	/// Fills en and ko with the same string, so the text reads the same in either language.
	/// </summary>
	public static JLang.Data D(string en) { return new JLang.Data { en = en, ko = en }; }

	public class QuestScene { public Pawn pawn; public Interactable elder, smith; public Jui jui; public UiQuest ui; }

	/// <summary>Quest with dials, result and reward (50 G, 10 exp), offered by "Elder".</summary>
	public static Quest Quest(int id, params QuestStep[] steps)
	{
		// The prefab is named "quest" plus the id, e.g. id 3 gives "quest3".
		var q = Build.Prefab("quest" + id).AddComponent<Quest>();
		q.id = id;
		q.steps = steps.ToList();
		q.info = new Quest.Info { casterName = "Elder", title = D("Wolves"), description = D("Hunt"), resultTitle = D("Done"), resultDescription = D("Thanks"),
			dials = new List<JLang.Data> { D("Help") }, dials_onIng = new List<JLang.Data> { D("Go on") }, reward = new Reward { gold = 50, exp = 10 } };
		return q;
	}

	/// <summary>An item prefab registered at path (its name and s.path): thing type, statRs (i).</summary>
	public static T Item<T>(string path, Thing.Type type, params (StatType t, float i)[] statRs) where T : SlotItem
	{
		var si = Build.Prefab(path).AddComponent<T>();
		si.s.path = path;
		si.fullName = D(path);
		si.statRs = statRs.Select(r => new StatR { t = r.t, i = r.i }).ToList();
		// Only Thing subclasses carry a type; for any other SlotItem the type argument is ignored.
		if (si is Thing t) t.type = type;
		Engine.AddResource(path, si.gameObject);
		return si;
	}

	static Interactable QuestNpc(string name, Vector3 pos)
	{
		var go = Build.Go(name);
		go.transform.position = pos;
		go.AddComponent<UiMarkController>();
		return go.AddComponent<Interactable>();
	}

	/// <summary>Stage with quests: User (pawns[0] = ps), Jui, hidden UiControl, marks (a child named by type on the quest ones), UiQuest, ResourceManager, Elder, Smith, QuestManager, local Pawn.</summary>
	public static QuestScene QuestWorld(PawnS ps, IEnumerable<SlotItem> items, params Quest[] quests)
	{
		var w = new QuestScene();
		PhotonNetwork.offlineMode = true;
		Build.Go("User").AddComponent<User>().s.pawns.Add(ps);
		var canvas = Build.Ui("Canvas");
		canvas.AddComponent<Canvas>();
		w.jui = Build.Jui(canvas.transform);
		Object.Instantiate(Build.UiControl()).gameObject.SetActive(false);
		var marks = Build.UiMarks(Build.UiMarkManager(canvas.transform), UiMark.Mode.Fps);
		// Adds a child named after each quest mark type under its mark, e.g. "Quest" and
		// "QuestStarted".
		foreach (var t in new[] { UiMark.Type.Quest, UiMark.Type.QuestStarted })
			Build.Go(t.ToString(), marks.uiMarks[t].uiMark.transform);
		w.ui = Build.UiQuest(canvas.transform);
		var rm = Build.Go("ResourceManager").AddComponent<ResourceManager>();
		rm.slotItems.AddRange(items);
		rm.quests.AddRange(quests);
		// Runs after rm.quests is filled, since linking looks up the quest prefabs; skipped when
		// the PawnS has no quest states.
		if (ps.questSs != null) ps.questSs.LinkPrefab();
		w.elder = QuestNpc("Elder", new Vector3(0, 0, 5));
		w.smith = QuestNpc("Smith", new Vector3(5, 0, 5));
		Build.QuestManager(null, quests.ToList());
		// Starts inactive so the PhotonView gets viewID 1001 before the Pawn is added and the
		// object is activated.
		var go = Build.Go("pawn", null, false);
		go.AddComponent<PhotonView>().viewID = 1001;
		w.pawn = go.AddComponent<Pawn>();
		go.SetActive(true);
		// The pawn becomes the local controllable before the marks get their spawn callback.
		HudLocalCtrl(w.pawn);
		marks.OnLocalCtrlSpawned(Build.Go("cam").AddComponent<Camera>());
		return w;
	}
}
