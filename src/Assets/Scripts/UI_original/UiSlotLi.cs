/*
 * Fills one slot row. The title comes from the slot type's info, the type line shows the equipped
 * item's name or an empty label, and the tier line appears only for a positive max level. The row
 * index is handed to the child UiSlot.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSlotLi : MonoBehaviour
{
    public Text txt_title;
    public Text txt_maxLv;
    public Text txt_tpye;
    public UiSlotItem p_uiSlotItem;

    [HideInInspector]
    public Slot slot;

    [HideInInspector]
    public UiSlot uiSlot;

    private void Awake()
    {
        uiSlot = GetComponentInChildren<UiSlot>();
    }

    public void UpdateUi( int _idx, Slot _slot )
    {
        this.slot = _slot;
        
        txt_title.text = JLang.ToStr( SlotItemManagerStatic.GetInfo( slot.type ).name );

        if( slot.slotItem )
        {
            txt_tpye.text = JLang.ToStr( slot.slotItem.fullName ) + JLang.Get( " equiped", " 장착중" );
        }
        else
        {
            txt_tpye.text = JLang.Get( "Empty", "비어있음" );
        }

        // A maxLv of zero or below blanks the tier text. For example, maxLv 3 shows "Max tier. 3".
        if( slot.maxLv <= 0 )
        {
            txt_maxLv.text = string.Empty;
        }
        else
        {
            txt_maxLv.text = JLang.Get( "Max tier", "최대티어" ) + ". " + slot.maxLv;
        }

        // The child UiSlot keeps the caller's index.
        uiSlot.uiSlotIdx = _idx;
    }
}
