/*
 * Extension lookup returning the first mastery entry for a value, or null.
 */
using UnityEngine;

public static class MasteryStatic
{
    public static MasteryInfo GetInfo(this Mastery _mastery)
    {
        return MasteryManager.ins.masteries.Find(x => x.mastery == _mastery);
    }
}
