/*
 * Fills a detail panel with the level, name, grade, description, stats and option text of a
 * selected slot item or a pawn. It then shows only the action buttons that fit the current UI mode
 * and writes their gold prices. UpdateUi(UiPlayer.Type, UiSlotItem) stores the item and its state
 * in fields that ToggleBtns' price lines and OnClick_repair read later, so it must run before
 * them. The button handlers pass trades, moves and upgrades to UiPlayer.ins. Repair is the
 * exception: it spends gold here and then redraws the panel itself.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiSlotItemDetail : MonoBehaviour
{
    /// <summary>
    /// Text and button references assigned in the Inspector, grouped so the panel code reaches them
    /// through one field.
    /// </summary>
    [SerializeField]
    public R r;
    /// <summary>
    /// Cached by the item overload of UpdateUi. OnClick_repair uses it to redraw the same slot
    /// after a repair.
    /// </summary>
    private UiSlotItem uiSlotItem;
    /// <summary>
    /// Per-instance state of the shown item, read by ToggleBtns for prices and by OnClick_repair.
    /// It stays unset until the item overload of UpdateUi has run.
    /// </summary>
    private SlotItemS slotItemS;
    /// <summary>
    /// Set in Awake, so with several panels in a scene the last one to wake is the one reached
    /// through ins.
    /// </summary>
    public static UiSlotItemDetail ins;

    [System.Serializable]
    public class R
    {
        public Text txt_lv;
        public Text txt_grade;
        public Text txt_name;
        public Text txt_description;
        public Text txt_stat;
        public Text txt_option;
        public Button btn_buy;
        public Button btn_sell;
        public Button btn_use;
        public Button btn_dump;
        public Button btn_repair;
        public Button btn_upgrade;
        public Button btn_checkIn;
        public Button btn_checkOut;
        public Text txt_buyPrice;
        public Text txt_sellPrice;
        public Text txt_repairPrice;
        public Text txt_upgradePrice;
        public Text txt_checkInPrice;
    }
    private void Awake()
    {
        ins = this;
    }
    public void UpdateUi( UiPlayer.Type _type, UiSlotItem _uiSlotItem )
    {
        uiSlotItem = _uiSlotItem;
        slotItemS = _uiSlotItem.slotItemS;
        // p is the item definition behind slotItemS. Name, grade, description, options and price
        // formulas come from p, while level, stats and buy price come from slotItemS.
        SlotItem p = uiSlotItem.slotItemS.p;

        r.txt_lv.text = "Lv." + slotItemS.lv;

        // 이름.

        r.txt_name.text = JLang.ToStr( p.fullName );

        // 등급.

        if ( _type == UiPlayer.Type.Skill )
        {
            // Skill mode shows no grade. Every other mode casts p to Thing to look up its grade,
            // so items shown there must be Things.
            r.txt_grade.text = string.Empty;
        }
        else
        {
            r.txt_grade.text = JLang.ToStr( SlotItemManagerStatic.GetInfo( ((Thing)p).grade ).name );
        }

        // 설명.

        r.txt_description.text = JLang.ToStr( p.description );

        // Mastery requirements take the place of the plain description. For example, masteries [A,
        // B] give the header followed by "A, B", with a comma only between names.
        string descriptions = string.Empty;

        if ( p.requirement.masteries != null && p.requirement.masteries.Count > 0 )
        {
            string reqMas = "마스터리 : ";
            for ( int i = 0; i < p.requirement.masteries.Count; i++ )
            {
                if ( i == 0 )
                {
                    reqMas += JLang.ToStr( MasteryStatic.GetInfo( p.requirement.masteries[i] ).name );
                }
                else
                {
                    reqMas = reqMas + ", " + JLang.ToStr( MasteryStatic.GetInfo( p.requirement.masteries[i] ).name );
                }
            }
            descriptions += reqMas;
        }

        // With no requirements, the panel falls back to the item's description.
        if ( descriptions == string.Empty )
        {
            descriptions = JLang.ToStr( p.description );
        }

        // The text object is hidden when there is neither requirement nor description text.
        // Otherwise the combined string replaces the description written a few lines above.
        if( descriptions == null || descriptions == string.Empty )
        {
            r.txt_description.gameObject.SetActive( false );
        }
        else
        {
            r.txt_description.text = descriptions;
            r.txt_description.gameObject.SetActive( true );
        }

        // Stats are joined with newlines and no trailing newline, so two stats give "s1\ns2". A
        // null list clears the field.
        string txt_stat = string.Empty;
        if (slotItemS.stats != null)
        {
            for( int i = 0; i < slotItemS.stats.Count; i++ )
            {
                StatS statS = slotItemS.stats[i];
                if( i == 0 )
                {
                    txt_stat += StatStatic.GetStatString( statS, 1 );
                }
                else
                {
                    txt_stat += "\n" + StatStatic.GetStatString( statS, 1 );
                }
            }

            r.txt_stat.text = txt_stat;
        }
        else
        {
            r.txt_stat.text = string.Empty;
        }

        // The possess section comes first, then the equip section, each opened by a
        // newline-prefixed header. Option descriptions are appended with no separator, so one
        // possess option A and one equip option B give "\n(possess header)\nA\n(equip header)\nB".
        string option = string.Empty;
        if( slotItemS.p.optionsOnPossess != null && slotItemS.p.optionsOnPossess.Count > 0 )
        {
            option += "\n보유시 옵션\n";
            for( int i = 0; i < slotItemS.p.optionsOnPossess.Count; i++ )
            {
                option += slotItemS.p.optionsOnPossess[i].description;
            }
        }
        if( slotItemS.p.optionsOnEquip != null && slotItemS.p.optionsOnEquip.Count > 0 )
        {
            option += "\n장착시 옵션\n";
            for( int i = 0; i < slotItemS.p.optionsOnEquip.Count; i++ )
            {
                option += slotItemS.p.optionsOnEquip[i].description;
            }
        }
        r.txt_option.text = option;

        if( p.buffsOnUse != null )
        {
            for( int i = 0; i < p.buffsOnUse.Count; i++ )
            {
                Buff buff = p.buffsOnUse[i];
            }
            r.txt_option.text = option;
        }

        // ToggleBtns arguments are in the order buy, sell, use, dump, repair, upgrade, checkIn,
        // checkOut. In Inventory mode, hands get no buttons, food gets use and dump, and
        // everything else gets dump only.
        switch ( _type )
        {
            case UiPlayer.Type.Invetory:
                switch ( ((Thing)p).type )
                {
                    case Thing.Type.Hand:
                        ToggleBtns( false, false, false, false, false, false, false, false );
                        break;
                    case Thing.Type.Food:
                        ToggleBtns( false, false, true, true, false, false, false, false );
                        break;
                    default:
                        ToggleBtns( false, false, false, true, false, false, false, false );
                        break;
                }
                break;
            case UiPlayer.Type.Safe:
                // Reads the item selected in UiPlayer rather than the argument. The value 1000
                // matches what OnClick_checkOut passes to MoveSelected, and that value shows
                // check-in while any other index shows check-out.
                if ( UiPlayer.ins.selectedUSI.slotItemS.uiSlotIdx == 1000 )
                {
                    ToggleBtns( false, false, false, false, false, false, true, false );
                }
                else
                {
                    ToggleBtns( false, false, false, false, false, false, false, true );
                }
                break;
            case UiPlayer.Type.Transaction:
                // An item owned by the local controllable can be sold. Anything else can be
                // bought.
                if( slotItemS.owner == GameManager.ins.localCtrl )
                {
                    ToggleBtns( false, true, false, false, false, false, false, false );
                }
                else
                {
                    ToggleBtns( true, false, false, false, false, false, false, false );
                }
                break;
            case UiPlayer.Type.RepairAndUpgrade:
                ToggleBtns( false, false, false, false, true, true, false, false );
                break;
            case UiPlayer.Type.Craft:
                ToggleBtns( false, false, true, true, false, false, false, false );
                break;
            case UiPlayer.Type.Skill:
                ToggleBtns( false, false, false, false, false, false, false, false );
                break;
            case UiPlayer.Type.Character:
                ToggleBtns( false, false, false, false, false, false, false, false );
                break;
            case UiPlayer.Type.Learn:
                ToggleBtns( false, false, true, false, false, true, false, false );
                break;
            case UiPlayer.Type.Ride:
                ToggleBtns( false, false, false, false, false, false, false, false );
                break;
        }
    }
    /// <summary>
    /// For a pawn the stat field shows kills and deaths, e.g. "3 kills\n1 death". A Ride changes no
    /// text, so the previous content stays. Buttons are hidden in both cases.
    /// </summary>
    public void UpdateUi( Controllable _ctrl )
    {
        if( _ctrl is Pawn )
        {
            Pawn pawn = (Pawn)_ctrl;
            r.txt_lv.text = "Lv." + pawn.s.lv;
            r.txt_grade.text = string.Empty;
            r.txt_name.text = JLang.ToStr( pawn.fullName );
            r.txt_description.text = JLang.ToStr( pawn.description );
            string statString = string.Empty;
            statString += pawn.s.kills + " kills";
            statString += "\n" + pawn.s.deaths + " death";
            r.txt_stat.text = statString;
            r.txt_option.text = string.Empty;
        }
        else if( _ctrl is Ride )
        {
        }

        ToggleBtns( false, false, false, false, false, false, false, false );
    }
    /// <summary>
    /// Each label is updated only when its button is shown, so hidden labels keep their old text.
    /// For example, a buy price of 150 becomes "150G". The check-in label is never written; that
    /// branch only logs.
    /// </summary>
    public void ToggleBtns( bool buy, bool sell, bool use, bool dump, bool repair, bool upgrade, bool checkIn, bool checkOut  )
    {
        r.btn_buy.gameObject.SetActive( buy );
        r.btn_sell.gameObject.SetActive( sell );
        r.btn_use.gameObject.SetActive( use );
        r.btn_dump.gameObject.SetActive( dump );
        r.btn_repair.gameObject.SetActive( repair );
        r.btn_upgrade.gameObject.SetActive( upgrade );
        r.btn_checkIn.gameObject.SetActive( checkIn );
        r.btn_checkOut.gameObject.SetActive( checkOut );

        if( buy )
        {
            r.txt_buyPrice.text = slotItemS.price.c + "G";
        }
        if( sell )
        {
            r.txt_sellPrice.text = slotItemS.p.GetSellPrice( slotItemS.lv ) + "G";
        }
        if( upgrade )
        {
            r.txt_upgradePrice.text = slotItemS.p.GetUpgradePrice( slotItemS.lv ) + "G";
        }
        if( repair )
        {
            r.txt_repairPrice.text = slotItemS.p.GetRepairPrice( slotItemS.lv ) + "G";
        }
        if( checkIn )
        {
            print( "checkin price....." );
        }
    }
    public void OnClick_buy()
    {
        // Buying moves the selected item from otherPawn to the local pawn, and selling moves it
        // the other way. Both cast the local controllable to Pawn.
        UiPlayer.ins.TryTransaction( UiPlayer.ins.otherPawn, (Pawn)GameManager.ins.localCtrl, UiPlayer.ins.selectedUSI );
    }
    public void OnClick_sell()
    {
        UiPlayer.ins.TryTransaction( (Pawn)GameManager.ins.localCtrl, UiPlayer.ins.otherPawn, UiPlayer.ins.selectedUSI );
    }
    public void OnClick_checkIn()
    {
        // Check-in moves the selected item from the user's pawn to otherPawn with 2000, and
        // check-out moves it back with 1000.
        UiPlayer.ins.MoveSelected( User.ins.pawn, UiPlayer.ins.otherPawn, 2000 );
    }
    public void OnClick_checkOut()
    {
        UiPlayer.ins.MoveSelected( UiPlayer.ins.otherPawn, User.ins.pawn, 1000 );
    }
    public void OnClick_upgrade()
    {
        UiPlayer.ins.TryUpgrade();
    }
    public void OnClick_repair()
    {
        print( slotItemS.p.name );
        // Items without a Condition stat cannot be repaired, so the click does nothing for them.
        StatS condition = StatStatic.Get( slotItemS.stats, StatType.Condition );
        if( condition == null )
        {
            return;
        }
        float repairGold = slotItemS.p.GetRepairPrice( slotItemS.lv );
        // The repair is partial when gold is short. With price 100, 40 gold and condition 20 of
        // 100, the ratio is 0.4, the pawn pays 40 and condition becomes 20 + 0.4 × 80 = 52.
        float repairRatio = Mathf.Min( 1, User.ins.pawn.s.gold / repairGold );
        User.ins.pawn.s.gold -= repairGold * repairRatio;
        condition.c = Mathf.Lerp( condition.c, condition.m, repairRatio );

        // After the stat changes, level and condition are applied again and the panel is redrawn
        // in repair mode, so the prices reflect the new state.
        slotItemS.ApplyLvAndCondition();
        print( "2" );
        UpdateUi( UiPlayer.Type.RepairAndUpgrade, uiSlotItem );
    }
    /// <summary>
    /// Rounds first, then picks the sign. With 1 decimal, 1.46 gives " ( + 1.5 )", while -0.04
    /// rounds to zero and gives an empty string.
    /// </summary>
    private string GetAdditionalValString( float _val, int _decimals )
    {
        _val = (float)System.Math.Round(_val, _decimals);
        if( _val > 0 )
        {
            return " ( + " + _val + " )";
        }
        else if( _val < 0 )
        {
            return " ( - " + (-_val) + " )";
        }
        return string.Empty;
    }
}
