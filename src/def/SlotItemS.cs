/*
 * Serializable data for one slot item: level, UI slot index, price, stats and typed data entries.
 * Runtime-only links to the owner, the prefab and the live instance are not serialized.
 * ApplyLvAndCondition recomputes values from the level and then scales them by condition.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

[Serializable]
public class SlotItemS : ICloneable
{
    public string path;
    public List<int> subSiUiSlotIdxs;
    [NonSerialized]
    [HideInInspector]
    public Controllable owner;
    [NonSerialized]
    public SlotItem p;
    [HideInInspector]
    [NonSerialized]
    public SlotItem ins;
    public int lv = 1;
    public int uiSlotIdx = 1000;
    [FullInspector.InspectorCollapsedFoldout]
    public StatS price;
    [FullInspector.InspectorCollapsedFoldout]
    public List<StatS> stats;
    [FullInspector.InspectorCollapsedFoldout]
    public List<ActorData> datas;
    [FullInspector.InspectorCollapsedFoldout]
    public List<string> socketeds;
    [NonSerialized]
    public bool canUse = true;
    public object Clone()
    {
        // A shallow copy, so the lists and other reference fields are shared with the original.
        return MemberwiseClone();
    }

    // 버튼 번호, 없으면 -1
    public int GetBtnIdx()
    {
        ActorData data = datas.Get(ActorData.Type.BtnIdx);
        return data != null ? (int)data.val : -1;
    }

    public void SetBtnIdx(int _btnIdx)
    {
        // A BtnIdx entry is added if none exists, so datas must not be null.
        ActorData data = datas.Get(ActorData.Type.BtnIdx);
        if (data == null)
        {
            data = new ActorData() { type = ActorData.Type.BtnIdx };
            datas.Add(data);
        }
        data.val = _btnIdx;
    }

    public void ApplyLvAndCondition()
    {
        price.l = lv;
        // The maximum price grows geometrically with level, from the base r.i and the factor r.f,
        // and is then rounded.
        price.m = Mathf.Round(JMethod.GetGeometricSequence(price.r.i, price.r.f, price.l));
        price.c = price.m;
        if (stats != null)
        {
            for (int i = 0; i < stats.Count; i++)
            {
                StatS s = stats[i];
                s.l = lv;
                // The maximum grows linearly with level. For example, with i=10, f=2 and level 3,
                // the maximum is 14.
                s.m = s.r.i + s.r.f * (s.l - 1);
                switch (s.t)
                {
                    // Pool stats keep their current value. The others are refilled to the new
                    // maximum.
                    case StatType.Hp:
                    case StatType.Mp:
                    case StatType.Stamina:
                    case StatType.Condition:
                        break;
                    default:
                        s.c = s.m;
                        break;
                }
            }
        }

        StatS condition = stats.Get(StatType.Condition);
        if(condition != null)
        {
            // Condition maps to a scale between 0.5 and 1. Half condition gives 0.75, and zero
            // condition gives 0.5.
            float mag = Mathf.Lerp(0.5f, 1f, condition.c / condition.m);
            for(int i = 0; i < stats.Count; i++)
            {
                StatS s = stats[i];
                switch(s.t)
                {
                    case StatType.Condition:
                        break;
                    default:
                        s.m *= mag;
                        // Current values are clamped so they never exceed the reduced maximum.
                        s.c = Math.Min(s.c, s.m);
                        break;
                }
            }
        }
    }
}
