/*
 * One row of the character list. Init stores the PawnS, shows the select and delete buttons only
 * in Select mode, and fills in the faction icon and a "<Lv.x> name" label. Select moves the pawn
 * to the front of the user's list and sets the scene background from its stage. Delete asks for
 * confirmation, then removes the pawn and rebuilds every row through PawnSelector.ins.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiCharacterLi : MonoBehaviour
{
    private PawnS pawnS;

    public Image img_faction;
    public Text txt_name;
    public Button btn_select;
    public Button btn_delete;
    public Button btn_detail;

    public void Init(PawnS _pawnS, PawnSelector.Mode mode)
    {
        pawnS = _pawnS;

        switch (mode)
        {
            case PawnSelector.Mode.Select:
                btn_select.gameObject.SetActive(true);
                btn_delete.gameObject.SetActive(true);
                break;
            case PawnSelector.Mode.View:
                btn_select.gameObject.SetActive(false);
                btn_delete.gameObject.SetActive(false);
                break;
            default:
                break;
        }

        // icon
        img_faction.sprite = FactionManager.ins.GetFactionInfo(pawnS.faction).icon;

        // name
        txt_name.text = "<Lv." + _pawnS.lv + "> " + _pawnS.name;
    }

    public void OnClick_select()
    {
        // Remove followed by Insert(0) keeps a single entry and puts the selected pawn at index 0.
        User.ins.s.pawns.Remove(pawnS);
        User.ins.s.pawns.Insert(0, pawnS);

        SceneControl.ins.SetBg(User.ins.s.pawns[0].stage);
    }

    public void OnClick_delete()
    {
        Jui.ins.ShowPopupYesNo(JLang.Get("Do you really want to delete the character?", "캐릭터를 삭제하시겠습니까?"), () =>
        {
            User.ins.s.pawns.Remove(pawnS);

            // Rebuilding the rows destroys this row along with the others.
            PawnSelector.ins.UpdateLis(User.ins.s.pawns);
        }, null);
    }
}
