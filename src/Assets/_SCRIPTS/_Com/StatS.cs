/*
 * Serializable stat data: StatS and StatR records keyed by StatType, and StatRef pairing a
 * bilingual title and unit with a StatRefType.
 */
using System;
using UnityEngine;

[Serializable]
public class StatS : ICloneable {
	public StatType t;
	public float c;
	[NonSerialized, HideInInspector]
	public float m;
	[NonSerialized, HideInInspector]
	public StatR r;
	public int l = 1;

	/// <summary>
	/// MemberwiseClone is shallow, so the copy shares the same r object.
	/// </summary>
	public object Clone() {
		return this.MemberwiseClone ();
	}
}
[Serializable]
public class StatR {
	public StatType t;
	public float i, f;
}
public enum StatRefType {
	Base, Basic, Meat, Organ, Ability, Default, Percent, PercentRatio, Mass
}
[Serializable]
public class StatRef {
	public StatRefType type;
	public JLang.Data title;
	public string unit;
	public StatRef(string _en, string _ko, string _unit, StatRefType _refType) {
		type = _refType;
		title = new JLang.Data() { ko = _ko, en = _en };
		unit = _unit;
	}
}
