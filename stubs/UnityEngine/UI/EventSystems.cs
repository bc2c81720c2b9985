// Stand-in for UnityEngine.EventSystems (Unity 5.x): handler interfaces, event data, EventSystem.current and ExecuteEvents dispatch (the host plays the input module).
using System;
using System.Collections.Generic;

namespace UnityEngine.EventSystems
{
	public interface IEventSystemHandler { }
	public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
	public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
	public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
	public interface IBeginDragHandler : IEventSystemHandler { void OnBeginDrag(PointerEventData eventData); }
	public interface IDragHandler : IEventSystemHandler { void OnDrag(PointerEventData eventData); }
	public interface IEndDragHandler : IEventSystemHandler { void OnEndDrag(PointerEventData eventData); }
	public interface IDropHandler : IEventSystemHandler { void OnDrop(PointerEventData eventData); }

	public abstract class UIBehaviour : MonoBehaviour
	{
		public virtual bool IsActive() => isActiveAndEnabled;
	}

	public class BaseEventData
	{
		readonly EventSystem m_EventSystem;
		GameObject m_Selected; // used only while no EventSystem exists
		public BaseEventData(EventSystem eventSystem) { m_EventSystem = eventSystem; }
		EventSystem Sys => m_EventSystem != null ? m_EventSystem : EventSystem.current;
		public GameObject selectedObject
		{
			get { var es = Sys; return es != null ? es.currentSelectedGameObject : m_Selected; }
			set { var es = Sys; if (es != null) es.SetSelectedGameObject(value, this); else m_Selected = value; }
		}
	}

	public class PointerEventData : BaseEventData
	{
		/// <summary>
		/// This stub has only Left, where Unity also has Right and Middle.
		/// </summary>
		public enum InputButton { Left = 0 }
		public PointerEventData(EventSystem eventSystem) : base(eventSystem) { }
		public GameObject pointerDrag;
		public InputButton button;
	}

	public class EventSystem : UIBehaviour
	{
		static readonly List<EventSystem> s_Systems = new List<EventSystem>();
		static bool s_PointerOver;
		GameObject m_Selected;

		public static EventSystem current
		{
			get => s_Systems.Count > 0 ? s_Systems[0] : null;
			set { int i = s_Systems.IndexOf(value); if (i > 0) { s_Systems.RemoveAt(i); s_Systems.Insert(0, value); } }
		}
		public GameObject currentSelectedGameObject => m_Selected;
		/// <summary>
		/// Unity ignores a re-entrant call and sends the deselect event to the old object and the
		/// select event to the new one. This stub only stores the object and ignores pointer.
		/// </summary>
		public void SetSelectedGameObject(GameObject selected, BaseEventData pointer) { m_Selected = selected; }
		// Unity answers from the input module's raycasts.
		public bool IsPointerOverGameObject() => s_PointerOver;

		protected virtual void OnEnable() { if (!s_Systems.Contains(this)) s_Systems.Add(this); }
		protected virtual void OnDisable() { s_Systems.Remove(this); }
		protected virtual void OnDestroy() { s_Systems.Remove(this); }
		internal static void ResetStatics() { s_Systems.Clear(); s_PointerOver = false; }
	}

	public static class ExecuteEvents
	{
		public delegate void EventFunction<T1>(T1 handler, BaseEventData eventData);

		public static T ValidateEventData<T>(BaseEventData data) where T : class
		{
			var d = data as T;
			if (d == null) throw new ArgumentException("Invalid type: " + (data == null ? "null" : data.GetType().Name) + " passed to event expecting " + typeof(T).Name);
			return d;
		}

		public static EventFunction<IPointerDownHandler> pointerDownHandler { get; } = (h, d) => h.OnPointerDown(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerUpHandler> pointerUpHandler { get; } = (h, d) => h.OnPointerUp(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IPointerClickHandler> pointerClickHandler { get; } = (h, d) => h.OnPointerClick(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IBeginDragHandler> beginDragHandler { get; } = (h, d) => h.OnBeginDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDragHandler> dragHandler { get; } = (h, d) => h.OnDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IEndDragHandler> endDragHandler { get; } = (h, d) => h.OnEndDrag(ValidateEventData<PointerEventData>(d));
		public static EventFunction<IDropHandler> dropHandler { get; } = (h, d) => h.OnDrop(ValidateEventData<PointerEventData>(d));

		// Components of the object that implement T and are enabled (non-Behaviours always count); nothing on an inactive object.
		static List<T> Handlers<T>(GameObject go) where T : IEventSystemHandler
		{
			var l = new List<T>();
			if (go == null || !go.activeInHierarchy) return l;
			foreach (var c in go.GetComponents<Component>())
			{
				if (!(c is T)) continue;
				var b = c as Behaviour;
				if (b == null || b.isActiveAndEnabled) l.Add((T)(object)c);
			}
			return l;
		}

		// Calls every handler; like Unity, an exception in one handler is logged and the others still run.
		public static bool Execute<T>(GameObject target, BaseEventData eventData, EventFunction<T> functor) where T : IEventSystemHandler
		{
			var l = Handlers<T>(target);
			foreach (var h in l)
			{
				try { functor(h, eventData); }
				catch (Exception e) { Debug.Log(e); }
			}
			return l.Count > 0;
		}

		public static GameObject ExecuteHierarchy<T>(GameObject root, BaseEventData eventData, EventFunction<T> callbackFunction) where T : IEventSystemHandler
		{
			for (var t = root == null ? null : root.transform; t != null; t = t.parent)
				if (Execute(t.gameObject, eventData, callbackFunction)) return t.gameObject;
			return null;
		}
	}
}

namespace UnityEngine
{
	public static partial class Engine
	{
		static partial void UiReset() { EventSystems.EventSystem.ResetStatics(); }
	}
}
