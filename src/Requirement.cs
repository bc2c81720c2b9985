/*
 * Serializable conditions a pawn's data can be checked against: minimum level, minimum stat
 * values, owned masteries, owned items and minimum relation values.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class Requirement
{
    public int lv;
    public List<StatS> stats;
    public List<Mastery> masteries;
    public List<SlotItemS> slotItems;
    public List<Relation> relations;
    public int satisfiedConditionItemsPoint;

    public int GetSatisfiedConditionItemsPoint(Pawn pawn)
    {
        var point = 0;

        for (var i=0;i< slotItems.Count; i++)
        {
            var v = slotItems[i];
        }

        return point;
    }

    public bool IsSatisfiedBy(PawnS _pawnS)
    {
        // Every check must pass. A null list skips its check, and an empty list also passes
        // because TrueForAll is true on empty. Stats compare by type on c, items by path, and
        // relations by pawn on val.
        return _pawnS.lv >= lv
            && (stats == null || stats.TrueForAll(x => _pawnS.statSs.Exists(y => y.t == x.t && y.c >= x.c)))
            && (masteries == null || masteries.TrueForAll(x => _pawnS.masteries.Contains(x)))
            && (slotItems == null || slotItems.TrueForAll(x => _pawnS.thingSs.Exists(y => y.path == x.path)))
            && (relations == null || relations.TrueForAll(x => _pawnS.relations.Exists(y => y.pawn == x.pawn && y.val >= x.val)));
    }

    public bool CheckCondition(float relation, List<StatS> stats, List<SlotItemS> pickupSs, List<SlotItemS> skillSs)
    {
        return true;
    }
}
