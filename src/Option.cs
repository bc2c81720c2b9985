using UnityEngine;
using System;
using System.Collections.Generic;

// Use Type Binder
#if UNITY_EDITOR
using AdvancedInspector;
#endif

public abstract class Option
{
    [HideInInspector]
    public string description;

    public virtual void Apply(List<StatS> _stats) { }

    public virtual void Apply(Pawn _pawn) { }

    public virtual void UpdateDescription(Pawn _pawn)
    {
    }
}

// [ADD]
public class PawnStatChange : Option
{
    public Dictionary<StatType, float> weights;

    public override void Apply(List<StatS> _stats)
    {
        foreach (var weight in weights)
        {
            var stat = _stats.Find(x => x.t == weight.Key);

            if (stat != null)
                stat.m += (int)(stat.m * weight.Value);
        }
    }

    public override void UpdateDescription(Pawn _pawn)
    {
        base.UpdateDescription(_pawn);

        var description = 0;

        Debug.Log("??");
    }
}

// [ADD]
public class ThingStatDetailChange : Option
{
    public override void Apply(Pawn _pawn)
    {
        base.Apply(_pawn);
    }
}

// [ADD]
public class ThingStatAllChange : Option
{
    public override void Apply(Pawn _pawn)
    {
        base.Apply(_pawn);
    }
}

// [ADD]
public class ThingTypeStatChange : Option
{
    public override void Apply(Pawn _pawn)
    {
        base.Apply(_pawn);
    }
}
