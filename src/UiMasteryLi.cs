/*
 * Fills a list row with a mastery's icon and its localized name and description; clicking the row
 * hides the select popup.
 */
using UnityEngine;
using UnityEngine.UI;

public class UiMasteryLi : MonoBehaviour
{
    public Image img_icon;
    public Text txt_title;
    public Text txt_descrition;
    MasteryInfo info;
    
    public void Init(MasteryInfo _info)
    {
        info = _info;

        img_icon.sprite = _info.icon;
        txt_title.text = JLang.ToStr(_info.name);
        txt_descrition.text = JLang.ToStr(_info.description);
    }

    public void OnClick_select()
    {
        Jui.ins.HideSelectPopup();
    }
}
