// The 2D match as it is played, on top of MatchScene2d: the GameManager's LocalInput (keyboard/mouse and touch, the main
// camera's Cam, the UiControl prefab), its sounds and particles, "Canvas_master" with Platformer2D world marks,
// AniManager, BuffManager (a Speed buff), CamEffect, ACurveManager, PoolManager, a ground; and a playable PawnSimple2D prefab.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Host
{
	public static partial class Build
	{
		public static GameManager_2dPlatformer PlatformerScene(string stagePath, Stage.Mode mode)
		{
			var gm = MatchScene2d(stagePath, mode);
			var camGo = Camera.main.gameObject;
			camGo.AddComponent<CamEffect>();
			var cam = camGo.AddComponent<Cam>();
			cam.cam = camGo.GetComponent<Camera>();
			cam.camRoot = cam.camTr = camGo.transform;
			var li = gm.gameObject.AddComponent<LocalInput>();
			li.enabled = false;
			Set(li, "keyboardAndMouse", new JInputKeyboardAndMouse());
			Set(li, "touch", new JInputDualTouch());
			Set(li, "tpsCam", cam);
			Set(li, "ctrlUi", UiControl());
			var snd = gm.sound;
			snd.jump = new AudioClip("jump"); snd.hit = new AudioClip("hit"); snd.land = new AudioClip("land");
			snd.swordSlash = new AudioClip("swordSlash"); snd.swordHit = new AudioClip("swordHit"); snd.throwMelee = new AudioClip("throwMelee");
			gm.ptc.land = Prefab("ptc_land").transform;
			gm.ptc.impact_sword = Prefab("ptc_impactSword").transform;

			var canvas = Ui("Canvas_master");
			canvas.AddComponent<Canvas>();
			UiMarks(UiMarkManager(canvas.transform), UiMark.Mode.Platformer2D);
			Go("ACurveManager").AddComponent<ACurveManager>();
			Go("AniManager").AddComponent<AniManager>();
			var buffs = Go("BuffManager").AddComponent<BuffManager>();
			buffs.buffRs[BuffType.None] = new BuffR { buff = new Buff { statType = StatType.Speed, valPerLv = 1f } };
			PoolManager();
			var ground = Go("ground");
			ground.transform.position = new Vector3(0f, -0.5f, 0f);
			ground.AddComponent<BoxCollider2D>().size = new Vector2(200f, 1f);
			return gm;
		}

		/// <summary>Pawn2d made playable: a 0.25 m circle standing on the pivot, gravity 2, statRs Hp 100, Stamina 100, regens, Speed 5, Defense 0,
		/// Mass 1, a UiMarkController, "LaunchPoint" and a trail; skills as given.</summary>
		public static PawnSimple2D Platformer(string path, params PawnSimple2D.Skill[] skills)
		{
			var pawn = Pawn2d(path, 0, 0f);
			var go = pawn.gameObject;
			var col = go.GetComponent<CircleCollider2D>();
			col.radius = 0.25f;
			col.offset = new Vector2(0f, 0.25f);
			go.GetComponent<Rigidbody2D>().gravityScale = 2f;
			pawn.statRs.AddRange(new[] { (StatType.Stamina, 100f), (StatType.HpRegen, 0f), (StatType.StaminaRegen, 10f), (StatType.Speed, 5f), (StatType.Defense, 0f), (StatType.Mass, 1f) }
				.Select(s => new StatR { t = s.Item1, i = s.Item2 }));
			go.AddComponent<UiMarkController>();
			Go("LaunchPoint", go.transform).transform.localPosition = new Vector3(0.5f, 0.5f, 0f);
			Go("trail", go.transform).AddComponent<TrailRenderer>();
			pawn.skills = skills.ToList();
			return pawn;
		}
	}
}
