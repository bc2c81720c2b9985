/*
 * Fills one player list row from a pawn: faction icon, displayed name, a kills/deaths line and a
 * fixed playing state.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiPlayerLi : MonoBehaviour {
    
    public Text txt_playerLv;
    public Text txt_playerName;
    public Text txt_playerDescirption;
    public Text txt_playerState;
    public Image img_faction;
    public Image img_playerState;

    public void UpdateUi(Pawn _pawn)
    {
        img_faction.sprite = FactionManager.ins.GetFactionInfo(_pawn.faction).icon;
        txt_playerName.text = _pawn.uiMarkCtrl.displayedName;

        // Scene-view pawns read kills and deaths from their own stats; all others read them from
        // the owner's custom properties.
        if (_pawn.pView.isSceneView)
        {
            txt_playerDescirption.text = _pawn.s.kills + "K/" + _pawn.s.deaths + "D";
        }
        else
        {
            txt_playerDescirption.text = _pawn.pView.owner.CustomProperties["kills"] + "K/" + _pawn.pView.owner.CustomProperties["deaths"] + "D";
        }

        txt_playerState.text = JLang.Get("Playing","플레이중");
        img_playerState.color = new Color(0.3f, 0.4f, 0.8f, 0.4f);
    }

}
