using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;

static partial class Kit
{
	/// <summary>Records the OnHit messages (and missile misses) a target receives.</summary>
	public class WorldHits : MonoBehaviour
	{
		public List<DmgInfo> hits = new List<DmgInfo>();
		public int missed;
		/// <summary>
		/// Unity's SendMessage finds these private methods by name, so the names must stay as they
		/// are.
		/// </summary>
		void OnHit(DmgInfo d) { hits.Add(d); }
		void OnEnemyShotMissed(Shot s) { missed++; }
	}

	public static GameObject WorldGo(string name, Vector3 pos, bool active = true)
	{
		var go = Build.Go(name, null, active);
		go.transform.position = pos;
		return go;
	}

	/// <summary>A 1 m box at pos with a hit recorder.</summary>
	public static WorldHits WorldTarget(string name, Vector3 pos, string tag = "Enemy", int layer = 8)
	{
		var go = WorldGo(name, pos);
		go.tag = tag;
		go.layer = layer;
		go.AddComponent<BoxCollider>();
		return go.AddComponent<WorldHits>();
	}

	/// <summary>The shooter of a DmgInfo: a tagged Controllable, local (offline, a PhotonView of the player) if asked.</summary>
	public static Controllable WorldShooter(string tag, bool local = false)
	{
		var go = Build.Go("shooter", null, false);
		go.tag = tag;
		if (local) { PhotonNetwork.offlineMode = true; go.AddComponent<PhotonView>().viewID = 1001; }
		var c = go.AddComponent<Controllable>();
		// Activated only after tag, view and Controllable are in place.
		go.SetActive(true);
		return c;
	}

	/// <summary>The 2D match joined (as J6), then the local PawnSimple2D spawned by GameManager.SpawnCtrl; Start has run.</summary>
	public static PawnSimple2D WorldPlatformer(Faction faction, params PawnSimple2D.Skill[] skills)
	{
		Build.Platformer("P2d_hero", skills);
		var hero = Build.StartingPawn();
		hero.path = "P2d_hero";
		Build.Persistent(hero);
		SceneControl.ins.stage = Build.StageAsset("Stages/Arena", "3_arena", Stage.Mode.TeamDeathMatch);
		var gm = Build.PlatformerScene("Stages/Arena", Stage.Mode.TeamDeathMatch);
		Engine.Run(2.5f);
		var pawn = (PawnSimple2D)gm.SpawnCtrl(faction);
		Engine.Step();
		return pawn;
	}

	/// <summary>Another client's PawnSimple2D (the hero prefab), instantiated here as PUN does: its owner's view id and faction.</summary>
	public static PawnSimple2D WorldRemote2d(string nick, Faction faction)
	{
		var view = Resources.Load<GameObject>("P2d_hero").GetComponent<PhotonView>();
		// PUN view ids are owner id × 1000 + sub-id, e.g. remote player 2 gives 2001, that
		// player's first view.
		view.viewID = PhotonNetwork.JoinRemotePlayer(nick).ID * 1000 + 1;
		view.instantiationData = new object[] { faction };
		var pawn = Object.Instantiate(view).GetComponent<PawnSimple2D>();
		// Reset on the loaded prefab so later instantiations do not inherit this remote owner's id
		// and faction.
		view.viewID = 0;
		view.instantiationData = null;
		Engine.Step();
		return pawn;
	}

	/// <summary>A 2D pawn skill: one action (a Transfer goes to actsMove) with its inspector fields (name, value…), and statRs.</summary>
	public static PawnSimple2D.Skill WorldSkill(PawnSimple2D.Skill.Action act, object[] fields, params (StatType t, float i)[] stats)
	{
		// fields alternate name and value, e.g. { "speed", 3f }; an odd length throws on the
		// missing value.
		for (int i = 0; i < fields.Length; i += 2) Build.Set(act, (string)fields[i], fields[i + 1]);
		var name = act.GetType().Name;
		var skill = new PawnSimple2D.Skill { title = D(name), description = new JLang.LongData("", ""), statRs = stats.Select(s => new StatR { t = s.t, i = s.i }).ToList(),
			actsMove = new List<PawnSimple2D.Skill.Action.Transfer>(), acts = new List<PawnSimple2D.Skill.Action>() };
		// A Transfer goes only to actsMove, never to acts.
		if (act is PawnSimple2D.Skill.Action.Transfer move) skill.actsMove.Add(move); else skill.acts.Add(act);
		return skill;
	}

	/// <summary>The local human (J26, its prefab on layer 8) in a Single stage with items, a ResourceManager and an idle QuestManager.</summary>
	public static PawnHuman WorldHuman(params SlotItemS[] items)
	{
		Build.PawnHuman().layer = 8;
		Build.PawnWorld(Stage.Mode.Single, Build.HumanS("Bob", items));
		Build.Go("ResourceManager").AddComponent<ResourceManager>();
		// Disabled so it stays idle.
		Build.QuestManager(null, new List<Quest>()).enabled = false;
		return Build.SpawnHuman();
	}

	/// <summary>An Interactable of type T (layer 20, 1 m box, a renderer) at pos with its interactions.</summary>
	public static T WorldItr<T>(string name, Vector3 pos, params Interaction[] interactions) where T : Interactable
	{
		var go = WorldGo(name, pos, false);
		go.layer = 20;
		go.AddComponent<BoxCollider>();
		go.AddComponent<MeshRenderer>().sharedMaterial = new Material((Shader)null);
		var itr = go.AddComponent<T>();
		itr.interactions.AddRange(interactions);
		// Activated only after its interactions are added.
		go.SetActive(true);
		return itr;
	}
}
