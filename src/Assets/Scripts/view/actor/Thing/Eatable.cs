/*
 * A Thing that is spent one unit per use. Init looks up its cooldown stat and quantity data, then
 * hides the object. Use does nothing while the cooldown is running. Otherwise it resets the
 * cooldown to its maximum and spends one unit. When a Pawn uses up the last unit, the item is
 * removed from the pawn's inventory, its slot and shortcut button are cleared, and its object is
 * destroyed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public class Eatable : Thing
{
    StatS coolTime;
    ActorData quantity;

    public float minConditionCanBeRotten = .5f;

    public override SlotItem InitInstance(Controllable _pawn, SlotItemS _usableS)
    {
        base.InitInstance(_pawn, _usableS);
        coolTime = StatStatic.Get(s.stats, StatType.CoolTime);

        quantity = ActorStatic.Get(s.datas, ActorData.Type.Quantity);
        
        if(coolTime == null)
            print("Eatable must have coolTime");

        gameObject.SetActive(false);
        return this;
    }
    public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0)
    {
        if (coolTime.c > 0)
            return this;

        base.Use(_ctrl, _isOn);

        coolTime.c = coolTime.m;

        quantity.val--;
        // With quantity 1, one use drops it to 0 and removes the item. Users that are not a Pawn
        // only see the count fall.
        if (quantity.val <= 0 && _ctrl is Pawn)
        {
            Pawn p = (Pawn)_ctrl;
            p.s.thingSs.Remove(s);
            slot.slotItem = null;
            shortCutBtn.Init(slot);

            Destroy(gameObject);
        }

        return this;
    }
}
