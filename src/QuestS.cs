/*
 * Saved progress for one quest, with p linking it to the Quest definition that has the same id.
 */
using System;
using System.Collections.Generic;

public class QuestS {

	[NonSerialized]
	public Quest p;

	public int id;
	public bool isCompleted;
	public int clearCnt;

	public int stepIdx;
	public int stepDataIdx;

	public Dictionary<string, int> cnts;

}
