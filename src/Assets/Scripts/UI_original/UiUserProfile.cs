/*
 * Shows a profile popup. Awake hides it and places it at the configured position. Opening it
 * rebuilds the text from the user's nickname, level, gold, kills and deaths.
 */
using UnityEngine;
using UnityEngine.UI;
using Newtonsoft.Json;

public class UiUserProfile : MonoBehaviour
{
    public static UiUserProfile ins;
    [SerializeField]
    private Vector2 popupPos;
    [SerializeField]
    private GameObject popupGo;
    [SerializeField]
    private Text txt_profile;
    private RectTransform popupRtr;

    private void Awake()
    {
        popupGo.SetActive( false );
        popupRtr = popupGo.GetComponent<RectTransform>();
        popupRtr.anchoredPosition = popupPos;
        ins = this;
    }
    /// <summary>
    /// The text is rebuilt from scratch on every call, one field per line.
    /// </summary>
    public void UpdateUi()
    {
        string st = string.Empty;

        st += JLang.Get( "Nick", "닉네임" ) + " : " + User.ins.csd.nick;
        st += "\nLv : " + User.ins.csd.lv;
        st += "\nGold : " + User.ins.csd.gold;
        st += "\nKills : " + User.ins.csd.kills;
        st += "\nDeaths : " + User.ins.csd.deaths;

        txt_profile.text = st;
    }
    public void Toggle( bool _isOn )
    {
        popupGo.SetActive( _isOn );
        if( _isOn )
        {
            // Refreshing only on open shows the current values each time the popup appears.
            UpdateUi();
        }
    }
}
