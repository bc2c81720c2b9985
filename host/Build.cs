// What a scene or prefab file holds, built in code: the host's scenes and the tests use these pieces.
using System;
using System.Reflection;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.UI;

namespace Host
{
	public static partial class Build
	{
		/// <summary>
		/// Parenting uses worldPositionStays false, so the new object keeps its default local
		/// position, rotation and scale under the parent. The active flag is applied only after
		/// parenting.
		/// </summary>
		public static GameObject Go(string name, Transform parent = null, bool active = true)
		{
			var go = new GameObject(name);
			if (parent != null) go.transform.SetParent(parent, false);
			go.SetActive(active);
			return go;
		}

		public static GameObject Ui(string name, Transform parent = null, bool active = true)
		{
			var go = Go(name, parent, active);
			// The object is built with Go first, so parenting and the active flag are already
			// applied before the RectTransform is added.
			go.AddComponent<RectTransform>();
			return go;
		}

		public static T Add<T>(GameObject go) where T : Component { return go.AddComponent<T>(); }

		/// <summary>
		/// Walks from the runtime type up through its base types, searching one level at a time
		/// with DeclaredOnly. This finds private fields declared on a base class, which a single
		/// GetField call on the derived type would not return.
		/// </summary>
		static FieldInfo Field(Type t, string field)
		{
			for (; t != null; t = t.BaseType)
			{
				var f = t.GetField(field, BindingFlags.Instance | BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly);
				if (f != null) return f;
			}
			// A misspelt or removed field name fails loudly here instead of leaving the inspector
			// value unset.
			throw new MissingFieldException(field);
		}
		/// <summary>Sets an inspector field (any access level), as a scene file would.</summary>
		public static T Set<T>(T target, string field, object value) { Field(target.GetType(), field).SetValue(target, value); return target; }
		/// <summary>
		/// Uses the same hierarchy lookup as Set, so it can also read private base-class fields.
		/// </summary>
		public static object Get(object target, string field) { return Field(target.GetType(), field).GetValue(target); }

		public static Text Text(string name, Transform parent, string text = "")
		{
			var t = Ui(name, parent).AddComponent<Text>();
			t.text = text;
			return t;
		}

		public static Button Button(string name, Transform parent, UnityAction onClick = null)
		{
			var b = Ui(name, parent).AddComponent<Button>();
			// The label child is always named "Text" and shows the button's own name as its text.
			Text("Text", b.transform, name);
			// The callback is wired as a persistent listener, the way a scene's inspector wiring
			// is stored, rather than as a runtime listener.
			if (onClick != null) b.onClick.AddPersistentListener(onClick);
			return b;
		}

		/// <summary>
		/// Panels start inactive unless asked otherwise.
		/// </summary>
		public static T Panel<T>(string name, Transform parent, bool active = false) where T : Component
		{
			var go = Ui(name, parent, active);
			// With T = RectTransform this returns the one Ui already added instead of adding a
			// second. Other types, such as CanvasGroup, are added.
			return go.GetComponent<T>() ?? go.AddComponent<T>();
		}

		/// <summary>A click as Unity's input module sends it.</summary>
		public static void Click(GameObject go)
		{
			// One event data object is shared by all three events, which are sent to go itself in
			// down, up, click order.
			var data = new PointerEventData(EventSystem.current);
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerDownHandler);
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerUpHandler);
			ExecuteEvents.Execute(go, data, ExecuteEvents.pointerClickHandler);
		}
	}
}
