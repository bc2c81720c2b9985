// The match scene's HUD singletons under "Canvas_master" (popups, cross-hair, world marks, shortcut bar, character
// window, curves), with the children their Awake/Init/Update use.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>"Canvas_master" with Jui, CrossHair, UiMarkManager (fps marks), UiShortCutManager, UiPlayer (Init part), and ACurveManager.</summary>
		public static Transform Hud()
		{
			var canvas = Ui("Canvas_master");
			canvas.AddComponent<Canvas>();
			var tr = canvas.transform;
			Jui(tr);
			CrossHair(tr);
			UiMarks(UiMarkManager(tr), UiMark.Mode.Fps);
			UiShortCutManager(tr);
			UiPlayer(tr);
			Go("ACurveManager").AddComponent<ACurveManager>();
			return tr;
		}

		public static UiMarkManager UiMarkManager(Transform parent)
		{
			return Ui("UiMarkManager", parent).AddComponent<UiMarkManager>();
		}

		/// <summary>6 left and 5 right shortcut buttons, each with icon, cool-time, disable, 2 select marks, name and ammo.</summary>
		public static UiShortCutManager UiShortCutManager(Transform parent)
		{
			var go = Ui("UiShortCutManager", parent, false);
			var m = go.AddComponent<UiShortCutManager>();
			var right = Ui("rightBtns", go.transform);
			UiShortCutBtn[] Btns(int n, Transform root)
			{
				var btns = new UiShortCutBtn[n];
				for (int i = 0; i < n; i++)
				{
					var b = Ui("btn" + i, root).AddComponent<UiShortCutBtn>();
					var t = b.transform;
					Set(b, "img_icon", Ui("img_icon", t).AddComponent<Image>());
					Set(b, "img_coolTime", Ui("img_coolTime", t).AddComponent<Image>());
					Set(b, "img_disable", Ui("img_disable", t).AddComponent<Image>());
					Set(b, "img_selectedMarks", new[] { Ui("mark0", t).AddComponent<Image>(), Ui("mark1", t).AddComponent<Image>() });
					Set(b, "txt_name", Text("txt_name", t));
					Set(b, "txt_ammo", Text("txt_ammo", t));
					btns[i] = b;
				}
				return btns;
			}
			Set(m, "leftBtns", Btns(6, go.transform));
			Set(m, "rightBtns", Btns(5, right.transform));
			Set(m, "rightBtnsRoot", right);
			go.SetActive(true);
			return m;
		}
	}
}
