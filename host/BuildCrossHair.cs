// The crosshair of the HUD (CrossHair: four arms, hit mark, heat bars, scope, ammo text) and the scene's PoolManager.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		public static CrossHair CrossHair(Transform parent)
		{
			// The root starts inactive, so CrossHair's Awake runs only at the SetActive(true)
			// below, after every reference has been assigned.
			var go = Ui("CrossHair", parent, false);
			var ch = go.AddComponent<global::CrossHair>();
			ch.crossHairT = Ui("T", go.transform).GetComponent<RectTransform>();
			ch.crossHairB = Ui("B", go.transform).GetComponent<RectTransform>();
			ch.crossHairR = Ui("R", go.transform).GetComponent<RectTransform>();
			ch.crossHairL = Ui("L", go.transform).GetComponent<RectTransform>();
			ch.img_hitMark = Ui("img_hitMark", go.transform).AddComponent<Image>();
			ch.img_heatR = Ui("img_heatR", go.transform).AddComponent<Image>();
			ch.img_heatL = Ui("img_heatL", go.transform).AddComponent<Image>();
			// The scope child starts inactive and, unlike the other children, carries only a
			// CanvasRenderer.
			ch.cr_scope = Ui("cr_scope", go.transform, false).AddComponent<CanvasRenderer>();
			ch.txt_ammo = Text("txt_ammo", go.transform);
			go.SetActive(true);
			return ch;
		}

		public static PoolManager PoolManager()
		{
			// PoolManager is a scene root with no parent, not a child of the canvas.
			return Go("PoolManager").AddComponent<global::PoolManager>();
		}
	}
}
