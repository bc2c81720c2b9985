/*
 * Scene component holding the full list of mastery entries and publishing the awakened instance in
 * a static field, which the MasteryStatic lookup reads.
 */
using UnityEngine;
using System.Collections.Generic;

public class MasteryManager : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    #region editor

    [FullInspector.InspectorCollapsedFoldout]
    public static MasteryManager ins;

    [FullInspector.InspectorCollapsedFoldout]
    public UiMasteryLi p_li;

    // 모든 mastery 정보.
    public List<MasteryInfo> masteries;

    List<GameObject> lis;
    #endregion


    /// <summary>
    /// Unlike FactionManager, this Awake does not call base.Awake.
    /// </summary>
    protected override void Awake()
    {
        lis = new List<GameObject>();
        ins = this;
    }

    public void CheckAndShowMasteryPopup(Pawn _pawn)
    {
    }
}
