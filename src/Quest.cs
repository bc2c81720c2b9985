/*
 * Holds one quest's serialized data: an id, an Info block with the caster's object name, localized
 * texts, dialogue lists, a requirement and a reward, then the ordered steps and a stage-quest
 * flag.
 */
using UnityEngine;
using FullInspector;
using System.Collections.Generic;
using static JLang;

public class Quest : BaseBehavior<FullInspector.FullSerializerSerializer> {


	public int id;


	//Info
	public Info info;

	public class Info {

		public string casterName;
		public Data title;
		public Data description;
		public Data resultTitle;
		public Data resultDescription;

		public List<Data> dials;
		public List<Data> dials_onIng;
		public Requirement condition;

		public Reward reward;

	}
	

	/// <summary>
	/// QuestS.stepIdx indexes this list.
	/// </summary>
	public List<QuestStep> steps;

	public bool isStageQuest;
	public Reward GetRewardsTotal() {
		float exp = 0;
		float gold = 0;
		List<SlotItemS> items = new List<SlotItemS>();
		Reward reward =null;
		return reward;
	}
	
}
