/*
 * Base for items that sit in slots and can be traded and upgraded. InitInstance links the instance
 * and its data object s in both directions, and the price methods derive buy, sell, upgrade and
 * repair costs from s.price.c. Most data fields appear in the inspector only while
 * showSlotItemInfo is on.
 */
using System.Collections.Generic;
using UnityEngine;
public class SlotItem : Actor, ITradable, IUpgradable
{
	[SerializeField]
	bool showSlotItemInfo;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public Slot.Type slotType;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public float shakePosOnUse;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public float shakeAngOnUse;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public List<StatR> statRs;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public SlotItemS s;
	[FullInspector.InspectorCollapsedFoldout]
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public Requirement requirement;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public List<Option> optionsOnEquip;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public List<Option> optionsOnPossess;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public List<Buff> buffsOnUse;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public Dictionary<StatType, StatRef> statRefs;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public bool canDragUSI = true;
	[FullInspector.InspectorShowIf("showSlotItemInfo")]
	public float fovOnUse = 50f;
	[HideInInspector]
	public Slot slot;
	protected UiShortCutBtn shortCutBtn;
	protected override void Awake()
	{
		base.Awake();
	}

	/// <summary>
	/// Sets s.ins back to this item and returns the item, so calls can be chained.
	/// </summary>
	public virtual SlotItem InitInstance(Controllable _ctrl, SlotItemS _s)
	{
		s = _s;
		s.ins = this;
		return this;
	}

	public virtual SlotItem Use(Controllable _ctrl, bool _isOn = true, Actor _to = null, int _idx = 0)
	{
		return this;
	}

	public virtual float GetChanceToUpgradeSuccess(int lv)
	{
		// Passes 0.9, 0.5 and the level to JMethod.GetGeometricSequence.
		return JMethod.GetGeometricSequence(0.9f, 0.5f, lv);
	}

	public virtual void OnPossessBy(Pawn _pawn)
	{
	}

	public virtual void OnEquiepedBy(Pawn _pawn)
	{
	}

	public virtual void SetShortcutBtn(UiShortCutBtn _shortCutBtn)
	{
		shortCutBtn = _shortCutBtn;
	}

	/// <summary>
	/// These base prices ignore the level. With c = 1000, buy is 1000, sell 700, upgrade 300 and
	/// repair 100.
	/// </summary>
	public virtual float GetBuyPrice(int lv)
	{
		return s.price.c;
	}
	public virtual float GetSellPrice(int lv)
	{
		return s.price.c * 0.7f;
	}
	public virtual float GetUpgradePrice(int lv)
	{
		return s.price.c * 0.3f;
	}
	public virtual float GetRepairPrice(int lv)
	{
		return s.price.c * 0.1f;
	}

    void ApplyLvAndCondition()
    {
		// Assigns s.p first so it is already set when s.ApplyLvAndCondition runs, then logs s as
		// JSON.
		s.p = this;
        s.ApplyLvAndCondition();
		Debug.Log(Newtonsoft.Json.JsonConvert.SerializeObject(s));
	}
}
