/*
 * The base class for inventory items. It adds item fields that the inspector shows only when
 * showThingInfo is set, and caches the Condition stat at Awake. That stat sets the repair price:
 * the more worn the item, the closer the price gets to 80% of the buy price. Use only logs once
 * for each buff in buffsOnUse and returns itself. Hold passes the owner to the Interactable on the
 * same object to start its hold coroutine. SurvivalStat and InitDataPickup group data fields.
 */
using FullInspector;
using System;
using System.Collections.Generic;
using UnityEngine;

public class Thing : SlotItem
{
    [SerializeField]
    bool showThingInfo;
    [InspectorShowIf("showThingInfo")]
    public bool canStack;
    [InspectorShowIf("showThingInfo")]
    public int btnIndex;
    [InspectorShowIf("showThingInfo")]
    public Type type;
    [InspectorShowIf("showThingInfo")]
    public Grade grade;
    [HideInInspector]
    public State state;

    protected StatS con;

    [Serializable]
    public class SurvivalStat{
        public bool canUseAsFuel;
        public float fireTime = 3f;
        public float craftDuration;
        public float installDuration;
        public float liquidCapa;

        public List<SlotItemS> tools;
        public List<SlotItemS> rawMaterials;
        public List<SlotItemS> burned;
        public List<SlotItemS> requiredSkills;
        public List<StatS> requiredStats;
    }

	protected override void Awake ()
	{
		base.Awake ();
		// con stays null when the item has no Condition stat, and GetRepairPrice then falls back
		// to the base price.
		con = StatStatic.Get (s.stats, StatType.Condition);
	}

	public override float GetRepairPrice (int lv)
	{
		if (con == null) return base.GetRepairPrice (lv);
		// Example: buy price 100 with condition 25 of 100 gives Lerp(100, 0, 0.25) = 75, times 0.8
		// = 60. Full condition costs 0. Mathf.Lerp clamps the ratio to the range 0 to 1.
		return Mathf.Lerp (GetBuyPrice (lv), 0, con.c / con.m) * .8f;
	}
	public override SlotItem Use (Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
	{
        if(buffsOnUse != null){
            for (int i = 0; i < buffsOnUse.Count; i++)
            {
                print("buff on use.....");
            }
        }
		return this;
	}

    public enum State{Ready, Crafting, Installing, PauseInstalling}

    [Serializable]
    public class InitDataPickup
    {
        public float mass;
    }

    public enum Type{ Vulcan,
        Missile,
		Spread,
		AmorPiercing,
        Pistol,
		AutomaticRifle,
		ManualRifle,
        OneHandWeapon,
		Squirt,
		GLauncher,
		Grenade,
		Melee,
		FpsMelee,
		Knife, 
		Flash,
		Hand,
		Ammo, 
		Money,
		RawMaterial,
        GroundInstall,
        WallInstall,
		Food,
		Liquid,
		Container,
		Arrow,
		Hammer,
        All, 
        None
	}

	public virtual void Hold ()
	{
		// Needs an Interactable component on the same GameObject. Its coroutine runs on that
		// component, not on this one.
		Interactable itr = GetComponent<Interactable> ();
		itr.StartCoroutine (itr.IEnum_hold (s.owner));
	}

    public virtual void OnAppliedAtBtn(Controllable _ctrl, int _btnIdx = 0)
    {

    }

    public virtual void OnClearedFromBtn(Controllable _ctrl, int _btnIdx = 0)
    {

    }
}
