/*
 * Holds inspector-assigned lists of interactables, raw materials, stages, slot items and quests;
 * only the first instance to awake becomes ins.
 */
using System.Collections.Generic;
using FullInspector;
using UnityEngine;
public class ResourceManager : BaseBehavior<FullSerializerSerializer> {
	public static ResourceManager ins;

	// Level Design
	public List<Interactable> interactables;
	public List<Thing> rawMaterials;
	public List<Stage> stages;
	public List<SlotItem> slotItems;
	public List<Quest> quests;

	override protected void Awake () {
		if (ins == null) {
			ins = this;
		}
	}
}
