/*
 * Shows a faction picker whose buttons pass an index that is cast to Faction, confirms the choice
 * in a yes/no popup, and on yes calls the callback given to Show and hides the picker. Show must
 * run first to set the callback.
 */
using UnityEngine;
using UnityEngine.Events;
using System;

public class UiFaction : MonoBehaviour
{
    public static UiFaction ins;
    public GameObject uiRootGo;

    void Awake()
    {
        ins = this;
    }

    Action<Faction> onSelected;

    public void Show(Action<Faction> _onSelected)
    {
        onSelected = _onSelected;
        uiRootGo.SetActive(true);
    }

    public void OnClick_selectFaction(int _factionIdx)
    {
        // The button index must follow the order of the Faction enum.
        var faction = (Faction)_factionIdx;
        var info = FactionManager.ins.GetFactionInfo(faction);

        // JLang.Get receives two texts of the same question; the no answer passes null, leaving
        // the picker open.
        Jui.ins.ShowPopupYesNo(JLang.Get("Do you want to select " + JLang.ToStr(info.title), JLang.ToStr(info.title) + "을(를) 선택하시겠습니까?"),
            delegate { 
                if (onSelected != null)
                    onSelected(faction);
            
                uiRootGo.SetActive(false); }, null);
    }
}
