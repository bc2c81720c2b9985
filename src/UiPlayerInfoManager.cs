/*
 * Connects the player-info toggles to UiPlayer. Start hides the panel and shows only the tab
 * toggles marked available. Toggle_playerInfo opens the panel with the last chosen mode or closes
 * it. OnToggle_tabs maps a toggle's GameObject name to a mode and applies it.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using FullInspector;

public class UiPlayerInfoManager : BaseBehavior<FullSerializerSerializer>
{
    public GameObject tab;

    public static UiPlayerInfoManager ins;
    public bool isShowPlayerInfo;
    Pawn player;    
    UiPlayer.Type uiInvenType;

    [SerializeField]
    Dictionary<Toggle, bool> toggleAvailables;    

    protected override void Awake()
    {
        base.Awake();
        ins = this;
    }

    void Start()
    {        
        if (UiPlayer.ins.r.root.gameObject.activeSelf)
            UiPlayer.ins.r.root.gameObject.SetActive(false);

        if (tab)
        {
            foreach (var item in toggleAvailables)
                item.Key.gameObject.SetActive(item.Value);
        }
    }

    public void Toggle_playerInfo(bool isOn)
    {        
        isShowPlayerInfo = isOn;
        
        if (tab) tab.gameObject.SetActive(isShowPlayerInfo);

        if (isShowPlayerInfo)
        {
            UiPlayer.ins.Show(uiInvenType, null);
        }
        else
        {
            UiPlayer.ins.Hide(true);
        }
    }

    public void OnToggle_tabs(Toggle toggle)
    {
        // Only the toggle that has just turned on proceeds.
        if (!toggle.isOn) return;

        // Unlisted names keep the previous mode, which is applied again.
        switch (toggle.name)
        {
            case "tgl_inventory":   uiInvenType = UiPlayer.Type.Invetory;	break;
            case "tgl_craft":       uiInvenType = UiPlayer.Type.Craft;		break;
            case "tgl_skill":       uiInvenType = UiPlayer.Type.Skill;		break;
            case "tgl_character":   uiInvenType = UiPlayer.Type.Character;	break;
        }        
        UiPlayer.ins.SetInvenType(uiInvenType);
    }    
}
