/*
 * A Thing for weapons. At init it takes the audio source and photon view from its owner, caches
 * its combat stats and resolves its ammo. For a local Pawn or Ride owner, it finds the inventory
 * entry whose path matches the ammo prefab's path. It then takes the Shot from that Ammo, looks
 * the entry up again by prefab, and caches the ammo quantity along with the weapon's own
 * AmmoInMag. For a remote owner it only resolves the Shot from the loaded resource items, so the
 * ammo entry and counts stay unset. HasAmmo checks a pawn's inventory for an ammo prefab.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class WeaponBase : Thing
{
    [SerializeField]
    bool showWeaponBaseInfo;
    [InspectorShowIf("showWeaponBaseInfo")]
    public Thing ammo;
    [InspectorShowIf("showWeaponBaseInfo")]
    public AudioClip ac_fire;
	[InspectorShowIf("showWeaponBaseInfo")]
	public AudioClip ac_reload;
    [InspectorShowIf("showWeaponBaseInfo")]
    public List<BuffS> buffSsOnHit;
    [HideInInspector]
    public SlotItemS ammoS;

    protected StatS power;
    protected ActorData ammoQuantity;
    protected ActorData ammoInMag;
    protected StatS magCapa;
    protected StatS atkInterval;
    protected StatS knockBack;
    protected StatS crtChance;
    protected StatS crtRate;
    protected StatS accuracyFactor;

    protected Shot p_shot;
    
    protected AudioSource aSource;
    public override SlotItem InitInstance(Controllable _owner, SlotItemS _s)
    {
        base.InitInstance(_owner, _s);

        aSource = _owner.aSource;
        s.owner = _owner;
        pView = _owner.pView;

        power = StatStatic.Get(s.stats, StatType.Power);
        atkInterval = StatStatic.Get(s.stats, StatType.AtkInterval);
        magCapa = StatStatic.Get(s.stats, StatType.MagCapa);
        knockBack = StatStatic.Get(s.stats, StatType.KnockBack);
        crtChance = StatStatic.Get(s.stats, StatType.CrtChance);
        crtRate = StatStatic.Get(s.stats, StatType.CrtRate);
        accuracyFactor = StatStatic.Get(s.stats, StatType.AccuracyFactor);

        // Cleared first so that a re-init for an owner who lacks this ammo does not keep the
        // previous owner's entry.
        ammoS = null;
        if (_owner.isLocal)
        {
            if (_owner is Pawn)
            {
                if (ammo)
                {
                    ammoS = ((Pawn)_owner).s.thingSs.Find(x => x.path == ammo.s.path);
                }
            }
            else if (_owner is Ride)
            {
                if (ammo)
                {
                    ammoS = ((Ride)_owner).s.thingSs.Find(x => x.path == ammo.s.path);
                }
            }

            if (ammoS != null)
            {
                // The found entry's prefab must be an Ammo for this cast to succeed.
                p_shot = ((Ammo)ammoS.p).p_shot;

                // Must run after ammoS is set, because GetAmmoOf's search reads ammoS.p.
                SlotItemS ss = GetAmmoOf(_owner);
                ammoS = ss;
                ammoQuantity = ActorStatic.Get(ammoS.datas, ActorData.Type.Quantity);
                // The magazine count comes from the weapon's own data, not from the ammo entry.
                ammoInMag = ActorStatic.Get(s.datas, ActorData.Type.AmmoInMag);
            }
        }
        else
        {
            if (ammo != null)
            {
                if (ammo.s.path != null)
                {
                    // Matches the resource item whose name equals the ammo path.
                    p_shot = ((Ammo)ResourceManager.ins.slotItems.Find(x => x.name == ammo.s.path)).p_shot;
                }
            }
        }

        return this;
	}

    public SlotItemS GetAmmoOf (Controllable _ctrl)
    {
        if(_ctrl is Pawn)
        {
            // Owners that are neither Pawn nor Ride get null.
            return ((Pawn)_ctrl).s.thingSs.Find(x => x.p == ammoS.p);
        }
        else if (_ctrl is Ride)
        {
            print(_ctrl.name + "/" + ammoS.p.name);
            return ((Ride)_ctrl).s.thingSs.Find(x => x.p == ammoS.p);
        }

        return null;
    }
}

public static class WeaponStatic{
    public static bool HasAmmo(this Pawn _pawn, Ammo _ammo)
    {
        // Checks by the Ammo's prefab p, ignoring level and quantity.
        return _pawn.s.thingSs.Exists(x => x.p == _ammo.s.p);
    }
}
