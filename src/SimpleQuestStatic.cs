/*
 * Links each saved QuestS to the Quest in ResourceManager with the same id; an id with no match
 * leaves p null.
 */
using UnityEngine;
using static JLang;
using System.Collections.Generic;

public static class SimpleQuestStatic {

	public static void LinkPrefab( this List<QuestS> _questSs ) {
		for( int i = 0; i < _questSs.Count; i++ ) {
			_questSs[i].p = ResourceManager.ins.quests.Find( x=>x.id == _questSs[i].id );
		}
	}

	
}
