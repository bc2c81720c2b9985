/*
 * Runs the player's inventory-style panel. Init builds the equipped-slot rows, the unequipped drop
 * target and the skill rows for a controllable. Show then spawns one item widget per owned thing
 * or skill into the uiSlots map, and SetInvenType chooses which sub-panels and widgets are visible
 * for the chosen mode. The uiSlots keys are equipment slot indices, plus 1000 for the unequipped
 * area and 2000 for the other pawn's area. Drop callbacks and TryTransaction move SlotItemS
 * records between pawns' thingSs lists and gold. Init must run before Show, because Show reads
 * playerPawn, which only Init sets.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;
using FullInspector;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UiPlayer : BaseBehavior<FullSerializerSerializer>
{
    /// <summary>
    /// Set to the most recent instance to run Awake; other UI code reaches the panel through it.
    /// </summary>
    public static UiPlayer ins;
    public R r;
    /// <summary>
    /// Keys 0 up to slots.Count-1 are overwritten by SetSubpopup_equiped. Keys 1000 and 2000 must
    /// already be present, because Show, the drop handlers and Sell index them directly.
    /// </summary>
    public Dictionary<int, UiSlot> uiSlots;   
    /// <summary>
    /// Widgets for the player's items; they are destroyed and respawned on every Show and destroyed
    /// on Hide.
    /// </summary>
    List<UiSlotItem> uiSlotItems_player = new List<UiSlotItem>();
    /// <summary>
    /// Widgets for the other pawn's items; they are rebuilt only when Show receives a pawn and are
    /// destroyed on Hide.
    /// </summary>
    List<UiSlotItem> uiSlotItems_other = new List<UiSlotItem>();
    /// <summary>
    /// One row per equipment slot of the last controllable passed to Init.
    /// </summary>
    List<UiSlotLi> uiSlotLis = new List<UiSlotLi>();
    List<UiSkillLi> uiSkillLis = new List<UiSkillLi>();
    /// <summary>
    /// Upgrade has no case in SetInvenType, so choosing it only stores the type and leaves the
    /// sub-panels and selection unchanged.
    /// </summary>
    public enum Type
    {
        Invetory,
        Safe,
        Transaction,
        RepairAndUpgrade,
        Craft,
        Upgrade,
        Skill,
        Character,
        Learn,
        Ride,
    }
    public Type type;
    [HideInInspector]
    public Pawn otherPawn;
    Pawn playerPawn;
    Ride playerRide;

    /// <summary>
    /// selectedSlotItmeS keeps the data record behind the selected widget, so SelectInitUiSlotItem
    /// can find it again after Show respawns all widgets.
    /// </summary>
    public UiSlotItem selectedUSI;
    SlotItemS selectedSlotItmeS;
    public bool canDragUSI;
    /// <summary>
    /// Set by Show and cleared by Hide, so the body of Hide, including its save, runs only once per
    /// opening.
    /// </summary>
    bool isOn;        
    
    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    /// <summary>
    /// Row building comes first and works for any controllable. Stats and skill rows exist only for
    /// a Pawn, and a Ride only records playerRide.
    /// </summary>
    public void Init(Controllable _ctrl)
    {
        SetSubpopup_equiped(_ctrl);
        SetSubpopup_unequiped(_ctrl);
        if (_ctrl is Pawn)
        {
            playerPawn = _ctrl as Pawn;
            SetSubPopup_stat(playerPawn.s.statSs);
            // Skill rows come only from the right-hand and the two weapon slots, one row per
            // matching slot.
            SetSubpopup_skill(playerPawn.slots.FindAll(x => x.type == Slot.Type.HandR || x.type == Slot.Type.WeaponA || x.type == Slot.Type.WeaponB));
        }
        else if (_ctrl is Ride)
        {
            playerRide = _ctrl as Ride;
        }
    }

    public void Show(Type _type, Pawn _other = null)
    {
        isOn = true;
        type = _type;

        // Game input through UiControl stays off while the panel is open; Hide turns it back on.
        if (UiControl.ins) UiControl.ins.isEnable = false;

        otherPawn = _other;
        r.root.gameObject.SetActive(true);
        r.closeBtn.SetActive(true);

        JMethod.DestroyAndClear(uiSlotItems_player);
        List<SlotItemS> slotItemSs = playerPawn.s.thingSs;
        // With a ride set, no skills are merged. Otherwise the list holds things first and then
        // skills, and that order sets the order of the widgets.
        var slotSkills = (playerRide != null) ? new List<SlotItemS>() : playerPawn.s.skillSs;
        slotItemSs = slotItemSs.Concat(slotSkills).ToList();
            
        for (int i = 0; i < slotItemSs.Count; i++)
        {
            // An item whose uiSlotIdx has no registered drop target gets no widget at all.
            if (uiSlots.ContainsKey(slotItemSs[i].uiSlotIdx))
            {
                var uiSlot = uiSlots[slotItemSs[i].uiSlotIdx];
                var itemslot = slotItemSs[i];
                var uiSlotItem = Instantiate(r.p_itemSlot);
                if (type == Type.Transaction)
                {
                    // While trading, equipped items (index below 1000) are drawn in the unequipped
                    // area, so every sellable item sits in one list. For example, an item in slot
                    // 2 appears under key 1000, while its stored uiSlotIdx stays 2.
                    if (itemslot.uiSlotIdx < 1000) uiSlotItem.Init(itemslot, uiSlots[1000]);
                    else uiSlotItem.Init(itemslot, uiSlot);
                }
                else
                {
                    uiSlotItem.Init(itemslot, uiSlot);
                }
                uiSlotItems_player.Add(uiSlotItem);
            }
           
        }
        for (int i = 0; i < uiSlotItems_player.Count; i++)
        {
            var uiSlotItem = uiSlotItems_player[i];
            // The lambda captures a local declared inside the loop, so each widget selects itself
            // rather than the last one.
            uiSlotItem.del_onClick = () => SelectUiSlotItem(uiSlotItem);
        }
        if (otherPawn)
        {
            JMethod.DestroyAndClear(uiSlotItems_other);
            for (int i = 0; i < otherPawn.s.thingSs.Count; i++)
            {
                // In any mode other than these two, the other pawn's widgets are still cleared,
                // but none are spawned.
                if (_type == Type.Transaction || _type == Type.Safe )
                {
                    var itemslot = otherPawn.s.thingSs[i];
                    var uiSlotItem = Instantiate(r.p_itemSlot).GetComponent<UiSlotItem>();
                    uiSlotItem.gameObject.AttachTo(uiSlots[2000].uiSlotItemRoot, Vector2.zero);
                    uiSlotItems_other.Add(uiSlotItem);
                    uiSlotItem.Init(itemslot, uiSlots[2000]);
                }
            }

            for (int i = 0; i < uiSlotItems_other.Count; i++)
            {
                var uiSlotItem = uiSlotItems_other[i];
                uiSlotItem.del_onClick = () => SelectUiSlotItem(uiSlotItem);
            }
        }

        // This runs last so the visibility filters and the initial selection act on the widgets
        // that were just spawned.
        SetInvenType(_type);
        
    }

    /// <summary>
    /// Returns at once if the panel is already closed.
    /// </summary>
    public void Hide(bool isHideTab)
    {
        if (!isOn) return;        
        isOn = false;
            
        if (UiControl.ins) UiControl.ins.isEnable = true;

        otherPawn = null;
        JMethod.DestroyAndClear(uiSlotItems_player);
        JMethod.DestroyAndClear(uiSlotItems_other);

        r.root.gameObject.SetActive(false);
        r.closeBtn.SetActive(false);

        User.ins.SaveAllAndSync();
    }

    /// <summary>
    /// Switches modes without respawning widgets. It sets drag permission, widget visibility and
    /// the seven sub-panel roots, then restores or picks a selection.
    /// </summary>
    public void SetInvenType(Type _type)
    {
        type = _type;

        switch (_type)
        {
            case Type.Invetory:
                canDragUSI = true;
                // The inventory view hides skill widgets and the skill slot rows.
                for (int i = 0; i < uiSlotItems_player.Count; i++)
                    uiSlotItems_player[i].gameObject.SetActive(!(uiSlotItems_player[i].slotItemS.p is Skill));

                for (int i = 0; i < uiSlotLis.Count; i++)
                    uiSlotLis[i].gameObject.SetActive(!(uiSlotLis[i].slot.type == Slot.Type.ActiveSkill || uiSlotLis[i].slot.type == Slot.Type.PassiveSkill));
                // A normalized position of 1 scrolls the list back to the top.
                r.sr_uiSlotLis.verticalNormalizedPosition = 1;

                ToggleSubPopup(false, true, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Safe:
            case Type.Transaction:
                canDragUSI = true;
                for (int i = 0; i < uiSlotItems_player.Count; i++)
                    uiSlotItems_player[i].gameObject.SetActive(!(uiSlotItems_player[i].slotItemS.p is Skill));
                ToggleSubPopup(false, false, true, false, true, false, false);
                // This reads otherPawn, so Safe and Transaction need a pawn passed to Show.
                SetSubPopup_others();
                SelectInitUiSlotItem();
                break;
            case Type.RepairAndUpgrade:
                canDragUSI = true;
                ToggleSubPopup(false, true, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Craft:
                canDragUSI = true;
                ToggleSubPopup(true, false, false, false, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Skill:
                canDragUSI = true;
                for (int i = 0; i < uiSlotItems_player.Count; i++)
                    uiSlotItems_player[i].gameObject.SetActive(uiSlotItems_player[i].slotItemS.p is Skill);
                // Skill rows are rebuilt each time this tab opens, so they show what the hand and
                // weapon slots hold now.
                SetSubpopup_skill(playerPawn.slots.FindAll(x => x.type == Slot.Type.HandR || x.type == Slot.Type.WeaponA || x.type == Slot.Type.WeaponB));

                r.sr_uiSlotLis.verticalNormalizedPosition = 1;

                ToggleSubPopup(false, false, false, true, true, false, false);
                SelectInitUiSlotItem();
                break;
            case Type.Character:
                canDragUSI = true;
                ToggleSubPopup(false, false, false, false, false, true, true);
                // Character mode shows the journal and stats and does not change the selection.
                SetSubPopup_journal(playerPawn);           
                UiSlotItemDetail.ins.UpdateUi(playerPawn);
                break;
            case Type.Learn:
                canDragUSI = true;
                ToggleSubPopup(false, false, true, false, false, false, false);
                r.txt_othersGold.text = otherPawn.s.gold.ToString("N0") + "G";
                SetSubPopup_others();
                SelectInitUiSlotItem();
                break;
            case Type.Ride:
                // Ride is the only mode that turns dragging off.
                canDragUSI = false;
                ToggleSubPopup(false, true, false, false, false, false, true);
                SelectInitUiSlotItem();
                break;
        }
    }    
    /// <summary>
    /// Destroys the old rows, then builds one row per slot of _ctrl and registers its UiSlot under
    /// that slot's index. Each row's drop handler equips the dropped item in that slot.
    /// </summary>
    void SetSubpopup_equiped(Controllable _ctrl)
    {        
        for (int i = 0; i < uiSlotLis.Count; i++)
        {
            Destroy(uiSlotLis[i].gameObject);
        }
        uiSlotLis.Clear();
        
        for (int i = 0; i < _ctrl.slots.Count; i++)
        {
            var slot = _ctrl.slots[i];
            var uiSlotLi = Instantiate(r.p_slotLi);
            var uiSlot = uiSlotLi.uiSlot;
            // Existing keys are replaced, so a controllable with fewer slots leaves the higher
            // keys from a previous one in place.
            if (uiSlots.ContainsKey(i))
                uiSlots[i] = uiSlot;
            else
                uiSlots.Add(i, uiSlot);
            uiSlotLi.gameObject.AttachTo(r.root_uiSlotLis, Vector3.zero, Vector3.zero, Vector3.one);
            uiSlotLi.UpdateUi(i, slot);
            uiSlotLis.Add(uiSlotLi);
            UiSlot.Del_onDrop dropAction = (UiSlotItem droppedUSI) =>
            {
                // Returning false refuses the drop. This happens when the current occupant or the
                // dropped item is not draggable.
                if (uiSlotLi.slot.slotItem != null && !uiSlotLi.slot.slotItem.canDragUSI) return false;
                if (!droppedUSI.slotItemS.p.canDragUSI) return false;

                // 새로 들어갈 슬롯에 넣을 아이템
                var thereSlot = _ctrl.slots[uiSlot.uiSlotIdx];
                var itemInThisSlot = droppedUSI.slotItemS;
                // The value returned here is used below only when the target slot had no widget.
                var thereLastItem = thereSlot.SetSlotItemInThisSlot(itemInThisSlot, null);

                // The cast requires the dropped item's p to be a Thing; any other type throws
                // InvalidCastException.
                int btnIdx = ((Thing)itemInThisSlot.p).btnIndex;
                // Swap: the occupant's widget moves to where the dropped widget came from. For
                // example, dragging from slot 3 onto an occupied slot 1 sends slot 1's widget to
                // uiSlots[3].
                if (uiSlot.items.Count > 0)
                {
                    uiSlot.items[0].MoveTo(uiSlots[droppedUSI.slotItemS.uiSlotIdx]);
                    droppedUSI.MoveTo(uiSlot);
                }
                else
                {                    
                    // With an empty target, the button index is recorded and the returned item is
                    // bound and used only if that button has no thing yet.
                    if (_ctrl.btnThings[btnIdx] == null)
                    {
                        itemInThisSlot.SetBtnIdx(btnIdx);
                                                
                        _ctrl.btnThings[btnIdx] = thereLastItem as Thing;
                        _ctrl.UseSlotItem(thereLastItem, null);
                    }
                }

                // The index is updated only after the swap, because MoveTo above still reads the
                // old index from the same record.
                itemInThisSlot.uiSlotIdx = uiSlot.uiSlotIdx;
                UiShortCutManager.ins.UpdateAllShortcusts();
               
                return true;                
            };
            // The handler is bound to the user's pawn, while the slot comes from _ctrl.
            uiSlot.Init(User.ins.pawn, _ctrl.slots[i], dropAction);
        }       
    }
    /// <summary>
    /// Registers the drop handler for the unequipped area, key 1000.
    /// </summary>
    public void SetSubpopup_unequiped(Controllable _ctrl)
    {        
        // Gold text is set only when the controllable is a Pawn.
        if (_ctrl is Pawn) r.txt_playerGold.text = (GameManager.ins.localCtrl as Pawn).s.gold.ToString();

        #region U_unequipped
        UiSlot.Del_onDrop dropAction = (UiSlotItem droppedUSI) =>
        {
            if (!droppedUSI.slotItemS.p.canDragUSI) return false;

            // A drop coming from the other pawn's area during a trade is a purchase, with the
            // other pawn as seller.
            if (otherPawn && droppedUSI.uiSlot == uiSlots[2000])
            {
                return TryTransaction(otherPawn, _ctrl as Pawn, droppedUSI);
            }
            else
            {
                // An item that carries a BtnIdx entry and sits at an equipment index is unequipped
                // back to the inventory. The callback uses slot 0's item only for a Thing with a
                // button index of 0 or more.
                var data = droppedUSI.slotItemS.datas.Get(ActorData.Type.BtnIdx);
                
                if (data != null && droppedUSI.slotItemS.uiSlotIdx < _ctrl.slots.Count)
                {
                    var btnIdx = data.val;
                    _ctrl.slots[droppedUSI.slotItemS.uiSlotIdx].ClearSlotItemInThisSlot(() =>
                    {
                        if (droppedUSI.slotItemS.p is Thing && btnIdx >= 0)
                        {
                            _ctrl.UseSlotItem(_ctrl.slots[0].slotItem, null);
                        }
                    },Slot.ClearType.ToInventory);
                }
            }
            
            // All other drops are accepted with no data change.
            return true;
        };
        uiSlots[1000].Init(User.ins.pawn, null, dropAction);
        #endregion
    }
    /// <summary>
    /// Fills in the other pawn's name and gold. Its drop handler refuses drops that start in area
    /// 2000 itself, and any other drop makes the user's pawn the seller.
    /// </summary>
    void SetSubPopup_others()
    {
        r.txt_othersName.text = otherPawn.fullName.ToStr();
        r.txt_othersGold.text = otherPawn.s.gold.ToString("0") + "G";
        UiSlot.Del_onDrop dropAction = (UiSlotItem droppedUSI) =>
        {
            return (droppedUSI.uiSlot != uiSlots[2000]) ? TryTransaction(User.ins.pawn, otherPawn, droppedUSI) : false;
        };
        uiSlots[2000].Init(otherPawn, null, dropAction);
    }
    /// <summary>
    /// Replaces the skill rows with one row per given slot, each showing that slot's item.
    /// </summary>
    void SetSubpopup_skill(List<Slot> _slots)
    {        
        JMethod.DestroyAndClear(uiSkillLis);
        for (int i = 0; i < _slots.Count; i++)
        {
            var uiSkillLi = Instantiate(r.p_uiSkillLi);
            uiSkillLi.gameObject.AttachTo(r.root_uiSkillLis, Vector3.zero, Vector3.zero, Vector3.one);
            uiSkillLi.Init(_slots[i].slotItem);
            uiSkillLis.Add(uiSkillLi);
        }
    }

    void SetSubPopup_stat(List<StatS> stats)
    {
        UiStat.ins.SetUiStatListItems(playerPawn, stats);
    }
    void SetSubPopup_journal(Pawn pawn)
    {
        UiQuest.ins.SetUiQuestLis(pawn);
    }

    /// <summary>
    /// The flag order matches the seven roots set below, so callers must pass them in this order.
    /// </summary>
    void ToggleSubPopup(bool _craft, bool _equiped, bool _other, bool _equipedSkills ,bool _unequiped, bool _journal,bool _stat)
    {        
        r.root_craft.SetActive(_craft);
        r.root_equiped.SetActive(_equiped);
        r.root_others.SetActive(_other);
        r.root_equipedSkills.SetActive(_equipedSkills);
        r.root_unequiped.SetActive(_unequiped);
        r.root_journal.SetActive(_journal);
        r.root_stat.SetActive(_stat);
    }

    /// <summary>
    /// Starts a sale of the selected widget and moves it under the other pawn's area right away. If
    /// the popup is declined, TryTransaction's cancel branch returns it to its own slot's root.
    /// </summary>
    public void Sell()
    {        
        TryTransaction(User.ins.pawn, otherPawn, selectedUSI);
        selectedUSI.rectTr.SetParent(uiSlots[2000].uiSlotItemRoot);
    }

    /// <summary>
    /// An Installable is spawned at the pawn's pickup offset, rotated with the pawn, and held. An
    /// Eatable with a live instance is used through the pawn; otherwise its Quantity drops by one
    /// and it is removed at 0.
    /// </summary>
    public void Use()
    {
        var slotItem = selectedUSI.slotItemS.p;

        if (slotItem is Installable)
        {
            var prefab = slotItem as Installable;
            var instance = Instantiate(prefab, User.ins.pawn.tr.position + User.ins.pawn.tr.rotation * User.ins.pawn.pickupPosOffset, User.ins.pawn.tr.rotation);

            instance.InitInstance(User.ins.pawn, selectedUSI.slotItemS);
            instance.Hold();
        }

        else if (slotItem is Eatable)
        {
            var slotItemS = selectedUSI.slotItemS;
            if (slotItemS.ins) User.ins.pawn.UseSlotItem(slotItemS.ins);
            else if (--slotItemS.datas.Get(ActorData.Type.Quantity).val <= 0) User.ins.pawn.s.thingSs.Remove(slotItemS);
            Show(type, otherPawn);
        }      
    }

    public void Dump()
    {
        // Passing no destination removes the selected item from the pawn without giving it to
        // anyone.
        MoveSelected(User.ins.pawn, null, 0);
    }

    // 선택한 아이템을 _from 에서 _to 로 옮김, _to 가 없으면 버림
    public void MoveSelected(Pawn _from, Pawn _to, int _uiSlotIdx)
    {
        // The item is unequipped using its old index before it leaves _from's list; then it is
        // given to _to with the new index.
        var slotItemS = selectedUSI.slotItemS;
        ClearEquiped(_from, slotItemS, slotItemS.uiSlotIdx);
        _from.s.thingSs.Remove(slotItemS);
        if (_to)
        {
            _to.s.thingSs.Add(slotItemS);
            slotItemS.owner = _to;
            slotItemS.uiSlotIdx = _uiSlotIdx;
        }
        Show(type, otherPawn);
        User.ins.SaveAllAndSync();
    }

    // 장착된 아이템이면 슬롯, 단축키, 손에서 해제
    void ClearEquiped(Pawn _pawn, SlotItemS _slotItemS, int _uiSlotIdx)
    {
        // Indices at or past the slot count, such as 1000 or 2000, are not equipment slots, so
        // there is nothing to clear.
        if (_uiSlotIdx >= _pawn.slots.Count) return;
        _pawn.slots[_uiSlotIdx].slotItem = null;
        UiShortCutManager.ins.UpdateAllShortcusts();

        // 현재 SlotItem 이 Thing 확인
        if (_pawn.btnThings[0] != null && _pawn.btnThings[0].s == _slotItemS)
        {
            // If the thing bound to button 0 is this item, it is released and its GameObject is
            // destroyed in the callback.
            _pawn.RemoveSelectedSlotItem(_pawn.btnThings[0], () =>
            {
                Destroy(_pawn.btnThings[0].gameObject);
                _pawn.btnThings[0] = null;
            });
        }
    }

    /// <summary>
    /// Selects the widget for the previously selected record if it still exists, and otherwise the
    /// first suitable widget. Safe, Craft, Learn and Ride have no case, so nothing is selected in
    /// those modes.
    /// </summary>
    void SelectInitUiSlotItem()
    {        
        selectedUSI = null;

        if (selectedSlotItmeS != null)
        {
            switch (type)
            {
                case Type.Invetory:
                case Type.RepairAndUpgrade:
                    selectedUSI = uiSlotItems_player.Find(x => x.slotItemS == selectedSlotItmeS && x.slotItemS.p is Thing);
                    break;
                case Type.Skill:
                    selectedUSI = uiSlotItems_player.Find(x => x.slotItemS == selectedSlotItmeS && x.slotItemS.p is Skill);
                    break;
                case Type.Transaction:
                    // Trading always falls through to the first of the other pawn's widgets.
                    selectedUSI = null;                    
                    break;
            }
        }

        if (selectedUSI == null)
        {
            switch (type)
            {
                case Type.Invetory:
                case Type.RepairAndUpgrade:
                    selectedUSI = uiSlotItems_player.Find(x => (x.slotItemS.p is Thing));
                    break;
                case Type.Skill:
                    selectedUSI = uiSlotItems_player.Find(x => (x.slotItemS.p is Skill));
                    break;
                case Type.Transaction:
                    selectedUSI = uiSlotItems_other.Count > 0 ? uiSlotItems_other[0] : null;
                    break;
            }
        }

        // Cleared so that the same-record check in SelectUiSlotItem does not block selecting a
        // respawned widget for the same record.
        selectedSlotItmeS = null;
        SelectUiSlotItem(selectedUSI);
    }
    void SelectUiSlotItem(UiSlotItem _uiSlotItem)
    {
        if (_uiSlotItem == null) return;
        // Clicking the already selected record again does nothing.
        if (selectedSlotItmeS == _uiSlotItem.slotItemS) return;

        selectedSlotItmeS = _uiSlotItem.slotItemS;
        selectedUSI = _uiSlotItem;

        // Every widget in both lists is deselected first, so exactly the chosen one ends up
        // highlighted.
        for (int i = 0; i < uiSlotItems_player.Count; i++)
            uiSlotItems_player[i].Select(false);

        for (int i = 0; i < uiSlotItems_other.Count; i++)
            uiSlotItems_other[i].Select(false);

        selectedUSI.Select(true);
        UiSlotItemDetail.ins.UpdateUi(type, selectedUSI);
    }    

    /// <summary>
    /// The direction depends on whether the buyer is the local pawn. A purchase costs the full
    /// price.c and needs enough gold. A sale pays 70%, for example 100 becomes 70, and does not
    /// check the buyer's gold. Returns false only when the buyer is short of gold. The trade itself
    /// waits for the popup, so true means only that the popup was shown.
    /// </summary>
    public bool TryTransaction(Pawn _seller, Pawn _buyer, UiSlotItem _uiSlotItem)
    {
        var slotItemS = _uiSlotItem.slotItemS;
            
        if (_buyer == (GameManager.ins.localCtrl as Pawn))
        {
            float price = slotItemS.price.c;

            if (HasEnoughMoney(price))
            {
                string PopupText_eng = "It will cost " + price.ToString("N0") + "G. Do you want to proceed?";
                string PopupText_kr = price.ToString("N0") + "G가 소모됩니다. 계속 진행하시겠습니까?";
                Jui.ins.ShowPopupYesNo(JLang.Get(PopupText_eng, PopupText_kr), () =>
                {
                    _seller.s.thingSs.Remove(_uiSlotItem.slotItemS);
                    _buyer.s.thingSs.Add(_uiSlotItem.slotItemS);
                    _buyer.s.gold -= price;
                    _seller.s.gold += price;
                    // A bought item goes to the unequipped area.
                    slotItemS.uiSlotIdx = 1000;
                    slotItemS.owner = _buyer;
                    r.txt_playerGold.text = _buyer.s.gold.ToString("N0") + "G";
                    r.txt_othersGold.text = otherPawn.s.gold.ToString("N0") + "G";

                    Show(type, otherPawn);
                    User.ins.SaveAllAndSync();
                }, () =>
                {
                    // On cancel, the widget goes back under the other pawn's area.
                    _uiSlotItem.transform.SetParent(uiSlots[2000].uiSlotItemRoot);
                    slotItemS.uiSlotIdx = 2000;
                }
                );

                return true;
            }
            else
            {
                Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold.","소지금이 부족합니다."), 1.5f, true);
                return false;
            }
        }
        else
        {
            float price = slotItemS.price.c * 0.7f;
            string PopupText_eng = "Do you want to sell it at " + price.ToString("N0") + "G?";
            string PopupText_kr = price.ToString("N0") + "G에 판매합니다. 계속 진행하시겠습니다.";
            // The index is kept before the popup, so confirming can unequip from it and cancelling
            // can restore it.
            int uiSlotIdx = slotItemS.uiSlotIdx;
            Jui.ins.ShowPopupYesNo(JLang.Get(PopupText_eng, PopupText_kr), () =>
            {
                // The item is unequipped before it leaves the seller's list.
                ClearEquiped(_seller, slotItemS, uiSlotIdx);
                print("c");
                _seller.s.thingSs.Remove(_uiSlotItem.slotItemS);
                _buyer.s.thingSs.Add(_uiSlotItem.slotItemS);
                _buyer.s.gold -= price;
                _seller.s.gold += price;
                slotItemS.uiSlotIdx = 2000;
                slotItemS.owner = _buyer;
                r.txt_playerGold.text = _seller.s.gold.ToString("N0") + "G";
                r.txt_othersGold.text = otherPawn.s.gold.ToString("N0") + "G";

                Show(type, otherPawn);
                User.ins.SaveAllAndSync();
            }, () =>
            {
                _uiSlotItem.transform.SetParent(_uiSlotItem.uiSlot.uiSlotItemRoot);
                slotItemS.uiSlotIdx = uiSlotIdx;
            });
        }
        return true;
    }

    /// <summary>
    /// The price comes from the current level. Confirming deducts gold, raises the level by one,
    /// reapplies level effects and refreshes the detail view.
    /// </summary>
    public void TryUpgrade()
    {
        var data = selectedSlotItmeS.p.GetUpgradePrice(selectedSlotItmeS.lv);
        if (HasEnoughMoney(data))
        {
            var msg = JLang.Get("Do you want to upgrade it?","이 아이템을 업그레이드하겠습니까?") + "\n" + data + "G";
            Jui.ins.ShowPopupYesNo(msg, () => 
            {
                User.ins.pawn.s.gold -= data;
                selectedSlotItmeS.lv++;
                selectedSlotItmeS.ApplyLvAndCondition();
                r.txt_playerGold.text = User.ins.pawn.s.gold.ToString("N0") + "G";
                UiSlotItemDetail.ins.UpdateUi(type, selectedUSI);
            }, () =>
            {
                print("cancel...");
            });
        }
        else
        {
            Jui.ins.ShowToast(Jui.Type.Error, JLang.Get("Not enough gold.", "소지금이 부족합니다."), 1.5f, true);
        }
    }

    /// <summary>
    /// Equal gold passes: a price of 100 with 100 gold returns true.
    /// </summary>
    bool HasEnoughMoney(float _price)
    {
        return _price > (GameManager.ins.localCtrl as Pawn).s.gold ? false : true;
    }
    /// <summary>
    /// Inspector references: the root_ objects are switched by ToggleSubPopup, the text fields show
    /// names and gold, and the p_ fields are the prefabs that Instantiate copies.
    /// </summary>
    [Serializable]
    public class R
    {
        public GameObject root;
        public GameObject root_others;
        public GameObject root_craft;
        public GameObject root_equiped;
        public GameObject root_equipedSkills;
        public GameObject root_unequiped;
        public GameObject root_journal;
        public GameObject root_stat;
        public GameObject closeBtn;

        public Text txt_othersName;
        public Text txt_playersName;
        public Text txt_playerGold;
        public Text txt_othersGold;
        public Text txt_playerInvenWeight;
        public Text txt_playerSkillGold;

        public UiSlotItem p_itemSlot;

        public UiSlotLi p_slotLi;        
        public ScrollRect sr_uiSlotLis;
        public Transform root_uiSlotLis;

        public UiSkillLi p_uiSkillLi;
        public ScrollRect sr_uiSkillLis;
        public Transform root_uiSkillLis;
    }
}
