/*
 * A drop target for UiSlotItem. Init binds the owner pawn, a Slot whose type limits what is
 * accepted, and an optional veto callback. OnDrop ignores drags without a UiSlotItem. It rejects a
 * type mismatch with a toast and cancels when the callback returns false. Otherwise it records
 * uiSlotIdx on the item state and centres the item's RectTransform under uiSlotItemRoot. AddItem
 * does the same placement without any checks.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiSlot : MonoBehaviour, IDropHandler
{
	/// <summary>
	/// Returning false cancels the drop.
	/// </summary>
	public delegate bool Del_onDrop(UiSlotItem uiSlotItem);
	public int uiSlotIdx;
	public Transform uiSlotItemRoot;
	public int maxItemQuantity = 1;
	Del_onDrop del_onDrop;
	Pawn slotOwner;
	[HideInInspector]
	public Slot slot;
	public void Awake()
	{
		if (!uiSlotItemRoot)
		{
			// Items are placed under this object itself unless another root is assigned.
			uiSlotItemRoot = transform;
		}
	}

	public void Init(Pawn _pawn, Slot _slot, Del_onDrop _del_onDrop)
	{
		slotOwner = _pawn;
		slot = _slot;
		del_onDrop = _del_onDrop;
	}

	public void AddNewItem(SlotItemS usableS)
	{

	}

	// 아이템 슬롯 옮김
	public void AddItem(UiSlotItem uiSlotItem, SlotItem usable)
	{
		// localScale is reset because reparenting keeps the world scale, which can change the
		// local scale.
		uiSlotItem.slotItemS.uiSlotIdx = uiSlotIdx;
		uiSlotItem.rectTr.SetParent(uiSlotItemRoot);
		uiSlotItem.rectTr.anchorMin = new Vector2(0.5f, 0.5f);
		uiSlotItem.rectTr.anchorMax = new Vector2(0.5f, 0.5f);
		uiSlotItem.rectTr.anchoredPosition = Vector2.zero;
		uiSlotItem.rectTr.localScale = Vector3.one;
	}

	public List<UiSlotItem> items
	{
		get
		{
			// Searches this object's hierarchy each time it is read, active objects only, and
			// builds a new list.
			return GetComponentsInChildren<UiSlotItem>().ToList();
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		// 드래그 중인 오브젝트 없음
		if (eventData.pointerDrag == null)
		{
			return;
		}

		UiSlotItem uiSlotItem = eventData.pointerDrag.GetComponent<UiSlotItem>();
		if (uiSlotItem == null)
		{
			return;
		}
		SlotItemS usableS = uiSlotItem.slotItemS;

		// 해당 슬롯에 장착할수 없는 아이템이라면 취소 
		if (slot != null && usableS.p.slotType != slot.type)
		{
			Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Type not matched", "장착할수없는 타입입니다."), 1.5f, true);
			return;
		}

		// 드롭하면 안되는 특별한 조건이 있다면 해당 드롭을 취소함
		bool eligible = true;
		if (del_onDrop != null)
		{
			eligible = del_onDrop(uiSlotItem);
		}
		if (!eligible)
		{
			return;
		}

		// 수량을 설정 해야 하는 슬롯인지 판단하는 조건
		bool isSetQuantitySlot = false;
		if (uiSlotIdx == 0) // 투척물 슬롯만 수량설정 = (일단)
		{
			isSetQuantitySlot = false;
		}
		else
		{
			isSetQuantitySlot = false;
		}

		if (isSetQuantitySlot)
		{
			Jui.ins.ShowPopupSlide(JLang.Get("Set quantity", "수량을 입력하세요."),
				ActorStatic.Get(usableS.datas, ActorData.Type.Quantity).val,
				() =>
				{
					print("~~~");
				},
				() =>
				{ }
			);
		}
		else
		{
			// The stored uiSlotIdx records which slot now holds the item.
			usableS.uiSlotIdx = uiSlotIdx;
			uiSlotItem.rectTr.SetParent(uiSlotItemRoot);
			uiSlotItem.rectTr.anchoredPosition = Vector2.zero;
			// layoutGroup으로 이동할때마다 앵커와 피봇을 조정할수잇으므로 코드로 조정
			uiSlotItem.rectTr.anchorMax = new Vector2(0.5f, 0.5f);
			uiSlotItem.rectTr.anchorMin = new Vector2(0.5f, 0.5f);
		}
	}
}
