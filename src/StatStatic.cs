/*
 * Extension helpers for stat lists. UpdateStatSs rebuilds a list against new reference stats.
 * GetStatString formats one stat using the StatRef table. ApplyLvAndCondition recomputes
 * level-based maximums, then mastery weights, then a condition factor, in that order. Throughout,
 * r holds reference values (r.i is the level-1 base, r.f the per-level growth), l is the level, m
 * the computed maximum and c the current value.
 */
using UnityEngine;
using System.Collections.Generic;

public static class StatStatic {

	/// <summary>
	/// Builds a new list with one StatS per reference, in reference order; stats whose type is
	/// absent from _statRs are dropped. Callers must use the returned list, because reassigning the
	/// parameter does not change their variable.
	/// </summary>
	public static List<StatS> UpdateStatSs( this List<StatS> _statSs, List<StatR> _statRs ) {

		var newStatSs = new List<StatS>();

		for(int i = 0; i < _statRs.Count; i++ ) {
			var cStat = _statSs.Find(x => x.t == _statRs[i].t );
			
			if( cStat != null ) {
				// Cloned so the objects in the input list keep their old values.
				cStat = (StatS)cStat.Clone();

				cStat.r = _statRs[i];
				cStat.m = JMethod.GetArithmeticSequence( cStat.r.i, cStat.r.f, cStat.l );
				switch( cStat.t ) {
					case StatType.Hp:
					case StatType.Stamina:
						// Hp and Stamina keep their current damage but are capped: current 120
						// with a new max of 100 becomes 100, while current 80 stays 80.
						cStat.c = Mathf.Min( cStat.c, cStat.m );
						break;
					default:
						cStat.c = cStat.m;
						break;
				}

				newStatSs.Add( cStat );
			}
			else {
				cStat = new StatS();
				cStat.t = _statRs[i].t;
				cStat.r = _statRs[i];
				// New stats start at level 1, with max and current equal to the base r.i.
				cStat.l = 1;
				cStat.m = _statRs[i].i;
				cStat.c = _statRs[i].i;

				newStatSs.Add( cStat );
			}
		}
		_statSs	= newStatSs;
		return _statSs;
	}



	public static string Serialize( Dictionary<StatType, StatS> stats ) {
		return string.Empty;
	}
	public static Dictionary<StatType, StatS> Deserialize( string data ) {
		return null;
	}



	public static string GetStatString( this StatS stat, int _quantity = 1, Dictionary<StatType, StatRef> _statRefs = null ) {

		StatRef statRef = null;

		// Lookup order is the passed table, then StatManager's table, then a fallback text.
		if( _statRefs != null && _statRefs.ContainsKey( stat.t ) ) { statRef = _statRefs[stat.t]; }
		if( statRef == null ) { statRef = stat.t.GetRef(); }
		if( statRef == null ) { return( stat.t.ToString() + " statRef not exist" ); }

		
		switch( statRef.type ) {
			case StatRefType.Percent: {
				// Relative change of current against base, in percent: base 0.2 and current 0.25
				// give delta 25 and a shown value of 25. A base of 0 makes the float division
				// yield infinity or NaN.
				float delta = ( ( stat.c - stat.r.i ) / stat.r.i ) * 100;
				string title = JLang.ToStr( statRef.title );

				if( delta > 0 ) {
					return( title + " : " + JMethod.Tostr( stat.c * 100 ) + " (+" + JMethod.Tostr( delta ) + ") " + statRef.unit );
				}
				else if( delta < 0 ) {
					return( title + " : " + JMethod.Tostr( stat.c * 100 ) + " (-" + JMethod.Tostr( -delta ) + ") " + statRef.unit );
				}
				else {
					return( title + " : " + JMethod.Tostr( stat.c * 100 ) + " " + statRef.unit );
				}
			}
			
			case StatRefType.PercentRatio: {
				float delta = stat.m - stat.r.i;
				string current = string.Empty;
				{
					// Current as a share of max, rounded to a whole number: 40 of 80 shows 50. The
					// bracket shows current over base, plus how far max moved from base.
					float _current = ( ( stat.c / stat.m ) * 100 );
					current = _current.ToString( "0" );
				}
				string title = JLang.ToStr( statRef.title );
				if( delta > 0 ) {
					return( title + " : " + current + "% (" + stat.c + "/" + stat.r.i + "+" + delta +")" );
				}
				else if( delta < 0 ) {
					return( title + " : " + current + "% (" + stat.c + "/" + stat.r.i + "-" + -delta +")" );
				}
				else {
					return( title + " : " + current + "% (" + stat.c + "/" + stat.r.i + ")" );
				}
			}

			case StatRefType.Mass: {

				// Both base and bonus are multiplied by the quantity: base 2, max 2.5 and quantity
				// 3 show 6 (+1.5).
				float baseMass = stat.r.i * _quantity;
				float delta = ( ( stat.m - stat.r.i ) ) * _quantity;
					
				string title = JLang.ToStr( statRef.title );
				if( delta > 0 ) {
					return( title + " : " + baseMass + " (+" + delta + ") " + statRef.unit );
				}
				else if( delta < 0 ) {
					return( title + " : " + baseMass + " (-" + -delta + ") " + statRef.unit );
				}
				else {
					return( title + " : " + baseMass + " " + statRef.unit );
				}

			}

			default: {
				// Shows the base value followed by how far current differs from it.
				float delta = ( stat.c - stat.r.i );
				string title = JLang.ToStr(statRef.title);

				if( delta > 0 ) {
					return( title + " : " + stat.r.i + " (+" + JMethod.Tostr( ( delta ) ) + ") " + statRef.unit );
				}
				else if ( delta < 0 ) {
					return( title + " : " + stat.r.i + " (-" + JMethod.Tostr( -( delta ) ) + ") " + statRef.unit );
				}
				else {
					return( title + " : " + stat.r.i + " " + statRef.unit );
				}
			}


		}



	}


