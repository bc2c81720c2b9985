/*
 * Prepares a loaded item list. Each item gets its prefab from Resources, its price growth taken
 * from the prefab's Price stat, and its owner. If the stage allows specific types, a Thing other
 * than Food is usable only when its type is allowed.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

public static class SlotItemStatic
{
	public static SlotItemS Duplicate(this SlotItemS _slotItemS)
	{
		// A shallow clone that shares lists with the source.
		return (SlotItemS)_slotItemS.Clone();
	}

	public static void LinkPrefab(this List<SlotItemS> _slotItemSs, Controllable _owner)
	{
		for (int i = 0; i < _slotItemSs.Count; i++)
		{
			SlotItemS s = _slotItemSs[i];
			s.p = Resources.Load<SlotItem>(s.path);
			s.price.r = s.p.statRs.Find(x => x.t == StatType.Price);
			s.owner = _owner;
			if (Stage.ins.allowedThingTypes.Count == 0)
			{
				continue;
			}
			if (s.p is Thing)
			{
				Thing th = (Thing)s.p;
				if (th.type == Thing.Type.Food)
				{
					continue;
				}
				s.canUse = Stage.ins.allowedThingTypes.Contains(th.type);
			}
		}
	}
}
