/*
 * Score popup built on UiPausePopup. Toggle runs the base toggle, then shows or hides popupRoot
 * and lays it out by Stage.ins.mode. DeathMatch uses a 600x600 popup with only the blue team root
 * shown, and TeamDeathMatch uses a 1000x600 popup with the score and both team roots shown; other
 * modes keep the current layout. Turning the popup on calls UpdateUserList. Update only runs a
 * one-second timer while the popup is visible.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using System;

public class ScorePopup : UiPausePopup
{
    /// <summary>
    /// Set in Awake, which also finds the GameManager once.
    /// </summary>
    public static ScorePopup ins;
    
    [Serializable]
    public class Ui
    {
        public Text txt_leftTime;

        public RectTransform popupRoot;
        public Transform scoreRoot;
        public Transform blueTeamRoot;
        public Transform redTeamRoot;
    }
    public Ui ui;
    
    public Transform playerLiRootBlue;
    public Transform playerLiRootRed;
    public GameObject p_playerLi;
    public List<GameObject> inss_playerLi;

    protected override void Awake()
    {
        // The base setup runs before this class stores its references.
        base.Awake();
        gm = FindObjectOfType<GameManager>();
        ins = this;
    }

    GameManager gm;

	// Update is called once per frame
	void Update ()
    {
        // deactivate ui then doContinue
        if (ui.popupRoot.gameObject.activeSelf == false)
        {
            return;
        }

        // The timer is paused while the popup is hidden and resets once a second.
        t += Time.deltaTime;
        if (t < 1f)
        {
            return;
        }
        t = 0;
    }

    float t;

    public override void Toggle(bool _isOn)
    {
        base.Toggle(_isOn);

        // Reads isOn as left by base.Toggle.
        ui.popupRoot.gameObject.SetActive(isOn);

        // popup size
        switch (Stage.ins.mode)
        {
            case Stage.Mode.DeathMatch:
                ui.popupRoot.sizeDelta = new Vector2(600, 600);
                ui.scoreRoot.gameObject.SetActive(false);
                ui.blueTeamRoot.gameObject.SetActive(true);
                ui.redTeamRoot.gameObject.SetActive(false);
                break;
            case Stage.Mode.TeamDeathMatch:
                ui.popupRoot.sizeDelta = new Vector2(1000, 600);
                ui.scoreRoot.gameObject.SetActive(true);
                ui.blueTeamRoot.gameObject.SetActive(true);
                ui.redTeamRoot.gameObject.SetActive(true);
                break;
            default:
                break;
        }

        if (isOn)
        {
            UpdateUserList();
        }
    }

    public void UpdateUserList()
    {

    }

    public void Toggle_ready(bool isOn)
    {

    }

    public void OnClick_join(string team)
    {
        print("join");
    }
}
