/*
 * Serializable data for one mastery: its icon, localized name and description, stat weights, and
 * the Option entries that can be chosen for it.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Newtonsoft.Json;

[Serializable]
public class MasteryInfo
{
    public Mastery mastery;
    public Sprite icon;

    [FullInspector.InspectorCollapsedFoldout]
    public JLang.Data name;

    [FullInspector.InspectorCollapsedFoldout]
    public JLang.Data description;

    public Dictionary<StatType, float> weight;

    // 선택할 수 있는 가중치들.
    public List<Option> options;
}
