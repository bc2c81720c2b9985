/*
 * Static lookup table that gives each listed StatType its display data: two text labels, a unit
 * suffix and a StatRefType. The StatRefType picks the formatting branch in
 * StatStatic.GetStatString. Percent is used for the accuracy and critical stats, PercentRatio for
 * Condition, Mass for Mass, and Default for every other entry. The table is read through
 * StatStatic.GetRef and also serves as the fallback when GetStatString is given no table of its
 * own.
 */
using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// A type missing from statRefs makes GetRef return null, so GetStatString returns a fallback text
/// naming the type. The dictionary is built by a collection initializer, so a repeated key throws
/// when the class is first used. The table is a public mutable static field shared by every caller.
/// </summary>
public static class StatManager {

	//각 스텟별 설정
	public static Dictionary<StatType, StatRef> statRefs = new Dictionary<StatType, StatRef>() {
		{ StatType.Price, new StatRef( "Price", "가격", "G", StatRefType.Default ) },
		{ StatType.Mass, new StatRef( "Mass", "중량", string.Empty, StatRefType.Mass ) },

		{ StatType.Hp, new StatRef( "HP", "HP", string.Empty, StatRefType.Default ) },
		{ StatType.Mp, new StatRef( "MP", "MP", string.Empty, StatRefType.Default ) },
		{ StatType.Stamina, new StatRef( "Stamina", "스테미너", string.Empty, StatRefType.Default ) },

		{ StatType.HpRegen, new StatRef( "Hp Regen.", "초당 HP회복량", string.Empty, StatRefType.Default) },
		{ StatType.MpRegen, new StatRef( "Mp Regen", "초당 MP회복량", string.Empty, StatRefType.Default) },
		{ StatType.StaminaRegen, new StatRef( "Stamina Regen.", "초당 스테미너 회복량", string.Empty, StatRefType.Default) },

		{ StatType.Str, new StatRef( "Str.", "힘", string.Empty, StatRefType.Default ) },
	 	{ StatType.Dex, new StatRef( "Dex.", "민첩", string.Empty, StatRefType.Default ) },
	 	{ StatType.Con, new StatRef( "Con.", "건강", string.Empty, StatRefType.Default ) },
		{ StatType.Condition, new StatRef( "Condition", "컨디션", "%", StatRefType.PercentRatio ) },

		{ StatType.CoolTime, new StatRef( "Cool time", "쿨타임", "sec", StatRefType.Default ) },

		{ StatType.Speed, new StatRef( "Max Speed", "최대속도", string.Empty, StatRefType.Default ) },
		{ StatType.Accel, new StatRef( "Accel", "가속능력", string.Empty, StatRefType.Default ) },
		{ StatType.Brake, new StatRef( "Brake", "감속능력", string.Empty, StatRefType.Default ) },
		{ StatType.Maneuver, new StatRef( "Maneuver", "선회력", string.Empty, StatRefType.Default ) },
		{ StatType.Power, new StatRef( "Power", "파워", string.Empty, StatRefType.Default ) },


	 	{ StatType.AccuracyFactor, new StatRef( "Accuracy", "정확도", "%", StatRefType.Percent ) },

	 	{ StatType.CrtChance, new StatRef( "Criitcal", "치명타", "%", StatRefType.Percent ) },
	 	{ StatType.CrtRate, new StatRef( "Criitcal Dmg", "치명타데미지", "%", StatRefType.Percent ) },

		{ StatType.AtkInterval, new StatRef( "Atk. Interval", "공격 인터벌", "sec", StatRefType.Default ) },
		{ StatType.AtkRate, new StatRef( "Atk. Rate", "연사력", "%", StatRefType.Default ) },

		{ StatType.MagCapa, new StatRef( "Mag. Capa", "탄창용량", string.Empty, StatRefType.Default ) },
		
		{ StatType.KnockBack, new StatRef( "Knockback", "넉백", string.Empty, StatRefType.Default ) },

		{ StatType.AttackRange, new StatRef( "Attack Range", "사정거리", "m", StatRefType.Default ) },

		{ StatType.StaminaConsume, new StatRef( "Stamina Consume", "스테미너 소모량", string.Empty, StatRefType.Default ) },
		

	};


	
	
}
