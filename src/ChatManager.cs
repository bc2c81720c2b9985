using UnityEngine;
using System.Collections.Generic;
using FullInspector;

/// <summary>
/// 채팅창. 시스템 메세지, 알림, 대화를 채팅 텍스트에 한줄씩 보여준다.
/// </summary>
public class ChatManager : BaseBehavior<FullSerializerSerializer>
{
	public static ChatManager ins;

	[SerializeField]
	UiChatText uiChatText;

	// 타입별 이름 색. 없으면 기본 색.
	[SerializeField]
	Dictionary<ChatType, Color> colors;

	protected override void Awake()
	{
		base.Awake();
		ins = this;
	}

	public void AddMsg(string _name, string _msg, ChatType _type = ChatType.Notice)
	{
		string name = _name;

		Color c;
		// If the map is null or the type has no color, the name stays uncolored.
		if (colors != null && colors.TryGetValue(_type, out c))
			name = "<color=#" + ToHex(c) + ">" + _name + "</color>";

		// No separator is added here, so callers put it in _name, e.g. "System : ".
		uiChatText.AddMsg(name + _msg);
	}

	static string ToHex(Color _c)
	{
		return ToHex(_c.r) + ToHex(_c.g) + ToHex(_c.b) + ToHex(_c.a);
	}

	static string ToHex(float _v)
	{
		// Each channel is clamped to 0..1 and written as two hex digits, giving RRGGBBAA. For
		// example, 1.0 becomes FF and 0.5 becomes 80.
		return Mathf.RoundToInt(Mathf.Clamp01(_v) * 255f).ToString("X2");
	}
}
