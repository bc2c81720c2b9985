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
        return false;
    }

    public bool CheckCondition(float relation, List<StatS> stats, List<SlotItemS> pickupSs, List<SlotItemS> skillSs)
    {
        return true;
    }
}
