/*
 * Display information for slot types, grades and thing types. The GetInfo extension methods read
 * slot types from the static slotTypes table, and grades and thing types from the lists of
 * SlotItemManager.ins. Each instance overwrites ins on Awake, so the last one to awake wins.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
public enum Grade { 
	None,
	Normal,
	Rare,
	Legend,
	Unique,
	Relic,
	Set
}
[System.Serializable]
public class GradeInfo {
	public Grade grade;
	public JLang.Data name;
	public Color color;
}
public static class SlotItemManagerStatic {
	/// <summary>
	/// Indexing throws KeyNotFoundException for a Slot.Type missing from slotTypes.
	/// </summary>
	public static SlotTypeInfo GetInfo(this Slot.Type _slotType)
	{
		return SlotItemManager.slotTypes [_slotType];
	}

	public static GradeInfo GetInfo(this Grade _grade)
	{
		// Find returns null when no entry matches.
		return SlotItemManager.ins.grades.Find (x => x.grade == _grade);
	}

	public static ThingTypeInfo GetInfo(this Thing.Type _type)
	{
		return SlotItemManager.ins.thingTypes.Find (x => x.type == _type);
	}
}

[System.Serializable]
public class SlotTypeInfo {
	public bool isShortcutAvailable;
	/// <summary>
	/// Created here so the constructor can set en and ko directly.
	/// </summary>
	public JLang.Data name = new JLang.Data ();

	public SlotTypeInfo(string _en, string _ko, bool _isShortcutAvailable)
	{
		this.name.en = _en;
		this.name.ko = _ko;
		this.isShortcutAvailable = _isShortcutAvailable;
	}
}
[System.Serializable]
public class ThingTypeInfo {
	public Thing.Type type;
	public JLang.Data name;
	public Sprite icon;
}
public class SlotItemManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer> {
	public static SlotItemManager ins;
	public List<ThingTypeInfo> thingTypes;
	public List<GradeInfo> grades;
	protected override void Awake ()
	{
		base.Awake ();
		ins = this;
	}

	public ThingTypeInfo GetThingTypeInfo(Thing.Type _thingType)
	{
		return thingTypes.Find (x => x.type == _thingType);
	}



	/// <summary>
	/// Fixed English and Korean names; passive skills, ammo and utility are the only types here
	/// without shortcuts.
	/// </summary>
	public static Dictionary<Slot.Type, SlotTypeInfo> slotTypes = new Dictionary<Slot.Type, SlotTypeInfo> {
		{Slot.Type.WeaponA, new SlotTypeInfo("Small Weapon", "소형무기", true)},
		{Slot.Type.WeaponB, new SlotTypeInfo("Medium Weapon", "중형무기", true)},
		{Slot.Type.HandL, new SlotTypeInfo("Left Hand", "왼손", true)},
		{Slot.Type.HandR, new SlotTypeInfo("Right Hand", "오른손", true)},
		{Slot.Type.Amor, new SlotTypeInfo("Amor", "장갑", true)},
		{Slot.Type.Accesary, new SlotTypeInfo("Accesary", "액세서리", true)},
		{Slot.Type.ActiveSkill, new SlotTypeInfo("Active Skill", "액티브스킬", true)},
		{Slot.Type.PassiveSkill, new SlotTypeInfo("Passive Skill", "패시브스킬", false)},
		{Slot.Type.Consumable, new SlotTypeInfo("Consumalbe", "소모품", true)},
		{Slot.Type.Ammo, new SlotTypeInfo("Ammo", "탄약", false)},
		{Slot.Type.Utility, new SlotTypeInfo("Utility", "유틸리티", false)}
	};
}
