/*
 * UI tests for the player window. They cover the character view, dragging between inventory and
 * equipment slots, trading and safe storage with an NPC, item detail buttons, weapon skill sockets
 * and the shortcut bar. Helpers turn text, button visibility, toasts and popups into strings, so
 * most checks compare one joined string. In uiSlotIdx, 1000 is the player's inventory, 2000 the
 * other side, and small numbers are equipment slots.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class InventoryUiTests
{
	/// <summary>
	/// Text of the named child.
	/// </summary>
	static string T(Component c, string child) { return c.transform.Find(child).GetComponent<Text>().text; }
	/// <summary>
	/// One digit per detail button: buy, sell, use, dump, repair, upgrade, checkIn, checkOut.
	/// "00110000" means only use and dump are shown.
	/// </summary>
	static string Btns() { var r = UiSlotItemDetail.ins.r; return string.Concat(new[] { r.btn_buy, r.btn_sell, r.btn_use, r.btn_dump, r.btn_repair, r.btn_upgrade, r.btn_checkIn, r.btn_checkOut }.Select(b => b.gameObject.activeSelf ? "1" : "0")); }
	static string Toast() { return Jui.ins.ui.cg_toast.GetComponentInChildren<Text>().text; }
	static string Popup() { return T(Jui.ins.ui.cg_yesNoPopup, "txt_msg"); }
	/// <summary>
	/// Clicks yes or no, then runs a frame so the answer is applied.
	/// </summary>
	static void Answer(bool yes) { Jui.ins.ui.cg_yesNoPopup.transform.Find(yes ? "btn_yes" : "btn_no").GetComponent<Button>().onClick.Invoke(); Engine.Step(); }
	/// <summary>
	/// Fails on any recorded exception or any log line containing "Exception".
	/// </summary>
	static void NoErrors() { Assert.Empty(Engine.exceptions); Assert.DoesNotContain(Engine.logs, l => l.Contains("Exception")); }

	[Fact]
	public void J11_CharacterWindowOpensTabsShowsDetailAndCloses()
	{
		Engine.Reset();
		var pawn = Kit.InventoryHuman();
		var up = UiPlayer.ins;
		var d = UiSlotItemDetail.ins.r;
		// Condition 80 of 100 shows as a fill of 0.2 on the slot and as 80% in the detail.
		StatStatic.Get(pawn.s.thingSs[1].stats, StatType.Condition).c = 80;
		Assert.False(up.r.root.activeSelf);
		// The info window disables the in-game controls until it is closed.
		UiPlayerInfoManager.ins.Toggle_playerInfo(true);
		Assert.True(up.r.root.activeSelf);
		Assert.False(UiControl.ins.isEnable);
		var rifle = Kit.Usi(Kit.RiflePath);
		var bread = Kit.Usi(Kit.BreadPath);
		Assert.Same(up.uiSlots[1], rifle.uiSlot);
		Assert.Same(up.uiSlots[1000], bread.uiSlot);
		Assert.Equal("Rifle 1  / Bread 1 X3", T(rifle, "txt_name") + " " + T(rifle, "txt_lv") + " " + T(rifle, "txt_quantity") + " / " + T(bread, "txt_name") + " " + T(bread, "txt_lv") + " " + T(bread, "txt_quantity"));
		Assert.Equal(0.2f, rifle.transform.Find("img_condition").GetComponent<Image>().fillAmount, 3);
		Assert.Equal("rifle", rifle.transform.Find("img_icon").GetComponent<Image>().sprite.name);
		// The dash skill and the ActiveSkill slot rows are hidden in the inventory tab.
		Assert.False(Kit.Usi(Kit.DashPath).gameObject.activeSelf);
		Assert.All((List<UiSlotLi>)Build.Get(up, "uiSlotLis"), x => Assert.Equal(x.slot.type != Slot.Type.ActiveSkill, x.gameObject.activeSelf));
		// The hand is selected by default and shows no buttons. The rifle offers only dump, and
		// the bread offers use and dump.
		Assert.Equal(Build.HandPath, up.selectedUSI.slotItemS.path);
		Assert.Equal("00000000", Btns());
		Build.Click(rifle.gameObject);
		Assert.Equal("Lv.1|Rifle|None|Power : 30 \nCondition : 80% (80/100)\nPrice : 100 G", d.txt_lv.text + "|" + d.txt_name.text + "|" + d.txt_grade.text + "|" + d.txt_stat.text);
		Assert.Equal("00010000", Btns());
		Build.Click(bread.gameObject);
		Assert.Equal("00110000", Btns());

		UiPlayerInfoManager.ins.tab.transform.Find("tgl_character").GetComponent<Toggle>().isOn = true;
		Assert.True(up.r.root_stat.activeSelf && up.r.root_journal.activeSelf && !up.r.root_unequiped.activeSelf);
		Assert.Equal("0 kills\n0 death", d.txt_stat.text);
		Assert.Equal(4, UiStat.ins.uiStatLiRoot.childCount);
		// With 2 points, row 0 goes to level 2 and leaves "1 point", and row 1 uses the last
		// point. A third raise does nothing.
		pawn.s.skillPoint = 2;
		var rows = UiStat.ins.uiStatLiRoot;
		string StatUp(int row) { Build.Click(rows.GetChild(row).Find("btn_statUp").gameObject); Engine.Step(); return ((Text)Build.Get(UiStat.ins, "txt_availableStat")).text + "|" + T(rows.GetChild(row), "txt_lv"); }
		Assert.Equal("1 point|2", StatUp(0));
		Assert.Equal("|2", StatUp(1));
		Assert.Equal("|2", StatUp(0));
		Assert.Equal(0, pawn.s.skillPoint);
		// Closing re-enables the controls, and the save holds condition 80.
		up.r.closeBtn.GetComponent<Button>().onClick.Invoke();
		Assert.False(up.r.root.activeSelf);
		Assert.True(UiControl.ins.isEnable);
		Assert.Contains("\"c\":80.0", PlayerPrefs.GetString("userS"));
		NoErrors();
	}

	[Fact]
	public void J12_DragEquipsSwapsUnequipsAndRefusesWrongType()
	{
		Engine.Reset();
		// rifles[1] is the extra rifle in 1000, and rifles[0] is the equipped one.
		var pawn = Kit.InventoryHuman(Kit.Priced(Build.ItemS(Kit.RiflePath, 1000)));
		var up = UiPlayer.ins;
		UiPlayerInfoManager.ins.Toggle_playerInfo(true);
		var bread = Kit.Usi(Kit.BreadPath);
		var oldRifle = pawn.slots[1].slotItem;
		var rifles = up.r.root.GetComponentsInChildren<UiSlotItem>(true).Where(u => u.slotItemS.path == Kit.RiflePath).ToArray();
		// Bread is refused by the weapon slot with a toast and goes back to 1000.
		Kit.Drag(bread, up.uiSlots[1].gameObject);
		Assert.Equal("Type not matched", Toast());
		Assert.Same(up.uiSlots[1000].transform, bread.transform.parent);

		// Dropping the extra rifle on slot 1 swaps them. The old instance is destroyed, and the
		// new one becomes button 0.
		Kit.Drag(rifles[1], up.uiSlots[1].gameObject);
		Engine.Run(1f);
		Assert.True(oldRifle == null);
		Assert.Equal("uiSlot_1000 1000 uiSlot 1", rifles[0].transform.parent.name + " " + rifles[0].slotItemS.uiSlotIdx + " " + rifles[1].transform.parent.name + " " + rifles[1].slotItemS.uiSlotIdx);
		Assert.Same(rifles[1].slotItemS.ins, pawn.slots[1].slotItem);
		Assert.Same(pawn.slots[1].slotItem, pawn.btnThings[0]);

		// Unequipping empties slot 1, and button 0 falls back to the hand in slot 0.
		Kit.Drag(rifles[1], up.uiSlots[1000].gameObject);
		Engine.Run(1f);
		Assert.Equal(1000, rifles[1].slotItemS.uiSlotIdx);
		Assert.True(pawn.slots[1].slotItem == null && pawn.btnThings[1] == null);
		Assert.Same(pawn.slots[0].slotItem, pawn.btnThings[0]);

		((Thing)bread.slotItemS.p).btnIndex = 1;
		// With btnIndex 1 and the cooldown cleared, bread dropped on slot 2 becomes button 1 and
		// shows its name on that shortcut.
		StatStatic.Get(bread.slotItemS.stats, StatType.CoolTime).c = 0;
		Kit.Drag(bread, up.uiSlots[2].gameObject);
		Assert.Same(up.uiSlots[2].transform, bread.transform.parent);
		Assert.True(bread.GetComponent<Image>().raycastTarget);
		Assert.Equal(2, bread.slotItemS.uiSlotIdx);
		Assert.Same(bread.slotItemS.ins, pawn.btnThings[1]);
		Assert.Equal(1, bread.slotItemS.GetBtnIdx());
		Assert.Equal(2, bread.slotItemS.datas.Get(ActorData.Type.Quantity).val);
		Assert.Equal("Bread", T(pawn.slots[2].shortCutBtn, "txt_name"));
		// A drop on nothing leaves the bread in slot 2.
		Kit.Drag(bread, null);
		Assert.Same(up.uiSlots[2].transform, bread.transform.parent);
		NoErrors();
	}

	/// <summary>
	/// Builds an inactive Smith with 500 gold and the given items. It is placed one unit in front
	/// of the player's camera with a collider and a Transaction interaction, then activated for a
	/// frame so the interact button can reach it.
	/// </summary>
	static Pawn Npc(params SlotItemS[] items)
	{
		var go = Build.Go("Smith", null, false);
		go.layer = 20;
		go.transform.SetParent(User.ins.pawn.localInput.currentCam.camTr, false);
		go.transform.localPosition = Vector3.forward;
		go.AddComponent<BoxCollider>();
		go.AddComponent<Interactable>().interactions.Add(new Interaction.Transaction { type = UiPlayer.Type.Transaction });
		var npc = go.AddComponent<Pawn>();
		npc.fullName = Kit.D("Smith");
		npc.s = Build.StartingPawn("Smith");
		npc.s.gold = 500;
		npc.s.thingSs.AddRange(items);
		go.SetActive(true);
		Engine.Step();
		return npc;
	}

	/// <summary>
	/// Writes gold, then each path minus its first seven characters plus uiSlotIdx. For example,
	/// "Things/Bread" at 1000 gives "Bread1000".
	/// </summary>
	static string Lists(params Pawn[] ps) { return string.Join(" / ", ps.Select(p => p.s.gold + ":" + string.Join(",", p.s.thingSs.Select(x => x.path.Substring(7) + x.uiSlotIdx)))); }

	[Fact]
	public void J13_TradeBuysAndSellsByButtonAndDrag()
	{
		Engine.Reset();
		var pawn = Kit.InventoryHuman();
		var npc = Npc(Build.ItemS(Kit.BreadPath, 2000), Build.ItemS(Kit.RiflePath, 2000));
		var up = UiPlayer.ins;
		var d = UiSlotItemDetail.ins.r;
		Engine.Run(0.4f);
		// The interact button opens the trade. Smith's bread at 100 G is selected, with only buy
		// shown.
		Build.Click(UiControl.ins.r.interactBtn);
		Engine.Run(0.2f);
		Assert.Equal("Smith 500G Things/Bread 10000000 100G", up.r.txt_othersName.text + " " + up.r.txt_othersGold.text + " " + up.selectedUSI.slotItemS.path + " " + Btns() + " " + d.txt_buyPrice.text);
		// Moving an item inside the player's own inventory asks nothing.
		Kit.Drag(Kit.Usi(Kit.BreadPath), up.uiSlots[1000].gameObject);
		Assert.False(Jui.ins.ui.cg_yesNoPopup.gameObject.activeSelf);
		d.btn_buy.onClick.Invoke();
		Assert.Equal("It will cost 100G. Do you want to proceed?", Popup());
		// The buy moves 100 G: the player goes from 150 to 50 and Smith from 500 to 600.
		Answer(true);
		Assert.Equal("50:Hand0,Rifle1,Bread1000,Bread1000 / 600:Rifle2000", Lists(pawn, npc));
		Assert.Contains("\"gold\":50.0", PlayerPrefs.GetString("userS"));
		var rifle = up.uiSlots[2000].items[0];
		// The rifle is refused at 50 G. At 40 G it asks, and "no" leaves it with Smith.
		Kit.Drag(rifle, up.uiSlots[1000].gameObject);
		Assert.Equal("Not enough gold.", Toast());
		Assert.Equal("uiSlot_2000 2000", rifle.transform.parent.name + " " + rifle.slotItemS.uiSlotIdx);
		npc.s.thingSs[0].price.c = 40;
		Kit.Drag(rifle, up.uiSlots[1000].gameObject);
		Assert.Equal("It will cost 40G. Do you want to proceed?", Popup());
		Answer(false);
		Assert.Equal("uiSlot_2000 2000", rifle.transform.parent.name + " " + rifle.slotItemS.uiSlotIdx);

		// In Safe mode, 2000 items offer check-out and 1000 items check-in. The bread moves both
		// ways with gold unchanged, and its owner is reset to the player.
		UiPlayer.ins.Show(UiPlayer.Type.Safe, npc);
		Engine.Step();
		Build.Click(up.uiSlots[2000].items[0].gameObject);
		Assert.Equal("00000001", Btns());
		Build.Click(up.uiSlots[1000].items[0].gameObject);
		Assert.Equal("00000010", Btns());
		d.btn_checkIn.onClick.Invoke();
		Engine.Step();
		Assert.Equal("50:Hand0,Rifle1,Bread1000 / 600:Rifle2000,Bread2000", Lists(pawn, npc));
		Build.Click(up.uiSlots[2000].items[1].gameObject);
		d.btn_checkOut.onClick.Invoke();
		Engine.Step();
		Assert.Equal("50:Hand0,Rifle1,Bread1000,Bread1000 / 600:Rifle2000", Lists(pawn, npc));
		Assert.Same(pawn, pawn.s.thingSs[3].owner);
		pawn.UseSlotItem(pawn.slots[1].slotItem);
		Engine.Run(1f);
		UiPlayer.ins.Show(UiPlayer.Type.Transaction, npc);
		Engine.Step();
		Assert.False(Kit.Usi(Kit.DashPath).gameObject.activeSelf);
		// Selling the equipped rifle pays 70 (50 to 120), clears slot 1 and hides its shortcut
		// name.
		Kit.Drag(up.uiSlots[1000].items.First(u => u.slotItemS.path == Kit.RiflePath), up.uiSlots[2000].gameObject);
		Answer(true);
		Assert.True(pawn.slots[1].slotItem == null && !pawn.slots[1].shortCutBtn.transform.Find("txt_name").gameObject.activeSelf);
		Engine.Run(1f);
		Assert.Equal("120:Hand0,Bread1000,Bread1000 / 530:Rifle2000,Rifle2000", Lists(pawn, npc));

		Kit.Drag(up.uiSlots[1000].items.First(u => u.slotItemS.path == Kit.BreadPath), up.uiSlots[2000].gameObject);
		Assert.Equal("Do you want to sell it at 70G?", Popup());
		Answer(true);
		Assert.Equal("190:Hand0,Bread1000 / 460:Rifle2000,Rifle2000,Bread2000", Lists(pawn, npc));
		// The sell button gives the same 70 G as dragging.
		Build.Click(up.uiSlots[1000].items.First(u => u.slotItemS.path == Kit.BreadPath).gameObject);
		Assert.Equal("01000000 70G", Btns() + " " + d.txt_sellPrice.text);
		d.btn_sell.onClick.Invoke();
		Answer(true);
		Assert.Equal("260:Hand0 / 390:Rifle2000,Rifle2000,Bread2000,Bread2000", Lists(pawn, npc));
		// Smith's items offer only buy.
		Build.Click(up.uiSlots[2000].items[2].gameObject);
		Assert.Equal("10000000", Btns());
		NoErrors();
	}

	[Fact]
	public void J14_ItemButtonsUpgradeRepairUseDumpCraft()
	{
		Engine.Reset();
		var pawn = Kit.InventoryHuman(Kit.Priced(Build.ItemS(Kit.TentPath, 1000)), Build.ItemS(Kit.BreadPath, 2, -1, (ActorData.Type.Quantity, 1)));
		var up = UiPlayer.ins;
		var d = UiSlotItemDetail.ins.r;
		var rifle = pawn.s.thingSs[1];
		// The rifle is at half condition, and Power gains 20 per level.
		StatStatic.Get(rifle.stats, StatType.Condition).c = 50;
		StatStatic.Get(rifle.stats, StatType.Power).r.f = 20;
		up.Show(UiPlayer.Type.RepairAndUpgrade);
		Build.Click(Kit.Usi(Kit.RiflePath).gameObject);
		Assert.Equal("00001100 10G", Btns() + " " + d.txt_repairPrice.text);
		// The upgrade costs 30 (150 to 120) and gives Lv.2, with Power at 37.5. The 10 G repair
		// then brings condition to 100% and Power to 50.
		d.btn_upgrade.onClick.Invoke();
		Assert.StartsWith("Do you want to upgrade it?\n30", Popup());
		Answer(true);
		Assert.Equal("120G Lv.2 37.5", up.r.txt_playerGold.text + " " + d.txt_lv.text + " " + StatStatic.Get(rifle.stats, StatType.Power).c);
		d.btn_repair.onClick.Invoke();
		Assert.Equal("110 50", pawn.s.gold + " " + StatStatic.Get(rifle.stats, StatType.Power).c);
		Assert.Contains("Condition : 100% (100/100)", d.txt_stat.text);
		var con = StatStatic.Get(rifle.stats, StatType.Condition);
		// With 5 G against a 10 G repair, all 5 are spent and condition rises from 50 to 75.
		con.c = 50;
		pawn.s.gold = 5;
		d.btn_repair.onClick.Invoke();
		Assert.Equal("0 75", pawn.s.gold + " " + con.c);
		Build.Click(Kit.Usi(Kit.TentPath).gameObject);
		pawn.s.gold = 10;
		// Repairing the tent leaves the 10 gold untouched. Reopening keeps the tent selected, and
		// its upgrade is refused for lack of gold.
		d.btn_repair.onClick.Invoke();
		Assert.Equal(10f, pawn.s.gold);
		up.Show(UiPlayer.Type.RepairAndUpgrade);
		Assert.Equal(Kit.TentPath, up.selectedUSI.slotItemS.path);
		d.btn_upgrade.onClick.Invoke();
		Assert.Equal("Not enough gold.", Toast());

		up.Show(UiPlayer.Type.Craft);
		up.r.root_craft.GetComponent<UiCraft>().OnClick_craft();
		pawn.pickupPosOffset = new Vector3(0, 1, 2);
		Build.Click(Kit.Usi(Kit.TentPath).gameObject);
		Assert.Equal("00110000", Btns());
		// The tent is placed at the pawn position plus the rotated pickupPosOffset, shares its
		// item data, and is kinematic with a trigger collider.
		Build.Click(d.btn_use.gameObject);
		var tent = Object.FindObjectOfType<Installable>();
		Assert.Equal(pawn.tr.position + pawn.tr.rotation * pawn.pickupPosOffset, tent.transform.position);
		Assert.Same(pawn.s.thingSs[3], tent.s);
		Engine.Step();
		Assert.True(tent.rg.isKinematic && tent.GetComponent<Collider>().isTrigger);
		tent.transform.rotation = Quaternion.Euler(0, 45, 0);
		Engine.Step();
		Assert.Equal(pawn.tr.rotation, tent.transform.rotation);
		Input.SetKey(KeyCode.I, true);
		Engine.Run(0.2f);
		tent.transform.rotation = Quaternion.Euler(0, 45, 0);
		Engine.Step();
		Assert.Equal(Quaternion.Euler(0, 45, 0), tent.transform.rotation);

		UiSlotItem Bread() { return up.uiSlots[1000].items.First(u => u.slotItemS.path == Kit.BreadPath); }
		var bread = Bread().slotItemS;
		Build.Click(Bread().gameObject);
		Build.Click(d.btn_use.gameObject);
		Engine.Step();
		Assert.Equal("X2", T(Bread(), "txt_quantity"));
		var eaten = pawn.slots[2].slotItem.s;
		up.SetInvenType(UiPlayer.Type.Invetory);
		Build.Click(up.uiSlots[2].items[0].gameObject);
		// The first press leaves quantity 1. A press 1.2 s later consumes it, and the entry and
		// slot empty.
		Build.Click(d.btn_use.gameObject);
		Assert.Equal(1, eaten.datas.Get(ActorData.Type.Quantity).val);
		Engine.Run(1.2f);
		Build.Click(d.btn_use.gameObject);
		Assert.DoesNotContain(eaten, pawn.s.thingSs);
		Assert.True(pawn.slots[2].slotItem == null);
		Build.Click(Bread().gameObject);
		// Dumping removes the bread from the list and from the save.
		Build.Click(d.btn_dump.gameObject);
		Assert.DoesNotContain(bread, pawn.s.thingSs);
		Assert.DoesNotContain(Kit.BreadPath, PlayerPrefs.GetString("userS"));
		NoErrors();
	}

	[Fact]
	public void J15_SkillSocketsOnWeapons()
	{
		Engine.Reset();
		var rifle2 = Kit.Priced(Build.ItemS(Kit.RiflePath, 1000));
		rifle2.socketeds.AddRange(new[] { "", "" });
		var pawn = Kit.InventoryHuman(rifle2);
		var up = UiPlayer.ins;
		up.Show(UiPlayer.Type.Skill);
		Engine.Step();
		var lis = up.r.root_uiSkillLis.GetComponentsInChildren<UiSkillLi>();
		var rifle = pawn.slots[1].slotItem;
		var skills = pawn.slots.FindAll(x => x.type == Slot.Type.ActiveSkill);
		// Gives the rifle's socket paths, then 1/0 for each socket icon in row 1, then 1/0 for
		// each ActiveSkill slot holding an item.
		string Sockets() { return string.Join(",", rifle.s.socketeds) + "|" + string.Concat(lis[1].slots.Select(x => x.transform.Find("img_icon").gameObject.activeSelf ? "1" : "0")) + "|" + string.Concat(skills.Select(x => x.slotItem ? "1" : "0")); }
		Assert.Equal("Things/Hand/타입,Rifle/타입,Empty Slot/", string.Join(",", lis.Select(l => l.txt_thingName.text + "/" + l.txt_thingType.text)));
		var dash = Kit.Usi(Kit.DashPath);
		Assert.Same(dash, up.selectedUSI);
		// Dash is refused on the empty row and on the hand. On rifle socket 0 it shows at once,
		// but it reaches a skill slot only after the rifle is used.
		Kit.Drag(dash, lis[2].slots[0].gameObject);
		Assert.Equal("Equip a item in the inventory tap first.", Toast());
		Kit.Drag(dash, lis[0].slots[0].gameObject);
		Assert.Equal("Invalid equipment type", Toast());
		Kit.Drag(dash, lis[1].slots[0].gameObject);
		Assert.Equal(Kit.DashPath + ",|10|00", Sockets());
		pawn.UseSlotItem(rifle);
		Engine.Run(1f);
		Assert.Equal(Kit.DashPath + ",|10|10", Sockets());
		// Moving dash to socket 1 shifts it to the second skill slot, and dragging it back
		// restores the first.
		Kit.Drag(dash, lis[1].slots[1].gameObject);
		Assert.Equal("," + Kit.DashPath + "|01|01", Sockets());
		Kit.Drag(lis[1].slots[1], lis[1].slots[0].gameObject);
		Assert.Equal(Kit.DashPath + ",|10|10", Sockets());
		Assert.Equal("Dash", T(skills[0].shortCutBtn, "txt_name"));
		// Dropping a socket on nothing clears it and its skill slot.
		Kit.Drag(lis[1].slots[0], null);
		Assert.Equal(",|00|00", Sockets());
		up.SetInvenType(UiPlayer.Type.Invetory);
		// After the extra rifle is equipped, dash goes into its first socket.
		Kit.Drag(up.uiSlots[1000].items.First(u => u.slotItemS == rifle2), up.uiSlots[1].gameObject);
		Engine.Run(1f);
		up.SetInvenType(UiPlayer.Type.Skill);
		Engine.Step();
		Kit.Drag(dash, up.r.root_uiSkillLis.GetComponentsInChildren<UiSkillLi>()[1].slots[0].gameObject);
		Assert.Equal(Kit.DashPath + ",", string.Join(",", rifle2.socketeds));
		var li = up.r.root_uiSkillLis.GetComponentsInChildren<UiSkillLi>()[1];
		// Init(null) hides the row's socket icons.
		li.Init(null);
		Assert.False(li.slots[0].transform.Find("img_icon").gameObject.activeSelf);
		NoErrors();
	}

	[Fact]
	public void J16_ShortcutBarShowsCooldownAmmoAndUsesItems()
	{
		Engine.Reset();
		Kit.Ammo();
		Kit.InvItem<Thing>("Things/Grenade", Thing.Type.Grenade, Slot.Type.WeaponB);
		var pawn = Kit.InventoryHuman(Build.ItemS("ammo", 1000, -1, (ActorData.Type.Quantity, 90)), Build.ItemS(Kit.BreadPath, 2, -1, (ActorData.Type.Quantity, 2)), Build.ItemS("Things/Grenade", 5, -1, (ActorData.Type.Quantity, 3)));
		var m = UiShortCutManager.ins;
		var right = (GameObject)Build.Get(m, "rightBtnsRoot");
		var btns = pawn.slots.Select(x => x.shortCutBtn).ToArray();
		string On(UiShortCutBtn b, params string[] ns) { return string.Concat(ns.Select(n => b.transform.Find(n).gameObject.activeSelf ? "1" : "0")); }
		// Each shortcut shows its name, then flags for icon, cooldown, disabled, mark0 and mark1,
		// then its ammo text.
		string Bar() { return string.Join(",", btns.Select(b => T(b, "txt_name") + On(b, "img_icon", "img_coolTime", "img_disable", "mark0", "mark1") + ":" + T(b, "txt_ammo"))); }
		Assert.False(right.activeSelf);
		Assert.Equal("Things/Hand10010:,Rifle10001:90,Bread11000:2,00000:,00000:,Grenade10000:∞ 3", Bar());
		var cool = StatStatic.Get(pawn.slots[2].slotItem.s.stats, StatType.CoolTime);
		var fill = btns[2].transform.Find("img_coolTime").GetComponent<Image>();
		// The bread cooldown counts down, and the fill is the remaining time over 2, the value a
		// use sets it to below.
		var c = cool.c;
		Engine.Run(0.1f);
		Assert.Equal(c - 0.1f, cool.c, 4);
		Assert.Equal(cool.c / 2, fill.fillAmount, 4);
		// A magazine of 30 gives "30/90". With canUse false, the grenade's disabled image shows
		// after the update.
		pawn.slots[1].slotItem.s.datas.Add(new ActorData { type = ActorData.Type.AmmoInMag, val = 30 });
		pawn.slots[5].slotItem.s.canUse = false;
		m.UpdateAllShortcusts();
		Engine.Run(2f);
		Assert.Equal("30/90 1", T(btns[1], "txt_ammo") + " " + On(btns[5], "img_disable"));
		// One click eats a bread and starts the 2 s cooldown, and a second click during it eats
		// nothing.
		m.OnClick_shortCut(2);
		Assert.Equal("2 1", cool.c + " " + pawn.slots[2].slotItem.s.datas[0].val);
		m.OnClick_shortCut(2);
		Assert.Equal(1, pawn.slots[2].slotItem.s.datas[0].val);

		// With dash socketed, the rifle becomes button 0 and the hand -1. Dash shows on shortcut
		// 3, and using it starts its cooldown.
		pawn.s.thingSs[1].socketeds[0] = Kit.DashPath;
		m.OnClick_shortCut(1);
		Engine.Run(1f);
		Assert.Same(pawn.slots[1].slotItem, pawn.btnThings[0]);
		Assert.Equal("-1 0 Dash 1", pawn.s.thingSs[0].GetBtnIdx() + " " + pawn.s.thingSs[1].GetBtnIdx() + " " + T(btns[3], "txt_name") + " " + On(btns[1], "mark0"));
		m.OnClick_shortCut(3);
		Assert.True(pawn.anim.GetCurrentAnimatorStateInfo(0).IsName("dash"));
		Assert.False(((Skill)pawn.slots[3].slotItem).isCoolTimeEnd);
		var breadS = pawn.slots[2].slotItem.s;
		UiPlayer.ins.Show(UiPlayer.Type.Invetory);
		Build.Click(UiPlayer.ins.uiSlots[2].items[0].gameObject);
		// A click on the dumped bread's shortcut leaves its data at 1.
		Build.Click(UiSlotItemDetail.ins.r.btn_dump.gameObject);
		cool.c = 0;
		m.OnClick_shortCut(2);
		Assert.Equal(1, breadS.datas.Get(ActorData.Type.Quantity).val);

		// A seven-slot pawn makes the manager build 11 buttons and show the right-hand group.
		var seven = Build.Go("seven", null, false).AddComponent<Pawn>();
		for (int i = 0; i < 7; i++) seven.slots.Add(Build.Go("slot" + i, seven.transform).AddComponent<Slot>());
		seven.gameObject.SetActive(true);
		m.InitAllShortcuts(seven);
		Assert.True(right.activeSelf);
		Assert.Equal(11, ((UiShortCutBtn[])Build.Get(m, "shortCutBtns")).Length);
		NoErrors();
	}
}
