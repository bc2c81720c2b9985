// Stand-in for Full Inspector (FullInspector namespace), headless: BaseBehavior is a MonoBehaviour whose fields the engine's
// serializer treats as Full Inspector does (dictionaries too); the Inspector* attributes only drive the editor.
using System;
using UnityEngine;

namespace FullInspector
{
	public abstract class BaseSerializer { }
	public class FullSerializerSerializer : BaseSerializer { }

	public class BaseBehavior<TSerializer> : MonoBehaviour where TSerializer : BaseSerializer
	{
		// Hook that subclasses override (Full Inspector restores its serialized state here; the engine already did).
		protected virtual void Awake() { }
	}

	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorButtonAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorCollapsedFoldoutAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorDividerAttribute : Attribute { }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorHeaderAttribute : Attribute { public InspectorHeaderAttribute(string header) { } }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorHideIfAttribute : Attribute { public InspectorHideIfAttribute(string conditionalMemberName) { } }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorMarginAttribute : Attribute { public InspectorMarginAttribute(int margin) { } }
	[AttributeUsage(AttributeTargets.All)] public sealed class InspectorShowIfAttribute : Attribute { public InspectorShowIfAttribute(string conditionalMemberName) { } }
}
