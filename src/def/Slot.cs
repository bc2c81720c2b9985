/*
 * A slot under a Controllable that holds at most one SlotItem. SetSlotItemInThisSlot fills it in
 * one of three ways: by moving an existing instance here, by swapping with the current item, or by
 * instantiating the prefab. ClearSlotItemInThisSlot empties it in one of three ways. When the
 * controller has to release an item, the call goes through ctrl.RemoveSelectedSlotItem, and the
 * cleanup runs in its callback.
 */
using System;
using UnityEngine;

public class Slot : FullInspector.BaseBehavior<FullInspector.FullSerializerSerializer>
{
    public enum Type
    {
        ActiveSkill = 0,
        PassiveSkill = 1,
        Consumable = 2,
        Ammo = 3,
        Utility = 4,
        WeaponA = 5,
        WeaponB = 6,
        HandR = 7,
        HandL = 8,
        Amor = 9,
        Accesary = 10,
    }
    public enum ClearType
    {
        ToInventory,
        ToOther,
        Dump,
    }
    public int maxLv;
    public Type type;
    [HideInInspector]
    public Controllable ctrl;
    [HideInInspector]
    public Transform tr;
    [HideInInspector]
    public UiShortCutBtn shortCutBtn;
    public SlotItem slotItem;
    protected override void Awake()
    {
        tr = transform;
        ctrl = GetComponentInParent<Controllable>();
    }

    /// <summary>
    /// Returns the item now in the slot. If the same data is already here, nothing changes.
    /// </summary>
    public SlotItem SetSlotItemInThisSlot(SlotItemS _slotItemS, Action _actOnComplete = null)
    {
        if (slotItem == null)
        {
            if (_slotItemS.ins)
            {
                // MoveTo also clears the slot the instance came from.
                _slotItemS.ins.MoveTo(this);
            }
            else
            {
                slotItem = CreateSlotItemInThisSlot(_slotItemS);
            }
        }
		else if(slotItem.s != _slotItemS)
		{
			if(_slotItemS.ins)
			{
				// The current item moves into the slot the incoming instance occupied.
				slotItem.Swap(_slotItemS.ins);
			}
			else
			{
				// The old item and its button index are kept before the replacement, so the
				// callback can pass the button binding to the new item.
				SlotItem lastSi = slotItem;
				int btnIdx = lastSi.s.GetBtnIdx();

                // The new item is created before the old one is released, so the callback can
                // refer to both.
                slotItem = CreateSlotItemInThisSlot(_slotItemS);
				
                // After the controller lets go, the callback moves the button binding if there was
                // one, destroys the old item and selects the new one.
                ctrl.RemoveSelectedSlotItem(lastSi, () => {
					if(btnIdx != -1)
					{
						slotItem.s.SetBtnIdx(btnIdx);
						lastSi.s.SetBtnIdx(-1);
						ctrl.btnThings[btnIdx] = (Thing)slotItem;
					}
					Destroy(lastSi.gameObject);
					ctrl.UseSlotItem(slotItem);
				});
			}
		}
        return slotItem;
    }

    public void ClearSlotItemInThisSlot(Action _actOnComplete, ClearType _clearType)
    {
        // An empty slot returns at once, and the callback is not invoked.
        if (!slotItem)
        {
            return;
        }
        switch (_clearType)
        {
            case ClearType.ToInventory:
                // A button-bound item is unbound and released through the controller, with cleanup
                // in the callback. An unbound item is cleaned up immediately.
                int btnIdx = slotItem.s.GetBtnIdx();
                if (btnIdx != -1)
                {
                    ctrl.btnThings[btnIdx] = null;
                    slotItem.s.SetBtnIdx(-1);
                    ctrl.RemoveSelectedSlotItem(slotItem, () =>
                    {
                        if (_actOnComplete != null)
                        {
                            _actOnComplete();
                        }
                        slotItem.s.uiSlotIdx = 1000;
                        Destroy(slotItem.gameObject);
                        slotItem = null;
                        if (ctrl.isLocal)
                        {
                            UiShortCutManager.ins.UpdateAllShortcusts();
                        }
                    });
                }
                else
                {
                    slotItem.s.uiSlotIdx = 1000;
                    Destroy(slotItem.gameObject);
                    slotItem = null;
                    if (ctrl.isLocal)
                    {
                        UiShortCutManager.ins.UpdateAllShortcusts();
                    }
                }
                break;
            case ClearType.ToOther:
                // The item is detached from this slot and its button, but it is not destroyed.
                slotItem.s.SetBtnIdx(-1);
                ctrl.RemoveSelectedSlotItem(slotItem, () =>
                {
                    if (_actOnComplete != null)
                    {
                        _actOnComplete();
                    }
                    slotItem.s.uiSlotIdx = 2000;
                    slotItem = null;
                });

                break;
            case ClearType.Dump:
                // A Thing is released through the controller and then destroyed. A Skill is
                // destroyed directly, and for the local player its shortcut button is reset.
                if (slotItem is Thing)
                {
                    ctrl.RemoveSelectedSlotItem(slotItem, () =>
                    {
                        Destroy(slotItem.gameObject);
                    });
                }
                else if (slotItem is Skill)
                {
                    slotItem.s.uiSlotIdx = 1000;
                    if (ctrl.isLocal)
                        shortCutBtn.Init(null);

                    Destroy(slotItem.gameObject);
                }
                break;
        }
    }

    SlotItem CreateSlotItemInThisSlot(SlotItemS _slotItemS)
    {
        // The instance is parented and hidden by MoveTo before InitInstance binds it to the owning
        // controller.
        SlotItem si = Instantiate(_slotItemS.p);
        si.s = _slotItemS;
        si.MoveTo(this);
        si.InitInstance(ctrl, _slotItemS);
        return si;
    }
}
