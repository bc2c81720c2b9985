// The popups object (Jui) with the named children its methods look up, as the scene holds it.
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		public static Jui Jui(Transform parent)
		{
			// The root stays inactive until every ui field and audio clip is filled, so Jui wakes
			// only once its references are complete.
			var go = Ui("Jui", parent, false);
			// The AudioSource is added before Jui, so it is already on the object when Jui wakes.
			go.AddComponent<AudioSource>();
			var jui = go.AddComponent<Jui>();
			// ui is the component's own holder object; its fields are filled in place rather than
			// replaced.
			var ui = jui.ui;
			var tr = go.transform;

			// Each popup comes from Panel, so it starts inactive; its message, buttons and slider
			// are children of that panel.
			ui.cg_yesNoPopup = Panel<CanvasGroup>("cg_yesNoPopup", tr);
			Text("txt_msg", ui.cg_yesNoPopup.transform);
			Button("btn_yes", ui.cg_yesNoPopup.transform);
			Button("btn_no", ui.cg_yesNoPopup.transform);

			ui.cg_slidePopup = Panel<CanvasGroup>("cg_slidePopup", tr);
			Ui("Slider", ui.cg_slidePopup.transform).AddComponent<Slider>();
			Button("Button_ok", ui.cg_slidePopup.transform);
			Button("Button_cancle", ui.cg_slidePopup.transform);
			Text("Text_msg", ui.cg_slidePopup.transform);

			ui.cg_progress = Panel<CanvasGroup>("cg_progress", tr);
			Text("Text_msg", ui.cg_progress.transform);
			Ui("Slider", ui.cg_progress.transform).AddComponent<Slider>();

			ui.cg_numberKeyPad = Panel<CanvasGroup>("cg_numberKeyPad", tr);
			// The keypad's ok and cancel buttons sit under the "pn_keys" child, not directly under
			// the keypad panel.
			var keys = Ui("pn_keys", ui.cg_numberKeyPad.transform).transform;
			Button("btn_ok", keys);
			Button("btn_cancle", keys);

			ui.cg_dialog = Panel<CanvasGroup>("cg_dialog", tr);
			Text("txt_msg", ui.cg_dialog.transform);
			ui.cg_toast = Panel<CanvasGroup>("cg_toast", tr);
			Text("txt_msg", ui.cg_toast.transform);
			ui.cg_reward = Panel<CanvasGroup>("cg_reward", tr);

			ui.rt_select = Panel<RectTransform>("rt_select", tr);
			// The select popup nests two levels deep: rt_select > popup, holding txt_title and sr
			// > content.
			var popup = Ui("popup", ui.rt_select).transform;
			Text("txt_title", popup);
			Ui("content", Ui("sr", popup).transform);
			ui.rt_levelUp = Panel<RectTransform>("rt_levelUp", tr);

			ui.root_popupOk = Panel<RectTransform>("root_popupOk", tr);
			// root_popupOk and root_popupInputField are RectTransforms, so they are passed
			// directly as parents.
			Text("txt_msg", ui.root_popupOk);
			Button("btn_ok", ui.root_popupOk);
			ui.root_popupInputField = Panel<RectTransform>("root_popupInputField", tr);
			Text("txt_title", ui.root_popupInputField);
			Ui("InputField", ui.root_popupInputField).AddComponent<InputField>();
			Button("btn_ok", ui.root_popupInputField);

			// These Texts sit directly under Jui's root rather than inside a panel. The game and
			// main messages start hidden, while the console is left visible.
			ui.txt_sliderPopupVal = Text("txt_sliderPopupVal", tr);
			ui.txt_numberKeyPadNumber = Text("txt_numberKeyPadNumber", tr);
			ui.txt_gameMsg = Text("txt_gameMsg", tr);
			ui.txt_gameMsg.gameObject.SetActive(false);
			ui.txt_mainMsg = Text("txt_mainMsg", tr);
			ui.txt_mainMsg.gameObject.SetActive(false);
			ui.consoleGo = Ui("console", tr);
			ui.txt_console = Text("txt_console", ui.consoleGo.transform);
			// The dialog's second text sits inside cg_dialog, next to its txt_msg.
			ui.txt_dialogLeftT = Text("txt_dialogLeftT", ui.cg_dialog.transform);
			ui.img_screen = Ui("img_screen", tr, false).AddComponent<Image>();

			// A prefab root is made with Go, not Ui, so it needs its RectTransform added by hand;
			// Button and txt_msg follow.
			var btn = Prefab("p_selectBtn");
			btn.AddComponent<RectTransform>();
			btn.AddComponent<Button>();
			Text("txt_msg", btn.transform);
			ui.p_selectBtn = btn;

			var ac = jui.aClip;
			// aClip is filled in place like ui. The number clips are stored in order, at indexes 0
			// to 2.
			ac.error = new AudioClip("error"); ac.notice = new AudioClip("notice"); ac.typeWriter = new AudioClip("typeWriter", 0.05f);
			ac.number = new[] { new AudioClip("1"), new AudioClip("2"), new AudioClip("3") };
			ac.ready = new AudioClip("ready"); ac.start = new AudioClip("start");
			go.SetActive(true);
			return jui;
		}

		/// <summary>
		/// All builders obtain prefab roots through this one Engine call.
		/// </summary>
		public static GameObject Prefab(string name) { return Engine.Prefab(name); }
	}
}
