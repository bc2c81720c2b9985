/*
 * Extension helpers over SlotItemS lists, plus ThingInfo, a plain record pairing a Thing with a
 * level and a quantity.
 */
using System.Collections.Generic;
using UnityEngine;

public static class ThingStatic
{
    public static float GetTotalMass(this List<SlotItemS> thingSs)
    {
        float t = 0;
        for (int i = 0; i < thingSs.Count; i++)
        {
            
        }

        return t;
    }

    public static bool IsContaineBy(this List<SlotItemS> pickupSs, List<SlotItemS> _pickupSs)
    {
        for (int i = 0; i < pickupSs.Count; i++)
        {
            SlotItemS si = pickupSs[i];

            // Entries match only on p and lv, and counts are ignored, so two identical entries are
            // met by one. An empty receiver list returns true.
            if (!_pickupSs.Exists(x => x.p == si.p && x.lv == si.lv))
                return false;
        }

        return true;
    }
}

public class ThingInfo
{
	public Thing thing;
	public int lv;
	public int quantity;
}
