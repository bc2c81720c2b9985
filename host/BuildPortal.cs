// The stage scene's portal window (UiPortal): its inactive root, the stage buttons' parent and the stage button prefab.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		public static UiPortal UiPortal(Transform parent)
		{
			var go = Ui("UiPortal", parent);
			var ui = go.AddComponent<global::UiPortal>();
			var root = Ui("root", go.transform, false);
			Set(ui, "root", root);
			Set(ui, "root_btn_stages", Ui("root_btn_stages", root.transform).transform);
			var p = Prefab("p_btn_stage");
			p.AddComponent<RectTransform>();
			Text("Text", p.transform);
			return Set(ui, "p_btn_stage", p.AddComponent<Button>());
		}
	}
}
