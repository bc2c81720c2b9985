/*
 * Scene singleton exposing the serialized story list through ins, which Awake assigns.
 */
using UnityEngine;
using FullInspector;
using System.Collections.Generic;

public class StoryManager : BaseBehavior<FullSerializerSerializer> {

	public static StoryManager ins;

	public List<Story> stories;

	protected override void Awake() {
		ins = this;
	}

}
