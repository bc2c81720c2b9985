/*
 * Binds the controller's shortcut-eligible slots to on-screen shortcut buttons and turns button
 * presses into item or skill use. InitAllShortcuts must run first, because it stores the
 * controller and builds the button array that the other methods index. It runs again whenever the
 * slot set changes. UpdateAllShortcusts redraws each button from its current slot, and
 * OnClick_shortCut acts on the item behind the pressed button.
 */
using UnityEngine;
using System.Collections.Generic;

public class UiShortCutManager : MonoBehaviour
{
	public static UiShortCutManager ins;
	[SerializeField] GameObject rightBtnsRoot;
	[SerializeField] UiShortCutBtn[] leftBtns;
	[SerializeField] UiShortCutBtn[] rightBtns;
	UiShortCutBtn[] shortCutBtns;
	Controllable ctrl;
	void Awake()
	{
		ins = this;
	}

	// 컨트롤러 세팅 또는 인벤토리에 아이템을 추가할때 호출
	public void InitAllShortcuts(Controllable _ctrl = null)
	{
		// Passing null keeps the stored controller, so the first call must supply one, since ctrl
		// is read on the next line.
		if (_ctrl != null) { ctrl = _ctrl; }
		// Keeps only slots whose type allows shortcuts, in their original order.
		List<Slot> slots = ctrl.slots.FindAll(x => SlotItemManager.slotTypes[x.type].isShortcutAvailable == true);

		// PC와 모바일 구분
		bool isMobile = slots.Count > 6;
		if (isMobile)
		{
			rightBtnsRoot.SetActive(true);
			shortCutBtns = new UiShortCutBtn[11];
			for (int ii = 0; ii < 6; ii++)
			{
				shortCutBtns[ii] = leftBtns[ii];
			}
			for (int ii = 0; ii < 5; ii++)
			{
				shortCutBtns[ii + 6] = rightBtns[ii];
			}
		}
		else
		{
			rightBtnsRoot.SetActive(false);
			shortCutBtns = new UiShortCutBtn[6];
			for (int ii = 0; ii < 6; ii++)
			{
				shortCutBtns[ii] = leftBtns[ii];
			}
		}

		// Buttons past the slot count are cleared with Init(null), and slots past the button count
		// get no button; e.g. 8 slots fill buttons 0–7 and clear 8–10.
		for (int ii = 0; ii < shortCutBtns.Length; ii++)
		{
			if (ii < slots.Count)
			{
				slots[ii].shortCutBtn = shortCutBtns[ii];
				shortCutBtns[ii].Init(slots[ii]);
			}
			else
			{
				shortCutBtns[ii].Init(null);
			}
		}
	} // InitAllShortcuts()

	public void UpdateAllShortcusts()
	{
		for (int ii = 0; ii < shortCutBtns.Length; ii++)
		{
			// Re-initialises each button with its existing slot, refreshing the display without
			// rebinding.
			shortCutBtns[ii].Init(shortCutBtns[ii].slot);
		}
	}

	// ui버튼에 연결, 조이스틱 외 버튼, 스킬, 아이템 눌렀을때
	public void OnClick_shortCut(int _idx)
	{
		// _idx must be below the array length built by InitAllShortcuts (6 or 11).
		SlotItem si = shortCutBtns[_idx].slotItem;
		if (si == null)
		{
			return;
		}
		if (!si.s.canUse)
		{
			return;
		}

		if (si is Thing)
		{
			Thing t = (Thing)si;
			switch (t.type)
			{
				case Thing.Type.Food:
					// 바로 사용
					ctrl.UseSlotItem(t);
					break;
				default:
					// 다른 아이템 해제 후 버튼에 등록, 사용
					int btnIdx = t.btnIndex;
					if (ctrl.btnThings[btnIdx] != null)
					{
						ctrl.btnThings[btnIdx].s.SetBtnIdx(-1);
					}
					t.s.SetBtnIdx(btnIdx);
					ctrl.UseSlotItem(t);
					break;
			}
		}
		else if (si is Skill)
		{
			Skill sk = (Skill)si;
			sk.Use(ctrl);
		}
	} // OnClick_shortCut()
}
