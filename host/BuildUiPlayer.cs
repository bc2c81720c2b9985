// The character window as the scene holds it: UiPlayer (R refs, uiSlots 1000 = own items, 2000 = the other's), its prefabs
// (item, slot row, skill row with sockets), UiSlotItemDetail with its inspector-wired buttons, UiStat, UiCraft,
// UiPlayerInfoManager's tabs, and the scene's SlotItemManager (grades) that the window reads.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>
		/// Makes a UI object carrying a UiSlot and stamps its uiSlotIdx; the craft slots and the
		/// slot row prefab use 0, while the two inventory slots use 1000 and 2000, the same numbers
		/// as their uiSlots keys.
		/// </summary>
		static UiSlot UiSlotAt(string name, Transform parent, int idx)
		{
			var slot = Ui(name, parent).AddComponent<UiSlot>();
			slot.uiSlotIdx = idx;
			return slot;
		}

		/// <summary>The window (root open until UiPlayerInfoManager.Start closes it) and UiPlayerInfoManager (tabs, close button).</summary>
		public static UiPlayer UiPlayer(Transform parent, int skillSockets = 2)
		{
			// The window is created inactive and only activated near the end, so its components
			// wake after every reference below has been assigned.
			var go = Ui("UiPlayer", parent, false);
			var up = go.AddComponent<global::UiPlayer>();
			var r = up.r;
			r.root = Ui("root", go.transform);
			var root = r.root.transform;
			// closeBtn sits beside root, not under it, and starts hidden; its click listener can
			// only be added further down, once the manager exists.
			r.closeBtn = Button("closeBtn", go.transform).gameObject;
			r.closeBtn.SetActive(false);

			r.root_craft = Ui("root_craft", root);
			var craft = r.root_craft.AddComponent<UiCraft>();
			craft.uiSlot_tools = UiSlotAt("uiSlot_tools", r.root_craft.transform, 0);
			// Both craft slots carry index 0, unlike the inventory slots.
			craft.uiSlot_ingredients = UiSlotAt("uiSlot_ingredients", r.root_craft.transform, 0);

			r.root_equiped = Ui("root_equiped", root);
			r.sr_uiSlotLis = Ui("sr_uiSlotLis", r.root_equiped.transform).AddComponent<ScrollRect>();
			r.root_uiSlotLis = Ui("content", r.sr_uiSlotLis.transform).transform;
			r.root_equipedSkills = Ui("root_equipedSkills", root);
			r.sr_uiSkillLis = Ui("sr_uiSkillLis", r.root_equipedSkills.transform).AddComponent<ScrollRect>();
			r.root_uiSkillLis = Ui("content", r.sr_uiSkillLis.transform).transform;
			r.txt_playerSkillGold = Text("txt_playerSkillGold", r.root_equipedSkills.transform);

			r.root_unequiped = Ui("root_unequiped", root);
			r.txt_playersName = Text("txt_playersName", r.root_unequiped.transform);
			r.txt_playerGold = Text("txt_playerGold", r.root_unequiped.transform);
			r.txt_playerInvenWeight = Text("txt_playerInvenWeight", r.root_unequiped.transform);
			// The uiSlots key and the slot's uiSlotIdx must match: 1000 for the player's own slot
			// under root_unequiped, 2000 for the other party's slot under root_others.
			up.uiSlots.Add(1000, UiSlotAt("uiSlot_1000", r.root_unequiped.transform, 1000));
			r.root_others = Ui("root_others", root);
			r.txt_othersName = Text("txt_othersName", r.root_others.transform);
			r.txt_othersGold = Text("txt_othersGold", r.root_others.transform);
			up.uiSlots.Add(2000, UiSlotAt("uiSlot_2000", r.root_others.transform, 2000));
			r.root_journal = Ui("root_journal", root);

			r.root_stat = Ui("root_stat", root);
			var stat = r.root_stat.AddComponent<UiStat>();
			stat.uiStatLiRoot = Ui("uiStatLiRoot", r.root_stat.transform).transform;
			Set(stat, "txt_availableStat", Text("txt_availableStat", r.root_stat.transform));
			// The stat row prefab gets no script of its own, only the children txt_stat, txt_lv
			// and btn_statUp; btn_statUp is given no listener here.
			stat.p_uiStatLi = Prefab("p_uiStatLi");
			stat.p_uiStatLi.AddComponent<RectTransform>();
			Text("txt_stat", stat.p_uiStatLi.transform);
			Text("txt_lv", stat.p_uiStatLi.transform);
			Button("btn_statUp", stat.p_uiStatLi.transform);

			// The item prefab is built once and shared, so r.p_itemSlot and the slot row's
			// p_uiSlotItem point to the same object.
			r.p_itemSlot = ItemSlotPrefab();
			r.p_slotLi = Prefab("p_slotLi").AddComponent<UiSlotLi>();
			var li = r.p_slotLi.transform;
			li.gameObject.AddComponent<RectTransform>();
			r.p_slotLi.txt_title = Text("txt_title", li);
			r.p_slotLi.txt_maxLv = Text("txt_maxLv", li);
			r.p_slotLi.txt_tpye = Text("txt_tpye", li);
			r.p_slotLi.p_uiSlotItem = r.p_itemSlot;
			// The row's own slot is not stored in any field.
			UiSlotAt("uiSlot", li, 0);

			var sk = r.p_uiSkillLi = Prefab("p_uiSkillLi").AddComponent<UiSkillLi>();
			sk.gameObject.AddComponent<RectTransform>();
			sk.txt_thingName = Text("txt_thingName", sk.transform);
			sk.txt_thingLv = Text("txt_thingLv", sk.transform);
			sk.txt_thingType = Text("txt_thingType", sk.transform);
			Set(sk, "img_icon", Ui("img_icon", sk.transform).AddComponent<Image>());
			// One UiSkillLiSlot per socket, each with its own img_icon created inactive, appended
			// to sk.slots in index order; a skillSockets of 0 leaves slots empty.
			for (int i = 0; i < skillSockets; i++)
			{
				var socket = Ui("socket" + i, sk.transform).AddComponent<UiSkillLiSlot>();
				Set(socket, "img_icon", Ui("img_icon", socket.transform, false).AddComponent<Image>());
				sk.slots.Add(socket);
			}

			// The detail panel lives under root, so it is hidden whenever root is; each price text
			// is a child of the button it labels.
			var d = Ui("UiSlotItemDetail", root).AddComponent<UiSlotItemDetail>();
			var dt = d.transform;
			d.r.txt_lv = Text("txt_lv", dt); d.r.txt_grade = Text("txt_grade", dt); d.r.txt_name = Text("txt_name", dt);
			d.r.txt_description = Text("txt_description", dt); d.r.txt_stat = Text("txt_stat", dt); d.r.txt_option = Text("txt_option", dt);
			d.r.btn_buy = Button("btn_buy", dt, d.OnClick_buy); d.r.txt_buyPrice = Text("txt_buyPrice", d.r.btn_buy.transform);
			d.r.btn_sell = Button("btn_sell", dt, d.OnClick_sell); d.r.txt_sellPrice = Text("txt_sellPrice", d.r.btn_sell.transform);
			// Use and Dump are bound to the UiPlayer instead of the detail panel, and checkOut
			// gets no price text.
			d.r.btn_use = Button("btn_use", dt, up.Use);
			d.r.btn_dump = Button("btn_dump", dt, up.Dump);
			d.r.btn_repair = Button("btn_repair", dt, d.OnClick_repair); d.r.txt_repairPrice = Text("txt_repairPrice", d.r.btn_repair.transform);
			d.r.btn_upgrade = Button("btn_upgrade", dt, d.OnClick_upgrade); d.r.txt_upgradePrice = Text("txt_upgradePrice", d.r.btn_upgrade.transform);
			d.r.btn_checkIn = Button("btn_checkIn", dt, d.OnClick_checkIn); d.r.txt_checkInPrice = Text("txt_checkInPrice", d.r.btn_checkIn.transform);
			d.r.btn_checkOut = Button("btn_checkOut", dt, d.OnClick_checkOut);

			// The manager is a sibling of the window under parent and, like the window, starts
			// inactive.
			var mgr = Ui("UiPlayerInfoManager", parent, false).AddComponent<UiPlayerInfoManager>();
			mgr.tab = Ui("tab", mgr.transform, false);
			// The manager's toggleAvailables dictionary is read out by field name and filled in
			// place, so each tab toggle is marked available in the manager's own dictionary.
			var available = (Dictionary<Toggle, bool>)Get(mgr, "toggleAvailables");
			foreach (var name in new[] { "tgl_inventory", "tgl_craft", "tgl_skill", "tgl_character" })
			{
				var tgl = Ui(name, mgr.tab.transform).AddComponent<Toggle>();
				// Each toggle is registered with itself as the argument, so the single
				// OnToggle_tabs handler can tell the four tabs apart.
				tgl.onValueChanged.AddPersistentListener<Toggle>(mgr.OnToggle_tabs, tgl);
				available[tgl] = true;
			}
			// Wired only now because the manager did not exist when closeBtn was made; a click
			// passes false to Toggle_playerInfo.
			r.closeBtn.GetComponent<Button>().onClick.AddPersistentListener<bool>(mgr.Toggle_playerInfo, false);

			// A SlotItemManager is built only while SlotItemManager.ins is unset, and before
			// either object is activated.
			if (!global::SlotItemManager.ins) SlotItemManager();
			// The window is activated first, then the manager, and only after every reference
			// above is in place.
			go.SetActive(true);
			mgr.gameObject.SetActive(true);
			return up;
		}

		/// <summary>The item icon prefab (UiSlotItem) of the character window.</summary>
		public static UiSlotItem ItemSlotPrefab()
		{
			// The root keeps an Image of its own besides the six child images.
			var p = Prefab("p_itemSlot");
			p.AddComponent<Image>();
			var usi = p.AddComponent<UiSlotItem>();
			// Each child object is named after the UiSlotItem field it fills, so a single string
			// serves both as the object name and as the field name.
			foreach (var n in new[] { "img_bg", "img_icon", "img_condition", "img_selectMark", "img_gloss", "img_disable" })
				Set(usi, n, Ui(n, p.transform).AddComponent<Image>());
			foreach (var n in new[] { "txt_name", "txt_lv", "txt_quantity", "txt_equiped" })
				Set(usi, n, Text(n, p.transform));
			((Text)Get(usi, "txt_equiped")).gameObject.SetActive(false);
			return usi;
		}

		/// <summary>SlotItemManager with a name and colour per grade (item backgrounds, detail grade).</summary>
		public static SlotItemManager SlotItemManager()
		{
			// One GradeInfo per Grade value, in enum order, named by the enum name in both
			// languages and coloured white.
			var m = Go("SlotItemManager").AddComponent<SlotItemManager>();
			foreach (Grade g in System.Enum.GetValues(typeof(Grade)))
				m.grades.Add(new GradeInfo { grade = g, name = new JLang.Data(g.ToString(), g.ToString()), color = Color.white });
			return m;
		}
	}
}
