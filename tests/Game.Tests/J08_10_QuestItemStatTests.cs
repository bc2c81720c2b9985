/*
 * Tests for quests, slot items and stat maths, built with Kit and Build on the Host test engine.
 * One five-step quest is played from offer to reward through kills, a gather, movement, talking
 * and delivery, and a saved quest is resumed partway. Item tests check where instances live,
 * usable flags, prices, upgrade chances, cooldowns and consumption. Stat tests check level
 * scaling, display text, mastery and condition effects, requirements and faction lookup.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using UnityEngine;
using Xunit;

public class QuestItemStatTests
{
	/// <summary>
	/// Turns a params array into a List.
	/// </summary>
	static List<T> L<T>(params T[] a) { return a.ToList(); }

	/// <summary>
	/// Builds a stat with current c, level l and max m. Its reference has the same type, with i and
	/// f that UpdateStatSs turns into i + f*(l-1).
	/// </summary>
	static StatS Stat(StatType t, float c, float i, float f = 0, int l = 1, float m = 0)
	{
		return new StatS { t = t, c = c, l = l, m = m, r = new StatR { t = t, i = i, f = f } };
	}

	/// <summary>
	/// Quest 7 has five steps: kill two wolves, gather one herb, reach two points within radius 1
	/// (the first one marked), talk to Smith, then deliver to Smith. Kills are saved under the wolf
	/// path "wolf".
	/// </summary>
	static Quest FullQuest(out PawnCreature wolf)
	{
		wolf = Build.Prefab("wolf").AddComponent<PawnCreature>();
		wolf.fullName = Kit.D("Wolf");
		wolf.s.path = "wolf";
		return Kit.Quest(7,
			new QuestStep.Kill { datas = L(new QuestStep.Kill.Data { actor = wolf, targetCnt = 2 }) },
			new QuestStep.Gather { datas = L(new QuestStep.Gather.Data { thing = Kit.Item<Thing>("herb", Thing.Type.RawMaterial), targetCnt = 1 }) },
			new QuestStep.MoveTo { title = Kit.D("Go"), datas = L(new QuestStep.MoveTo.Data { pos = new Vector3(10, 0, 0), radius = 1, showPosMark = true },
				new QuestStep.MoveTo.Data { pos = new Vector3(20, 0, 0), radius = 1 }) },
			new QuestStep.TalkTo { title = Kit.D("Talk"), datas = L(new QuestStep.TalkTo.Data { actorName = "Smith", dials = L(Kit.D("Hi")) }) },
			new QuestStep.SendTo { title = Kit.D("Send"), dials = L(Kit.D("Here")), datas = L(new QuestStep.SendTo.Data { to = "Smith" }) });
	}

	/// <summary>
	/// A level-1 pawn with no items and the given quest states.
	/// </summary>
	static PawnS QuestPawn(params QuestS[] questSs)
	{
		return new PawnS { lv = 1, thingSs = L<SlotItemS>(), questSs = questSs.ToList() };
	}

	[Fact]
	public void J8_QuestOfferedAcceptedAdvancedAndRewarded()
	{
		Engine.Reset();
		var q = FullQuest(out var wolf);
		var w = Kit.QuestWorld(QuestPawn(), ((QuestStep.Gather)q.steps[1]).datas.Select(d => d.thing), q);
		var state = (UnityEngine.UI.Text)Build.Get(w.ui, "txt_questState");
		// Two frames let the elder set up one quest offer. It is not started yet and shows the
		// "Quest" mark.
		Engine.Step(); Engine.Step();
		var offer = Assert.IsType<Interaction.Quest>(Assert.Single(w.elder.interactions));
		Assert.False(offer.isIng);
		Assert.NotNull(offer.uiMark.transform.Find("Quest"));

		// Running 3 s plays the dialogue up to the acceptance popup. Answering yes stores quest 7,
		// switches the mark to "QuestStarted" and shows the kill counter.
		w.elder.OnInteract(w.pawn);
		Engine.Run(3);
		Assert.EndsWith("Do you accept this quest?", w.jui.ui.cg_yesNoPopup.GetComponentInChildren<UnityEngine.UI.Text>().text);
		Build.Click(w.jui.ui.cg_yesNoPopup.transform.Find("btn_yes").gameObject);
		Assert.Equal(7, w.pawn.s.questSs[0].id);
		Assert.True(offer.isIng);
		Assert.NotNull(offer.uiMark.transform.Find("QuestStarted"));
		Assert.Equal("Wolf : 0/2", state.text);

		// A hit from the pawn on a fresh wolf counts as a kill and is saved at once. The second
		// kill ends the step.
		Object.Instantiate(wolf).OnHit(new DmgInfo { from = w.pawn });
		Assert.Equal("Wolf : 1/2", state.text);
		Assert.Contains("\"wolf\":1", PlayerPrefs.GetString("userS"));
		Object.Instantiate(wolf).OnHit(new DmgInfo { from = w.pawn });
		Assert.Equal("herb : 0/1", state.text);

		var herb = Build.Go("herb").AddComponent<Thing>();
		herb.s.path = "herb";
		var take = herb.gameObject.AddComponent<Interactable>();
		take.interactions.Add(new Interaction.Take { thing = herb });
		// Taking the herb puts it in inventory slot 1000 and destroys it in the world, which ends
		// the gather step.
		take.OnInteract(w.pawn);
		Engine.Step();
		Assert.Equal(1000, Assert.Single(w.pawn.s.thingSs).uiSlotIdx);
		Assert.True(herb == null);
		Assert.Equal("Go", state.text);

		// The first point advances stepDataIdx to 1. The second ends the step and moves the
		// objective marker onto Smith.
		w.pawn.tr.position = new Vector3(10, 0, 0);
		Engine.Run(0.3f);
		Assert.Equal(1, w.pawn.s.questSs[0].stepDataIdx);
		w.pawn.tr.position = new Vector3(20, 0, 0);
		Engine.Run(0.3f);
		Assert.Equal("Talk", state.text);
		var objective = QuestManager.ins.transform.Find("uiMarkCtrl_objective");
		Assert.True(objective.gameObject.activeSelf && objective.position == w.smith.transform.position);

		// Each Smith interaction runs 3 s of dialogue. The first ends the talk step, and the
		// second ends the delivery, completing the quest.
		w.smith.OnInteract(w.pawn);
		Engine.Run(3);
		Assert.Equal("Send", state.text);
		w.smith.OnInteract(w.pawn);
		Engine.Run(3);
		Assert.True(w.pawn.s.questSs[0].isCompleted);
		// The reward adds 50 gold to an empty purse. Both NPCs lose their quest interactions, and
		// completion is saved.
		Assert.Equal(50, w.pawn.s.gold);
		Assert.Empty(w.elder.interactions);
		Assert.Empty(w.smith.interactions);
		Assert.Equal("Done\n\nThanks\n\n Gold +50\n Exp +10", w.jui.ui.root_popupOk.Find("txt_msg").GetComponent<UnityEngine.UI.Text>().text);
		Assert.Contains("\"isCompleted\":true", PlayerPrefs.GetString("userS"));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J8_QuestInProgressResumesAfterACompletedOne()
	{
		Engine.Reset();
		var q = FullQuest(out _);
		// Quest 1 is done. Quest 7 is at step 2, data 1, so only the second point is left.
		var w = Kit.QuestWorld(QuestPawn(new QuestS { id = 1, isCompleted = true }, new QuestS { id = 7, stepIdx = 2, stepDataIdx = 1 }), new SlotItem[0], Kit.Quest(1), q);
		Engine.Step(); Engine.Step();
		// Only quest 7 is offered, already in progress, and it is now at index 0 of questSs.
		var resumed = Assert.IsType<Interaction.Quest>(Assert.Single(w.elder.interactions));
		Assert.Same(q, resumed.quest);
		Assert.True(resumed.isIng);
		Assert.NotNull(resumed.uiMark.transform.Find("QuestStarted"));
		Assert.Equal(7, w.pawn.s.questSs[0].id);
		// Reaching (20, 0, 0) ends the MoveTo step, so stepIdx becomes 3.
		w.pawn.tr.position = new Vector3(20, 0, 0);
		Engine.Run(0.3f);
		Assert.Equal(3, w.pawn.s.questSs[0].stepIdx);
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J9_SlotsPricesUpgradeChanceAndItemUse()
	{
		Engine.Reset();
		var ammo = Kit.Item<Ammo>("Things/Ammo", Thing.Type.Ammo);
		ammo.p_shot = Build.Prefab("shot").AddComponent<Shot>();
		var gun = Kit.Item<WeaponBase>("Things/Gun", Thing.Type.Pistol, (StatType.Power, 30), (StatType.Price, 100));
		gun.ammo = ammo;
		Kit.Item<WeaponBase>("Things/Rifle", Thing.Type.ManualRifle);
		Kit.Item<Eatable>("Things/Food", Thing.Type.Food, (StatType.CoolTime, 0.2f));
		Kit.Item<Skill>("Skills/Kick", Thing.Type.None, (StatType.CoolTime, 0.3f), (StatType.Price, 100)).skills = new Skill.Base[] { new Skill.PlayAnimation { ani = "kick" } };
		// By index, the slots are HandR, WeaponA, Consumable, Ammo and ActiveSkill.
		Build.PawnHuman(Build.PawnPath, Slot.Type.HandR, Slot.Type.WeaponA, Slot.Type.Consumable, Slot.Type.Ammo, Slot.Type.ActiveSkill);
		var ps = Build.HumanS("Bob", Build.ItemS("Things/Gun", 1, 1), Build.ItemS("Things/Rifle", 1000),
			Build.ItemS("Things/Food", 2, -1, (ActorData.Type.Quantity, 2)), Build.ItemS("Things/Ammo", 3, -1, (ActorData.Type.Quantity, 30)));
		ps.skillSs.Add(Build.ItemS("Skills/Kick", 1000));
		Build.PawnWorld(Stage.Mode.Single, ps);
		// Only Hand and Pistol are allowed here. canUse is checked in thingSs order: first entry,
		// gun, rifle, food, ammo.
		Stage.ins.allowedThingTypes = L(Thing.Type.Hand, Thing.Type.Pistol);
		var pawn = Build.SpawnHuman();
		var (gunS, rifleS, foodS) = (ps.thingSs[1], ps.thingSs[2], ps.thingSs[3]);
		Assert.Same(gun, gunS.p);
		Assert.Same(pawn, rifleS.owner);
		Assert.Equal(new[] { true, true, false, true, false }, ps.thingSs.Select(s => s.canUse));
		// HasFlag(Ammo, x) holds only for x = Ammo among the three types tried.
		Assert.Equal(new[] { true, false, false }, new[] { SlotStatic.HasFlag(Slot.Type.Ammo, Slot.Type.Ammo), SlotStatic.HasFlag(Slot.Type.Ammo, Slot.Type.Consumable), SlotStatic.HasFlag(Slot.Type.Ammo, Slot.Type.ActiveSkill) });
		// The gun instance sits under slot 1, stays inactive, and takes p_shot from its ammo.
		var gunI = (WeaponBase)pawn.slots[1].slotItem;
		Assert.Same(pawn.slots[1].transform, gunI.transform.parent);
		Assert.False(gunI.gameObject.activeSelf);
		Assert.Same(ammo.p_shot, Build.Get(gunI, "p_shot"));
		gunS.ApplyLvAndCondition();
		// At level 1 the gun (price 100) buys for 100, sells for 70 and upgrades for 30, rounded
		// to two places.
		Assert.Equal(new[] { 100.0, 70, 30 }, new[] { gunI.GetBuyPrice(1), gunI.GetSellPrice(1), gunI.GetUpgradePrice(1) }.Select(p => System.Math.Round(p, 2)));

		var kick = (Skill)pawn.slots[4].SetSlotItemInThisSlot(ps.skillSs[0]);
		ps.skillSs[0].ApplyLvAndCondition();
		Assert.Equal(10, kick.GetRepairPrice(1));
		// Upgrade chance halves from 0.9 at level 1 to 0.45 at level 2.
		Assert.Equal(new[] { 0.9f, 0.45f }, new[] { kick.GetChanceToUpgradeSuccess(1), kick.GetChanceToUpgradeSuccess(2) });
		var cool = kick.s.stats.Get(StatType.CoolTime);
		// The first use plays "kick". After 0.4 s in total the 0.3 s cooldown is over and the
		// skill object is inactive.
		kick.Use(pawn);
		Assert.True(pawn.anim.GetCurrentAnimatorStateInfo(0).IsName("kick"));
		Engine.Run(0.1f);
		kick.Use(pawn);
		Assert.Equal(0.1f, cool.c, 3);
		Engine.Run(0.3f);
		Assert.True(kick.isCoolTimeEnd);
		Assert.False(kick.gameObject.activeSelf);

		var food = pawn.slots[2].slotItem;
		var quantity = foodS.datas.Get(ActorData.Type.Quantity);
		// The 0.2 s food cooldown lets only one of two same-frame uses through. The last use
		// removes the entry and empties the slot after one frame.
		Engine.Run(0.5f);
		pawn.UseSlotItem(food);
		pawn.UseSlotItem(food);
		Assert.Equal(1, quantity.val);
		Engine.Run(0.5f);
		pawn.UseSlotItem(food);
		Engine.Step();
		Assert.DoesNotContain(foodS, ps.thingSs);
		Assert.True(food == null && pawn.slots[2].slotItem == null);

		// Putting the rifle in slot 1 destroys the gun instance. The rifle becomes button 1, and
		// the gun's button index drops to -1.
		var rifleI = pawn.slots[1].SetSlotItemInThisSlot(rifleS);
		Engine.Run(1);
		Assert.Same(rifleI, pawn.btnThings[1]);
		Assert.Equal(new[] { 1, -1 }, new[] { rifleS.GetBtnIdx(), gunS.GetBtnIdx() });
		Assert.True(gunI == null);
		// ToOther sends the rifle to 2000, and ToInventory sends the ammo to 1000.
		pawn.slots[1].ClearSlotItemInThisSlot(null, Slot.ClearType.ToOther);
		pawn.slots[3].ClearSlotItemInThisSlot(null, Slot.ClearType.ToInventory);
		Engine.Run(1);
		Assert.Equal(new[] { 2000, 1000 }, new[] { rifleS.uiSlotIdx, ps.thingSs.Last().uiSlotIdx });
		Assert.True(pawn.slots[1].slotItem == null && pawn.slots[3].slotItem == null);

		// With the ammo in ResourceManager, a gun set up for another shooter still finds p_shot.
		Build.Go("ResourceManager").AddComponent<ResourceManager>().slotItems.Add(ammo);
		var remote = Object.Instantiate(gun).InitInstance(Kit.WorldShooter("Alliance"), Build.ItemS("Things/Gun", 1000));
		Assert.Same(ammo.p_shot, Build.Get(remote, "p_shot"));
		// Condition 50 of 100 and price 100 are set before activation, and they give a repair
		// price of 40.
		var worn = Build.Go("worn", null, false).AddComponent<Thing>();
		worn.s.stats.Add(new StatS { t = StatType.Condition, c = 50, m = 100 });
		worn.s.price.c = 100;
		worn.gameObject.SetActive(true);
		Assert.Equal(40, worn.GetRepairPrice(1));
		Assert.Empty(Engine.exceptions);
	}

	[Fact]
	public void J10_StatsMasteriesOptionsRequirementsFactions()
	{
		Engine.Reset();
		// Max and current become i + f*(l-1). Hp is 100 + 10*2 = 120, which lowers the current
		// value of 150. Power is 10 + 2*1 = 12. Speed was missing and is added at level 1 with 5.
		var ss = L(new StatS { t = StatType.Hp, c = 150, l = 3 }, new StatS { t = StatType.Power, l = 2 }).UpdateStatSs(
			L(new StatR { t = StatType.Hp, i = 100, f = 10 }, new StatR { t = StatType.Power, i = 10, f = 2 }, new StatR { t = StatType.Speed, i = 5 }));
		Assert.Equal(new[] { 120f, 120f, 12f, 12f, 5f, 5f }, ss.SelectMany(s => new[] { s.m, s.c }));
		Assert.Equal(1, ss[2].l);
		// Power shows base 10 plus level bonus 2. Condition shows the percentage and current/max,
		// and CrtChance shows a percentage.
		Assert.Equal("Power : 10 (+2) ", ss[1].GetStatString());
		Assert.Equal("Condition : 80% (80/100)", Stat(StatType.Condition, 80, 100, m: 100).GetStatString());
		Assert.Equal("Criitcal : 15 (+50) %", Stat(StatType.CrtChance, 0.15f, 0.1f).GetStatString());
		Assert.Equal("Mass : 30 (+6) ", Stat(StatType.Mass, 0, 10, m: 12).GetStatString(3));
		Assert.Equal("Defense statRef not exist", Stat(StatType.Defense, 1, 1).GetStatString());

		// The only mastery weighs Power by 1.2 and Hp by 1.5.
		Build.Go("MasteryManager").AddComponent<MasteryManager>().masteries = L(new MasteryInfo {
			name = new JLang.Data { en = "Gunner" }, weight = new Dictionary<StatType, float> { { StatType.Power, 1.2f }, { StatType.Hp, 1.5f } } });
		var item = L(Stat(StatType.Power, 0, 10), Stat(StatType.Hp, 100, 100), Stat(StatType.Condition, 50, 100), Stat(StatType.Speed, 0, 5, 0.5f, 3));
		var price = Stat(StatType.Price, 0, 100, 1.5f, 2);
		// The price stat, base 100 with factor 1.5 at level 2, comes out at 150.
		item.ApplyLvAndCondition(price, L(default(Mastery), (Mastery)1));
		Assert.Equal(150, price.c);
		Assert.Equal(new[] { 9f, 9f, 112f, 100f }, item.Take(2).SelectMany(s => new[] { s.m, s.c }));
		Assert.Equal(4f, item[3].m);

		var hp = L(Stat(StatType.Hp, 100, 100, m: 100));
		// A 0.2 weight on Hp raises max from 100 to 120.
		new PawnStatChange { weights = new Dictionary<StatType, float> { { StatType.Hp, 0.2f } } }.Apply(hp);
		Assert.Equal(120, hp[0].m);
		var npc = Build.Go("npc").AddComponent<Pawn>();
		var req = new Requirement { lv = 2, stats = L(new StatS { t = StatType.Power, c = 5 }), masteries = L((Mastery)1), slotItems = L(new SlotItemS { path = "a" }), relations = L(new Relation { pawn = npc, val = 3 }) };
		// Each matching entry has an unrelated one in front of it, so the requirement has to
		// search each list.
		PawnS Meets() => new PawnS { lv = 2, statSs = L(new StatS { t = StatType.Hp, c = 9 }, new StatS { t = StatType.Power, c = 5 }), masteries = L(default(Mastery), (Mastery)1),
			thingSs = L(new SlotItemS { path = "b" }, new SlotItemS { path = "a" }), relations = L(new Relation { val = 9 }, new Relation { pawn = npc, val = 3 }) };
		Assert.True(req.IsSatisfiedBy(Meets()));
		// Each action breaks one condition on a fresh pawn, and any single one makes the check
		// fail.
		foreach (var unmet in new System.Action<PawnS>[] { p => p.lv = 1, p => p.statSs[1].c = 4, p => p.masteries.RemoveAt(1), p => p.thingSs.RemoveAt(1), p => p.relations[1].val = 2 })
		{
			var ps = Meets();
			unmet(ps);
			Assert.False(req.IsSatisfiedBy(ps));
		}
		var fm = Build.Go("FactionManager").AddComponent<FactionManager>();
		fm.factionInfos.Add(new FactionInfo { faction = Faction.Resistance, title = new JLang.Data { en = "Resistance" } });
		Assert.Equal("Resistance", FactionManager.ins.GetFactionInfo(Faction.Resistance).title.en);
	}
}
