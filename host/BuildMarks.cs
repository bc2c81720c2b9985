// World marks: the UiMark prefabs UiMarkManager clones per type (name, distance, HP bar, mark and direction arrow), and the
// flight HUD's lock-on mark (LockOnMark with its lines' JLineManager).
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		public static UiMark UiMarkPrefab(string name)
		{
			var go = Prefab(name);
			go.AddComponent<RectTransform>();
			var root = Ui("root", go.transform);
			root.AddComponent<CanvasGroup>();
			var rt = root.transform;
			var m = go.AddComponent<UiMark>();
			Set(m, "uiRootGo", root);
			Set(m, "txt_targetName", Text("txt_targetName", rt));
			Set(m, "txt_distance", Text("txt_distance", rt));
			Set(m, "img_hpBar", Ui("img_hpBar", rt).AddComponent<Image>());
			Set(m, "tr_normalMark", Ui("normalMark", rt).AddComponent<Image>().transform);
			Set(m, "tr_dirMark", Ui("dirMark", rt, false).AddComponent<Image>().transform);
			return m;
		}

		/// <summary>Fills the manager's inspector settings: mode and one always-shown mark prefab and colour per type.</summary>
		public static UiMarkManager UiMarks(UiMarkManager m, UiMark.Mode mode)
		{
			m.mode = mode;
			var colors = new[] { Color.green, Color.red, Color.cyan, Color.white, Color.white, Color.yellow, Color.yellow };
			for (int i = 0; i < colors.Length; i++)
				m.uiMarks[(UiMark.Type)i] = new UiMarkManager.UiMarkInfo { uiMark = UiMarkPrefab("uiMark_" + (UiMark.Type)i), isShowAlways = true, color = colors[i] };
			return m;
		}

		public static LockOnMark LockOnMark(Transform canvas, Transform camTr)
		{
			Go("JLineManager").AddComponent<JLineManager>().mat_line = new Material((Shader)null);
			var go = Ui("LockOnMark", canvas, false);
			go.AddComponent<AudioSource>();
			var lm = go.AddComponent<LockOnMark>();
			Set(lm, "ac_progress", new AudioClip("lockOnProgress"));
			Set(lm, "ac_lockedOn", new AudioClip("lockedOn"));
			Set(lm, "root_lockOnMark", Ui("root_lockOnMark", go.transform, false).transform);
			Set(lm, "txt_lockOnInfo", Text("txt_lockOnInfo", go.transform));
			lm.canvas = canvas.GetComponent<Canvas>();
			lm.camTr = camTr;
			go.SetActive(true);
			return lm;
		}
	}
}
