// The human pawn prefab (what PawnHuman's Awake/Start/Update/FixedUpdate use), its hand-held items, the User's pawn
// data, the match world it spawns into, and the local spawn as GameManager.SpawnCtrl does it.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Build
	{
		public const string HandPath = "Things/Hand";

		/// <summary>The PawnHuman prefab registered at path: PhotonView, Rigidbody, CapsuleCollider (1.8 m), AudioSource,
		/// LocalInput (inactive until Activate: keyboard/mouse and dual-touch JInputs, the fps Cam under fpsCamRoot, the
		/// UiControl prefab), PawnHumanNet and PawnHumanAi (off), statRs Hp 100, HpRegen 0, Stamina 100, StaminaRegen 10,
		/// two empty btnThings, a Slot child per type (default HandR, WeaponA), "body" (Animator, BodyHumanTps with
		/// sounds, hands, CCDIKs, spine, head), fpsBody (fpsMeshRoot, fpsCamRoot), headScreen and "shield" (layer 8,
		/// BoxCollider, Shield), a UiMarkController.</summary>
		public static GameObject PawnHuman(string path = PawnPath, params Slot.Type[] slotTypes)
		{
			var go = Prefab(path);
			var tr = go.transform;
			go.AddComponent<PhotonView>();
			go.AddComponent<Rigidbody>();
			var col = go.AddComponent<CapsuleCollider>();
			col.height = 1.8f;
			col.center = new Vector3(0f, 0.9f, 0f);
			col.radius = 0.3f;
			go.AddComponent<AudioSource>();

			var bodyGo = Go("body", tr);
			bodyGo.AddComponent<Animator>().AddBehaviour("Jump", new SetTJump { tJump = 0.5f }); // as the controller asset binds it
			var body = bodyGo.AddComponent<BodyHumanTps>();
			var snd = body.sound;
			snd.swim = new AudioClip("swim");
			snd.underWater = new AudioClip("underWater");
			snd.ac_hurts = new[] { new AudioClip("hurt") };
			snd.ac_dies = new[] { new AudioClip("die") };
			snd.ac_shouts = new[] { new AudioClip("shout") };
			body.ac_footSteps = new[] { new AudioClip("step") };
			body.ac_footStepsOnWater = new[] { new AudioClip("stepOnWater") };
			body.handL = Go("handL", bodyGo.transform).transform;
			body.handR = Go("handR", bodyGo.transform).transform;
			body.handLEquipRoot = Go("handLEquipRoot", body.handL).transform;
			body.handREquipRoot = Go("handREquipRoot", body.handR).transform;
			body.ccdIk = Go("ikR", bodyGo.transform).AddComponent<RootMotion.FinalIK.CCDIK>();
			body.ccdIkHandL = Go("ikL", bodyGo.transform).AddComponent<RootMotion.FinalIK.CCDIK>();
			var spine = Go("spine", bodyGo.transform).transform;
			spine.localPosition = new Vector3(0f, 1.2f, 0f);
			var head = Go("head", spine).transform;
			head.localPosition = new Vector3(0f, 0.5f, 0f);

			var fpsBody = Go("fpsBody", tr).transform;
			fpsBody.localPosition = new Vector3(0f, 1f, 0f);
			var fpsMeshRoot = Go("fpsMeshRoot", fpsBody).transform;
			var fpsCamRoot = Go("fpsCamRoot", fpsBody, false).transform;
			fpsCamRoot.localPosition = new Vector3(0f, 0.4f, 0f);
			var camGo = Go("cam", fpsCamRoot, false);
			var cam = camGo.AddComponent<Cam>();
			cam.camRoot = cam.camTr = camGo.transform;
			cam.cam = camGo.AddComponent<Camera>();

			var li = go.AddComponent<LocalInput>();
			li.enabled = false;
			Set(li, "keyboardAndMouse", new JInputKeyboardAndMouse());
			Set(li, "touch", new JInputDualTouch());
			Set(li, "fpsCam", cam);
			Set(li, "ctrlUi", UiControl());

			var pawn = go.AddComponent<global::PawnHuman>();
			pawn.isExposeInPlayerList = true;
			pawn.statRs = new List<StatR> {
				new StatR { t = StatType.Hp, i = 100 }, new StatR { t = StatType.HpRegen },
				new StatR { t = StatType.Stamina, i = 100 }, new StatR { t = StatType.StaminaRegen, i = 10 } };
			pawn.btnThings = new List<Thing> { null, null };
			var slots = Go("slots", tr).transform;
			foreach (var t in slotTypes.Length > 0 ? slotTypes : new[] { Slot.Type.HandR, Slot.Type.WeaponA })
			{
				var slot = Go("slot_" + t, slots).AddComponent<Slot>();
				slot.type = t;
				pawn.slots.Add(slot);
			}
			pawn.body = body;
			pawn.spine = spine;
			pawn.fpsBody = fpsBody;
			pawn.fpsMeshRoot = fpsMeshRoot;
			pawn.fpsCamRoot = fpsCamRoot;
			pawn.fpsCamRoot_head = head;
			Set(pawn, "headScreen", Go("headScreen", tr).transform);
			var shield = Go("shield", tr);
			shield.layer = 8;
			pawn.shieldBoxCol = shield.AddComponent<BoxCollider>();
			shield.AddComponent<Shield>();
			pawn.fullName = new JLang.Data("Human", "인간");

			go.AddComponent<UiMarkController>();
			go.AddComponent<PawnHumanNet>().enabled = false;
			go.AddComponent<PawnHumanAi>().enabled = false;
			Engine.AddResource(path, go);
			return go;
		}

		/// <summary>A hand-held item prefab (WeaponHuman with a Rigidbody) registered at path, its s.path set (no button); all but the Hand
		/// hold an fps mesh (Animator, SkinnedMeshRenderer, hand IK roots) and a tps mesh (BoxCollider); "fireRoot" has the muzzle.</summary>
		public static WeaponHuman WeaponHuman(string path, Thing.Type type, params (StatType t, float i)[] statRs)
		{
			var go = Prefab(path);
			go.AddComponent<Rigidbody>();
			var fps = Go("fpsWeapon", go.transform);
			var tps = Go("tpsWeapon", go.transform);
			var fireRoot = Go("fireRoot", fps.transform);
			var w = go.AddComponent<global::WeaponHuman>();
			if (type != Thing.Type.Hand)
			{
				fps.AddComponent<Animator>();
				fps.AddComponent<SkinnedMeshRenderer>();
				tps.AddComponent<BoxCollider>();
				w.fpsWeapon = fps.transform;
				w.tpsWeapon = tps.transform;
				Set(w, "handLikRoot", Go("handLikRoot", fps.transform).transform);
				Set(w, "handRikRoot", Go("handRikRoot", fps.transform).transform);
			}
			Set(w, "fireRoot", fireRoot.transform);
			Set(w, "muzzlePtc", fireRoot.AddComponent<ParticleSystem>());
			w.type = type;
			w.s.path = path;
			w.s.SetBtnIdx(-1);
			w.fullName = new JLang.Data(path, path);
			w.statRs = statRs.Select(s => new StatR { t = s.t, i = s.i }).ToList();
			Engine.AddResource(path, go);
			return w;
		}

		/// <summary>Inventory data of an item at Resources path: in slot uiSlotIdx (1000 = unequipped), on button btnIdx if ≥ 0.</summary>
		public static SlotItemS ItemS(string path, int uiSlotIdx, int btnIdx = -1, params (ActorData.Type t, float val)[] datas)
		{
			var s = Serialized(new SlotItemS { path = path, uiSlotIdx = uiSlotIdx, price = new StatS { t = StatType.Price } });
			s.datas = datas.Select(d => new ActorData { type = d.t, val = d.val }).ToList();
			if (btnIdx >= 0) s.SetBtnIdx(btnIdx);
			return s;
		}

		/// <summary>A human's PawnS (Build.StartingPawn) holding a Hand (HandPath, registered) in slot 0 on button 0, then items.</summary>
		public static PawnS HumanS(string name = "Bob", params SlotItemS[] items)
		{
			if (Resources.Load<GameObject>(HandPath) == null) WeaponHuman(HandPath, Thing.Type.Hand, (StatType.Power, 10), (StatType.KnockBack, 10));
			var s = StartingPawn(name);
			s.thingSs.Add(ItemS(HandPath, 0, 0));
			s.thingSs.AddRange(items);
			return s;
		}

		/// <summary>The 3D match a human spawns into, in an offline room: Persistent (User with pawns, SceneControl), the Hud,
		/// Stage (mode), ChatManager, UiPlayerList, then the GameManager (after the room callbacks, so it spawns nothing itself).</summary>
		public static global::GameManager PawnWorld(Stage.Mode mode, params PawnS[] pawns)
		{
			Persistent(pawns);
			var canvas = Hud();
			MatchStage(Go("Stage"), mode);
			Chat(canvas);
			PlayerList(canvas);
			PhotonNetwork.offlineMode = true;
			PhotonNetwork.CreateRoom("room", new RoomOptions(), TypedLobby.Default);
			Engine.Step();
			return MatchManager<global::GameManager>();
		}

		/// <summary>The local human (User pawns[0], prefab at its path) spawned by GameManager.SpawnCtrl(faction); Start has run.</summary>
		public static global::PawnHuman SpawnHuman(Faction faction = Faction.Alliance)
		{
			var pawn = (global::PawnHuman)global::GameManager.ins.SpawnCtrl(faction);
			Engine.Step();
			return pawn;
		}
	}
}
