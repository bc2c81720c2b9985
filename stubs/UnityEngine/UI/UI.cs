// Stand-in for UnityEngine.UI (Unity 5.x), headless: Graphic/Text/Image hold what they would draw; Button/Toggle/Slider/InputField/ScrollRect keep their state and fire their events.
using System;
using System.Text;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
	[RequireComponent(typeof(RectTransform), typeof(CanvasRenderer))]
	public abstract class Graphic : UIBehaviour
	{
		[SerializeField] Color m_Color = Color.white;
		[SerializeField] bool m_RaycastTarget = true;
		public virtual Color color { get => m_Color; set => m_Color = value; }
		public virtual bool raycastTarget { get => m_RaycastTarget; set => m_RaycastTarget = value; }
		public RectTransform rectTransform => transform as RectTransform;
		public CanvasRenderer canvasRenderer => GetComponent<CanvasRenderer>();
	}

	public abstract class MaskableGraphic : Graphic
	{
	}

	public class Text : MaskableGraphic
	{
		[SerializeField] string m_Text = "";
		public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
	}

	public class Image : MaskableGraphic
	{
		[SerializeField] Sprite m_Sprite;
		[SerializeField] float m_FillAmount = 1f;
		public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
		public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
	}

	public class Selectable : UIBehaviour, IPointerDownHandler
	{
		[SerializeField] bool m_Interactable = true;
		// Interactable unless switched off here or by an enabled CanvasGroup above (up to one that ignores its parents).
		public virtual bool IsInteractable()
		{
			if (!m_Interactable) return false;
			for (var t = transform; t != null; t = t.parent)
				foreach (var g in t.GetComponents<CanvasGroup>())
				{
					if (!g.enabled) continue;
					if (!g.interactable) return false;
					if (g.ignoreParentGroups) return true;
				}
			return true;
		}
		// Pressing a selectable selects it.
		public virtual void OnPointerDown(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsInteractable()) return;
			var es = EventSystem.current;
			if (es != null) es.SetSelectedGameObject(gameObject, eventData); else eventData.selectedObject = gameObject;
		}
	}

	public class Button : Selectable, IPointerClickHandler
	{
		[Serializable] public class ButtonClickedEvent : UnityEvent { }
		[SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
		public ButtonClickedEvent onClick { get => m_OnClick ?? (m_OnClick = new ButtonClickedEvent()); set => m_OnClick = value; }
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			onClick.Invoke();
		}
	}

	public class Toggle : Selectable, IPointerClickHandler
	{
		[Serializable] public class ToggleEvent : UnityEvent<bool> { }
		[SerializeField] bool m_IsOn;
		public ToggleEvent onValueChanged = new ToggleEvent();
		public bool isOn
		{
			get => m_IsOn;
			set { if (m_IsOn == value) return; m_IsOn = value; (onValueChanged ?? (onValueChanged = new ToggleEvent())).Invoke(m_IsOn); }
		}
		public virtual void OnPointerClick(PointerEventData eventData)
		{
			if (eventData.button != PointerEventData.InputButton.Left || !IsActive() || !IsInteractable()) return;
			isOn = !isOn;
		}
	}

	public class Slider : Selectable
	{
		[Serializable] public class SliderEvent : UnityEvent<float> { }
		/// <summary>
		/// This stub has no minValue property, so the minimum stays at 0, and unlike Unity there is
		/// no wholeNumbers option, so values are never rounded.
		/// </summary>
		[SerializeField] float m_MinValue = 0f, m_MaxValue = 1f, m_Value;
		[SerializeField] SliderEvent m_OnValueChanged = new SliderEvent();
		public SliderEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new SliderEvent()); set => m_OnValueChanged = value; }
		public float maxValue { get => m_MaxValue; set { if (m_MaxValue == value) return; m_MaxValue = value; Set(m_Value); } }
		public virtual float value { get => m_Value; set => Set(value); }
		void Set(float v)
		{
			v = Mathf.Clamp(v, m_MinValue, m_MaxValue);
			if (m_Value == v) return;
			m_Value = v;
			onValueChanged.Invoke(v);
		}
	}

	public class InputField : Selectable
	{
		/// <summary>
		/// Unity's enum also has Autocorrected, Password and Custom, and lists Autocorrected
		/// second. The numeric values here therefore differ from Unity's from IntegerNumber on,
		/// which matters for stored content types.
		/// </summary>
		public enum ContentType { Standard, IntegerNumber, DecimalNumber, Alphanumeric, Name, EmailAddress, Pin }
		[Serializable] public class OnChangeEvent : UnityEvent<string> { }
		[SerializeField] string m_Text = "";
		[SerializeField] int m_CharacterLimit;
		[SerializeField] ContentType m_ContentType;
		[SerializeField] OnChangeEvent m_OnValueChanged = new OnChangeEvent();
		public OnChangeEvent onValueChanged { get => m_OnValueChanged ?? (m_OnValueChanged = new OnChangeEvent()); set => m_OnValueChanged = value; }
		public int characterLimit { get => m_CharacterLimit; set => m_CharacterLimit = Math.Max(0, value); }
		// Setting the text applies the content type's character rules and the character limit.
		public string text
		{
			get => m_Text;
			set
			{
				var sb = new StringBuilder();
				foreach (char c in value ?? "")
				{
					if (m_CharacterLimit > 0 && sb.Length >= m_CharacterLimit) break;
					char a = Accept(sb, c);
					if (a != '\0') sb.Append(a);
				}
				var s = sb.ToString();
				if (s == m_Text) return;
				m_Text = s;
				onValueChanged.Invoke(s);
			}
		}
		char Accept(StringBuilder t, char c)
		{
			int n = t.Length;
			char prev = n > 0 ? t[n - 1] : '\0';
			bool digit = c >= '0' && c <= '9', letter = (c >= 'a' && c <= 'z') || (c >= 'A' && c <= 'Z');
			switch (m_ContentType)
			{
				case ContentType.IntegerNumber: case ContentType.Pin:
					return digit || (c == '-' && n == 0) ? c : '\0';
				case ContentType.DecimalNumber:
					return digit || (c == '-' && n == 0) || (c == '.' && t.ToString().IndexOf('.') < 0) ? c : '\0';
				case ContentType.Alphanumeric:
					return digit || letter ? c : '\0';
				case ContentType.Name:
					if (char.IsLetter(c)) return n == 0 || prev == ' ' ? char.ToUpper(c) : prev == '\'' ? c : char.ToLower(c);
					if (c == ' ') return n > 0 && prev != ' ' && prev != '\'' ? c : '\0';
					if (c == '\'') return n > 0 && prev != ' ' && t.ToString().IndexOf('\'') < 0 ? c : '\0';
					return '\0';
				case ContentType.EmailAddress:
					if (digit || letter || "!#$%&'*+-/=?^_`{|}~".IndexOf(c) >= 0) return c;
					if (c == '@') return t.ToString().IndexOf('@') < 0 ? c : '\0';
					if (c == '.') return n > 0 && prev != '.' ? c : '\0';
					return '\0';
				default:
					return c;
			}
		}
	}

	public class ScrollRect : UIBehaviour
	{
		[SerializeField] float m_VerticalNormalizedPosition;
		/// <summary>
		/// In Unity this value is computed from the content and viewport bounds, and setting it
		/// moves the content. Here it is only a stored float, with no clamping and no effect on
		/// layout.
		/// </summary>
		public float verticalNormalizedPosition { get => m_VerticalNormalizedPosition; set => m_VerticalNormalizedPosition = value; }
	}
}
