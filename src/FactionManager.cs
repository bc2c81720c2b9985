/*
 * Keeps a scene-wide list of faction entries, each pairing a faction with an icon and a localized
 * title, and publishes the instance through a static field so other code can look an entry up by
 * faction.
 */
using UnityEngine;
using System.Collections.Generic;

[System.Serializable]
public class FactionInfo
{
    public Faction faction;
    public Sprite icon;
    public JLang.Data title;
}

public class FactionManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    public static FactionManager ins;
    public List<FactionInfo> factionInfos;

    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    public FactionInfo GetFactionInfo(Faction _faction)
    {
        // Returns the first entry whose faction matches, or null when there is none.
        return factionInfos.Find(x => x.faction == _faction);
    }

    public bool IsEnemy(Controllable a, Controllable b)
    {
        return false;
    }
}
