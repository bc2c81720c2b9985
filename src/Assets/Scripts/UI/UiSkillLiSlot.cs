/*
 * One skill socket that can both send and receive drags. Init writes the skill path into the
 * item's socketeds at its index and removes that path from every other socket, so a skill sits in
 * only one socket. If the item is the owner's btnThings[0], Init also copies the skill into the
 * matching ActiveSkill slot and refreshes the shortcuts. OnBeginDrag marks this slot as
 * selectedSlot. The EventSystem calls OnDrop on the target before OnEndDrag on the source, so a
 * drop sets isIconDropedOnSlot in time. Without that flag, OnEndDrag empties the socket.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiSkillLiSlot : MonoBehaviour, IDropHandler, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	UiSkillLi uiSkillLi;
	[SerializeField] Image img_icon;
	RectTransform rt_icon;
	public SlotItemS siS;
	Vector2 dragStartPos;
	Transform dragStartRoot;
	[HideInInspector]
	public bool isIconDropedOnSlot;
	int uiSkillSlotIdx;
	void Awake()
	{
		uiSkillLi = GetComponentInParent<UiSkillLi>();
		// The position in the parent's list is the socket index; Awake needs this slot to already
		// be in uiSkillLi.slots.
		uiSkillSlotIdx = uiSkillLi.slots.IndexOf(this);
		rt_icon = img_icon.rectTransform;
	}

	public void Init(SlotItemS _siS, int _idx)
	{
		siS = _siS;
		if (siS != null)
		{
			img_icon.gameObject.SetActive(true);
			img_icon.sprite = siS.p.icon;

			// Removes this path from any other socket before writing it here.
			for (int ii = 0; ii < uiSkillLi.si.s.socketeds.Count; ii++)
			{
				if (uiSkillLi.si.s.socketeds[ii] == _siS.path)
				{
					uiSkillLi.si.s.socketeds[ii] = string.Empty;
				}
			}
			uiSkillLi.si.s.socketeds[_idx] = siS.path;

			// The n-th ActiveSkill slot mirrors socket n, but only for the owner's first button
			// item.
			if (uiSkillLi.si.s.owner.btnThings[0] == uiSkillLi.si)
			{
				List<Slot> skillSlots = uiSkillLi.si.s.owner.slots.FindAll(x => x.type == Slot.Type.ActiveSkill).ToList();
				skillSlots[_idx].SetSlotItemInThisSlot(siS, null);
				UiShortCutManager.ins.UpdateAllShortcusts();
			}
		}
		else
		{
			img_icon.gameObject.SetActive(false);
			img_icon.sprite = null;
		}
	}

	public void OnDrop(PointerEventData eventData)
	{
		if (uiSkillLi.selectedSlot)
		{
			// Set on the drag source so its OnEndDrag keeps the socket.
			uiSkillLi.selectedSlot.isIconDropedOnSlot = true;
		}

		// A drag without UiSlotItem is another socket's icon being moved.
		if (eventData.pointerDrag.GetComponent<UiSlotItem>() == null)
		{
			// 아이콘을 드래그
			if (uiSkillLi.selectedSlot)
			{
				// Copies the dragged skill here; the loop below then hides the source slot that
				// still shows it.
				Init(uiSkillLi.selectedSlot.siS, uiSkillSlotIdx);
			}

			// 다른 슬롯에 아이콘이 잇었다면 null로 바꿔줌
			for (int ii = 0; ii < uiSkillLi.slots.Count; ii++)
			{
				if (uiSkillLi.slots[ii] != this && uiSkillLi.slots[ii].siS == siS)
				{
					uiSkillLi.slots[ii].Init(null, uiSkillSlotIdx);
				}
			}
		}
		else
		{
			UiSlotItem uiSlotItem = eventData.pointerDrag.GetComponent<UiSlotItem>();

			// 자격 판단
			Skill skill = (Skill)uiSlotItem.slotItemS.p;
			if (uiSkillLi.si)
			{
				Thing thingWearingSkill = (Thing)uiSkillLi.si;
				// Allowed only when the skill lists the item's Thing type.
				bool canMountSkill = skill.requiredThingTypes.Exists(x => x == thingWearingSkill.type);
				if (canMountSkill)
				{
					Init(uiSlotItem.slotItemS, uiSkillSlotIdx);

					// 다른 슬롯에 아이콘이 잇었다면 null로 바꿔줌
					for (int ii = 0; ii < uiSkillLi.slots.Count; ii++)
					{
						if (uiSkillLi.slots[ii] != this && uiSkillLi.slots[ii].siS == siS)
						{
							uiSkillLi.slots[ii].Init(null, uiSkillSlotIdx);
						}
					}
				}
				else
				{
					Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Invalid equipment type", "스킬을 장착할 수 없는 장비타입입니다."), 2f, false);
				}
			}
			else
			{
				// 들고 있는 슬롯아이템이 없을때
				Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Equip a item in the inventory tap first.", "인벤토리탭에서 장비를 먼저 장착하세요."), 2f, false);
			}
		}
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		uiSkillLi.selectedSlot = this;
		// Saves the position and parent for OnEndDrag to restore; reparenting to the root draws
		// the icon above the other UI.
		dragStartPos = rt_icon.position;
		dragStartRoot = rt_icon.parent;
		rt_icon.SetParent(rt_icon.root);
		uiSkillLi.selectedSlot.isIconDropedOnSlot = false;
	}

	public void OnDrag(PointerEventData eventData)
	{
		// Follows Input.mousePosition rather than the event's position.
		rt_icon.position = Input.mousePosition;
	}

	public void OnEndDrag(PointerEventData eventData)
	{
		rt_icon.SetParent(dragStartRoot);
		rt_icon.position = dragStartPos;

		// 슬롯이 자유롭게 드랍되지 않은 상태에서 드래그를 해제시 슬롯을 비움
		if (!uiSkillLi.selectedSlot.isIconDropedOnSlot)
		{
			Init(null, uiSkillSlotIdx);
			if (uiSkillLi.si == null)
			{
				return;
			}
			// Init(null) only hides the icon, so the socket data is cleared here.
			uiSkillLi.si.s.socketeds[uiSkillSlotIdx] = string.Empty;

			if (uiSkillLi.si.s.owner.btnThings[0] == uiSkillLi.si)
			{
				List<Slot> skillSlots = uiSkillLi.si.s.owner.slots.FindAll(x => x.type == Slot.Type.ActiveSkill).ToList();
				// Clears the mirrored ActiveSkill slot with the same index.
				skillSlots[uiSkillSlotIdx].ClearSlotItemInThisSlot(null, Slot.ClearType.Dump);
			}
		}
	}
	public void OnPointerClick(PointerEventData eventData)
	{

	}

}
