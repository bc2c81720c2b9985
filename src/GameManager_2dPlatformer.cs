/*
 * Adapts the match manager to 2D platformer scenes. Its start coroutine refreshes the gold UI. If
 * the client is already in a Photon lobby, it waits for the scene load, instantiates the chosen
 * stage, and then creates or joins a room; otherwise it connects with automatic lobby joining. On
 * joining a room it plays the stage music, publishes nickname, level and zeroed kill counts, and
 * opens the pawn selector instead of spawning directly. Losing the Photon connection loads the
 * title scene.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

using UnityEngine.UI;
using UnityEngine.SceneManagement;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameManager_2dPlatformer : GameManager
{
    #region wixard

    #region editor

    [System.Serializable]
    public class Sound
    {
        public AudioClip jump;
        public AudioClip hit;
        public AudioClip land;
        public AudioClip swordSlash;
        public AudioClip swordHit;
        public AudioClip throwMelee;
    }

    [System.Serializable]
    public class Ptc
    {
        public Transform land;
        public Transform impact_sword;
    }

    public Sound sound;

    public Ptc ptc;

    #endregion
    #endregion


    [SerializeField]
    PawnSelector_2d pawnSelector;

    bool isStartedFromTitle;

    /// <summary>
    /// Does not call the base Start, so the base stage setup, placeholder hiding and connection are
    /// skipped.
    /// </summary>
    protected override void Start()
    {
        StartCoroutine(IEnum_start());
    }

    IEnumerator IEnum_start()
    {
        if (UiGold.ins)
            UiGold.ins.UpdateUI(User.ins.csd.gold);

        if (PhotonNetwork.insideLobby)
        {
            while(!SceneControl.ins.isSceneLoadComplete)
                yield return null;

            Instantiate(SceneControl.ins.stage);
            isStartedFromTitle = true;

            // An empty stored room name means a new room is created; otherwise the named room is
            // joined. Here mode is stored as the stage's own mode value, without an int cast.
            if (SceneControl.ins.photonRoomName == string.Empty)
            {
                // Show loding cicle.
                SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Creating a game room...", "게임룸을 생성중입니다."));

                var roomName = Random.Range(0.0f, 9999999.9f).ToString();

                RoomOptions ro = new RoomOptions() { MaxPlayers = 10 };
                ro.CustomRoomProperties = new Hashtable() { { "stage", SceneControl.ins.stage.name }, { "mode", SceneControl.ins.stage.mode }, { "version", App.ins.version } };
                ro.CustomRoomPropertiesForLobby = new string[] { "stage", "mode", "version" };
                ro.IsVisible = true;
                ro.IsOpen = true;

                PhotonNetwork.CreateRoom(roomName, ro, TypedLobby.Default);
            }
            else
                PhotonNetwork.JoinRoom(SceneControl.ins.photonRoomName);
        }
        else
        {
            isStartedFromTitle = false;
            // OnJoinedLobby is not overridden, so after connecting, the inherited handler runs the
            // base room search.
            PhotonNetwork.autoJoinLobby = true;
            PhotonNetwork.ConnectUsingSettings("0.9");
            SceneControl.ins.ToggleLodingUiMini(true, JLang.Get("Connecting...", "접속중..."));
        }
    }

    /// <summary>
    /// Replaces the base handler, so nothing is spawned here; the pawn selector opened at the end
    /// continues the flow.
    /// </summary>
    protected override void OnJoinedRoom()
    {
        SceneControl.ins.ToggleLodingUiMini(false, string.Empty);

        SceneControl.ins.r.aSources_bgm[0].clip = Stage.ins.aClip_bgm;
        SceneControl.ins.r.aSources_bgm[0].volume = 0.2f;
        SceneControl.ins.r.aSources_bgm[0].Play();

        // Update player`s Uiset.
        PhotonNetwork.player.NickName = User.ins.csd.nick;

        var hash = new Hashtable();
        hash.Add("lv", User.ins.csd.lv);
        hash.Add("kills", 0);
        hash.Add("deaths", 0);

        // 나의 소속 팩션과 닉네임 등정보와 UI 활성화를 동기화 하도록한다.
        PhotonNetwork.player.SetCustomProperties(hash);

        // Open player select ui.
        pawnSelector.Toggle(true);
    }

    void OnDisconnectedFromPhoton()
    {
        SceneManager.LoadSceneAsync("0_title");
    }
}
