/*
 * Shows one slot item inside a UI slot and lets the pointer drag it between slots. Init parents
 * the view under a UiSlot and fills in the icon, condition bar, grade colour, name, level,
 * quantity, equipped label and disabled mark from the item data. While dragging, the view sits
 * under the canvas root. If nothing has reparented it under a UiSlot by the end of the drag, it
 * returns to where it started. MoveTo records the new slot index and reparents the view. Clicks
 * are forwarded to a delegate that the owner sets.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class UiSlotItem : MonoBehaviour, IBeginDragHandler, IDragHandler, IEndDragHandler, IPointerClickHandler
{
	public delegate void Del_onClick();
	/// <summary>
	/// Static, so all instances share one value: the parent at the start of the latest drag.
	/// </summary>
	public static Transform startParent;
	Vector3 startPosition;
	[SerializeField] Image img_icon;
	[HideInInspector]
	public SlotItemS slotItemS;
	[HideInInspector]
	public UiSlot uiSlot;
	[SerializeField] Image img_selectMark;
	[SerializeField] Image img_gloss;
	[SerializeField] Image img_condition;
	[SerializeField] Image img_bg;
	[SerializeField] Image img_disable;
	[SerializeField] Text txt_name;
	[SerializeField] Text txt_lv;
	[SerializeField] Text txt_quantity;
	[SerializeField] Text txt_equiped;
	[HideInInspector]
	public RectTransform rectTr;
	[HideInInspector]
	public Del_onClick del_onClick;
	void Awake()
	{
		rectTr = GetComponent<RectTransform>();
	}

	public void Init(SlotItemS _slotItemS, UiSlot _uiSlot)
	{
		uiSlot = _uiSlot;
		gameObject.AttachTo(uiSlot.uiSlotItemRoot, Vector3.zero);

		slotItemS = _slotItemS;
		img_icon.sprite = slotItemS.p.icon;
		img_selectMark.gameObject.SetActive(false);
		img_gloss.gameObject.SetActive(false);
		// The bar fills with the used share, 1 − c/m clamped by Lerp; e.g. c=30, m=100 gives 0.7.
		// With no condition stat the bar is empty.
		StatS cdtn = StatStatic.Get(slotItemS.stats, StatType.Condition);
		if (cdtn == null)
		{
			img_condition.fillAmount = 0;
		}
		else
		{
			img_condition.fillAmount = Mathf.Lerp(1, 0, cdtn.c / cdtn.m);
		}
		if (_slotItemS.p is Thing)
		{
			img_bg.color = SlotItemManagerStatic.GetInfo(((Thing)_slotItemS.p).grade).color;
		}
		txt_name.text = JLang.ToStr(slotItemS.p.fullName);
		txt_lv.text = _slotItemS.lv.ToString();
		// The equipped label is shown only for items of the local controller whose slot index is
		// below 1000.
		if (_slotItemS.owner == GameManager.ins.localCtrl && _slotItemS.uiSlotIdx < 1000)
		{
			// 장비쓰는사람이 localCtrl
			txt_equiped.gameObject.SetActive(true);
		}
		ActorData quantity = ActorStatic.Get(slotItemS.datas, ActorData.Type.Quantity);
		if (quantity != null)
		{
			txt_quantity.text = "X" + ActorStatic.Get(slotItemS.datas, ActorData.Type.Quantity).val;
		}
		else
		{
			txt_quantity.text = string.Empty;
		}
		if (_slotItemS.canUse)
		{
			img_disable.gameObject.SetActive(false);
		}
		else
		{
			img_disable.gameObject.SetActive(true);
		}

	}

	public void Select(bool _isOn)
	{
		img_selectMark.gameObject.SetActive(_isOn);
		img_gloss.gameObject.SetActive(_isOn);
	}

	public void MoveTo(UiSlot _uiSlot)
	{
		slotItemS.uiSlotIdx = _uiSlot.uiSlotIdx;
		rectTr.SetParent(_uiSlot.uiSlotItemRoot);
		rectTr.anchoredPosition = Vector2.zero;
	}

	public void OnBeginDrag(PointerEventData eventData)
	{
		// Items that cannot be dragged still record their start, so OnEndDrag can put them back.
		if (!slotItemS.p.canDragUSI)
		{
			startPosition = transform.position;
			startParent = transform.parent;
			return;
		}

		if (UiPlayer.ins.canDragUSI)
		{
			startPosition = transform.position;
			startParent = transform.parent;
			// With raycasts off on the dragged image, the pointer can reach the slot underneath.
			transform.GetComponent<Image>().raycastTarget = false;
			// Under the root, the item draws above the other UI while it is dragged.
			transform.parent = transform.root;
		}
	}
	public void OnDrag(PointerEventData eventData)
	{
		if (!slotItemS.p.canDragUSI)
		{
			return;
		}
		if (UiPlayer.ins.canDragUSI)
		{
			rectTr.position = Input.mousePosition;
		}
	}
	public void OnEndDrag(PointerEventData eventData)
	{
		if (!slotItemS.p.canDragUSI)
		{
			rectTr.parent = startParent;
			rectTr.position = startPosition;
			return;
		}

		if (UiPlayer.ins.canDragUSI)
		{
			transform.GetComponent<Image>().raycastTarget = true;
			// If no drop has placed the item under a UiSlot, it goes back to its start parent and
			// position.
			if (rectTr.GetComponentInParent<UiSlot>() == null)
			{
				rectTr.parent = startParent;
				rectTr.position = startPosition;
			}
		}
	}

	// 슬롯아이템 이미지를 클릭했을때
	public void OnPointerClick(PointerEventData eventData)
	{
		// del_onClick must be assigned before any click, because it is invoked without a null
		// check.
		del_onClick();
	}
}