	public static StatRef GetRef( this StatType _stat ) {
		if( StatManager.statRefs.ContainsKey( _stat ) ) {
			return StatManager.statRefs[_stat];
		}
		return null;
	}


	public static StatS Get( this List<StatS> _stats, StatType _type ) {
		if( _stats != null ) {
			return _stats.Find( x=>x.t == _type );
		}
		else {
			return null;
		}
	}


	public static void Init( this Dictionary<StatType, StatS> _stats ) {
		
	}

	

	public static void ApplyLvAndCondition( this List<StatS> _stats, StatS price, List<Mastery> _masteries = null ) {





		// Price grows geometrically with level and is rounded; the other stats grow linearly
		// below.
		price.m = Mathf.Round( JMethod.GetGeometricSequence( price.r.i, price.r.f, price.l ) );
		price.c = price.m;



		for( int i = 0; i < _stats.Count; i++ ) {
			var stat = _stats[i];
			// Linear growth: base 10, step 2 and level 4 give a max of 16.
			stat.m = stat.r.i + stat.r.f * ( stat.l -1 );
			// Hp, Mp, Stamina and Condition keep their current value; other stats are reset to
			// max.
			if( stat.t == StatType.Hp || stat.t == StatType.Mp || stat.t ==StatType.Stamina || stat.t ==StatType.Condition ) continue;
			stat.c = stat.m;
		}

		if( _masteries != null ) {
			for( int i = 0; i < _masteries.Count; i++ ) {
				var mastery = _masteries[i];
				var mastInfo = MasteryStatic.GetInfo( mastery );
				if( mastInfo != null && mastInfo.weight != null ) {
					Debug.Log( mastInfo.name.ToStr() );
					foreach( KeyValuePair<StatType, float> pair in mastInfo.weight ) {
						var stat = _stats.Get( pair.Key );
						if( stat != null ) {
							// The weight multiplies max and truncates to a whole number: 16 with
							// weight 1.3 becomes 20.
							stat.m = (int)( stat.m * pair.Value );
							switch( pair.Key ) {
								case StatType.Condition:
								case StatType.Hp:
								case StatType.Mp:
								case StatType.Stamina:
									break;
								default:
									stat.c = stat.m;
									break;
							}
							
						}
					}
				}
			}
		}

		{
			var conditionStat = _stats.Get( StatType.Condition );
			if( conditionStat != null ) {
				// Mathf.Lerp clamps its fraction, so the factor stays between 0.5 and 1: condition
				// 30 of 60 gives 0.75, which turns a max of 20 into 15.
				var conditionFactor = Mathf.Lerp( 0.5f, 1f, conditionStat.c / conditionStat.m );
				Debug.Log( conditionFactor );
				for( int i = 0; i < _stats.Count; i++ ) {
					var stat = _stats[i];
					if( stat.t == StatType.Condition ) continue;
					stat.m = (int)( stat.m * conditionFactor );
					// Current is capped at the scaled max, including for pool stats whose current
					// was kept.
					stat.c = System.Math.Min( stat.c, stat.m );

				}
				
			}
		}

	}

	public static void ApplyLvAndCondition( this StatS _stat, int _lv, float _condition ) {

	}

	
}
