/*
 * Extension methods that move SlotItems between slots. They keep item.slot and slot.slotItem in
 * step, parent the item under the slot transform with zero offset and unit scale, and hide it.
 */
using UnityEngine;

public static class SlotStatic
{
    public static bool HasFlag(this Slot.Type a, Slot.Type _type)
    {
        // A plain equality check, not a bitwise flag test.
        return a == _type;
    }
    public static void MoveTo(this SlotItem _slotItem, Slot _to)
    {
        if (_slotItem.slot)
        {
            _slotItem.slot.slotItem = null;
        }
        _slotItem.slot = _to;
        _to.slotItem = _slotItem;
        JMethod.AttachTo(_slotItem.gameObject, _to.tr, Vector3.zero, Vector3.zero, Vector3.one);
        _slotItem.gameObject.SetActive(false);
    }

    public static void Swap(this SlotItem _slotItemA, SlotItem _slotItemB)
    {
        // Both items must already be in slots, because each one takes the other's slot.
        Slot lastSlot = _slotItemA.slot;
        Slot curSlot = _slotItemB.slot;
        _slotItemA.slot = curSlot;
        curSlot.slotItem = _slotItemA;
        JMethod.AttachTo(_slotItemA.gameObject, curSlot.tr, Vector3.zero, Vector3.zero, Vector3.one);
        _slotItemA.gameObject.SetActive(false);
        _slotItemB.slot = lastSlot;
        lastSlot.slotItem = _slotItemB;
        JMethod.AttachTo(_slotItemB.gameObject, lastSlot.tr, Vector3.zero, Vector3.zero, Vector3.one);
        _slotItemB.gameObject.SetActive(false);
    }
}
