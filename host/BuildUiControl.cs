// The HUD controls prefab (UiControl) that the local pawn's LocalInput instantiates: bars, overlays, attack buttons,
// the interact button (wired to OnClick_interact) and the touch joystick.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>
		/// Builds the prefab top-down: the root gets its RectTransform before any child is added,
		/// then each child is hung under tr and stored in ui.r.
		/// </summary>
		public static UiControl UiControl()
		{
			var go = Prefab("UiControl");
			go.AddComponent<RectTransform>();
			var tr = go.transform;
			// Set hands back the component it was given, so ui is the UiControl with
			// checkInteractable already set to true.
			var ui = Set(go.AddComponent<UiControl>(), "checkInteractable", true);
			var r = ui.r;
			r.img_hpBar = Ui("img_hpBar", tr).AddComponent<Image>();
			r.img_staminaBar = Ui("img_staminaBar", tr).AddComponent<Image>();
			r.cr_dmg = Ui("cr_dmg", tr, false).AddComponent<Image>().canvasRenderer;
			r.cr_buff = Ui("cr_buff", tr, false).AddComponent<Image>().canvasRenderer;
			r.cr_areaWarning = Ui("cr_areaWarning", tr, false).AddComponent<Image>().canvasRenderer;
			// Both arrays have length 2 and are filled in the same loop, so atkBtns[i] is always
			// the GameObject of attackBtnImgs[i]; changing the button count means changing all
			// three 2s together.
			r.atkBtns = new GameObject[2];
			r.attackBtnImgs = new Image[2];
			for (int i = 0; i < 2; i++)
			{
				r.attackBtnImgs[i] = Ui("btn_attack" + i, tr).AddComponent<Image>();
				r.atkBtns[i] = r.attackBtnImgs[i].gameObject;
			}
			r.img_hand = Ui("img_hand", tr).AddComponent<Image>();
			r.txt_speed = Text("txt_speed", tr);
			r.interactBtn = Button("btn_interact", tr, ui.OnClick_interact).gameObject;
			r.interactBtn.SetActive(false);
			r.tr_JoysticOuter = Ui("joystickOuter", tr).transform;
			// The inner joystick is a child of the outer one, so it moves whenever the outer one
			// moves.
			r.tr_JoysticInner = Ui("joystickInner", r.tr_JoysticOuter).transform;
			return ui;
		}
	}
}
