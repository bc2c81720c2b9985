/*
 * Drives a networked Photon match scene. On start it sets up the stage, hides the placeholder
 * scene objects and connects if needed. After Photon enters a lobby it searches for a room with
 * the same stage, mode and version, and creates one if none turns up. After joining a room the
 * master client network-instantiates the controllable placeholders, and every client spawns its
 * local controllable according to the stage mode. A shared clock, photonT, is advanced by the
 * master in FixedUpdate and streamed to other clients, which interpolate toward the last value
 * received.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using ExitGames.Client.Photon;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public class GameManager : MonoBehaviour
{
    // Is Global.
    [HideInInspector]
    public float photonT;

    public static GameManager ins;
    [HideInInspector]
    public Controllable localCtrl;

    [SerializeField]
    GameObject[] sceneObjs;

    [SerializeField]
    int targretFrameRate = 50;

    /// <summary>
    /// Interpolation progress from onUpdatePhotonT toward latestCorrectPhotonT. It is reset to 0 on
    /// each received value and raised by 0.1 per physics step, so Lerp reaches the received value
    /// after ten steps and then stays clamped there.
    /// </summary>
    float fraction;
    /// <summary>
    /// Last clock value received from the master, and the local clock value at the moment it
    /// arrived.
    /// </summary>
    float latestCorrectPhotonT, onUpdatePhotonT;

    [HideInInspector]
    public PhotonView pView;

    protected virtual void Awake()
    {
        pView = GetComponent<PhotonView>();
        ins = this;
        // Applies the serialized frame-rate cap, which is 50 unless set in the inspector, and
        // keeps the screen from sleeping during play.
        Application.targetFrameRate = targretFrameRate;
        Screen.sleepTimeout = SleepTimeout.NeverSleep;
    }

    protected virtual void Start()
    {
        // With a stage set in SceneControl, any Stage already in the scene is destroyed, and a
        // prefab loaded from Resources at Stage.ins.path plus "_stageGo" is instantiated when it
        // exists. Otherwise the existing stage's music and ambient clips play on the first two
        // audio sources.
        if (SceneControl.ins.stage)
        {
            var oldStageGo = FindObjectOfType<Stage>();
            if (oldStageGo)
                Destroy(oldStageGo.gameObject);

            GameObject stageGo = Resources.Load<GameObject>(Stage.ins.path + "_stageGo");
            if (stageGo != null)
                Instantiate(stageGo);
        }
        else
        {
            SceneControl.ins.aSources[0].clip = Stage.ins.aClip_bgm;
            SceneControl.ins.aSources[0].Play();
            SceneControl.ins.aSources[1].clip = Stage.ins.aClip_ambient;
            SceneControl.ins.aSources[1].Play();
        }

        // Placeholders are hidden here and destroyed after joining a room, where the master
        // replaces the controllable ones with network copies.
        for (var i = 0; i < sceneObjs.Length; i++)
            sceneObjs[i].SetActive(false);

        // Connection is started only when not already connected; the lobby and room callbacks
        // below continue the flow.
        if (!PhotonNetwork.connected)
        {
            PhotonNetwork.ConnectUsingSettings("0.9");
            ChatManager.ins.AddMsg("System : ", JLang.Get("Connecting...", "접속중..."), ChatType.System);
        }
    }

    protected virtual void Update()
    {
        if(Input.GetKeyDown(KeyCode.Escape))
        {
            UiPlayerList.ins.Toggle();
        }
    }

    void FixedUpdate()
    {
        if (PhotonNetwork.isMasterClient)
        {
            // Auth photon network time.
            photonT += Time.fixedDeltaTime;
        }
        else
        {
            // Sync photon network time.
            fraction += 0.1f;
            // Each physics step moves photonT from the clock value held when the last update
            // arrived toward the received value. For example, three steps after an update,
            // fraction is 0.3 and photonT sits 30% of the way between them.
            photonT = Mathf.Lerp(onUpdatePhotonT, latestCorrectPhotonT, fraction);
        }
    }

    /// <summary>
    /// Network-instantiates the first pawn in the user's data at the faction's spawn root, passing
    /// the faction as instantiation data. The new object becomes localCtrl and is marked as
    /// playing, then the background camera and the player list are hidden.
    /// </summary>
    public virtual Controllable SpawnCtrl(Faction _faction)
    {
        GameObject ctrlGo = null;

        // Set position.
        var tr = Stage.ins.GetSpawnRoot(_faction);

        // common object
        ctrlGo = PhotonNetwork.Instantiate(User.ins.s.pawns[0].path, tr.position, tr.rotation, 0, new object[] { _faction });

        // Get ctrlComponent. And Add Faction on Object Data from photon.
        localCtrl = ctrlGo.GetComponent<Controllable>();
        localCtrl.faction = _faction;

        var player = localCtrl.pView.owner;
        // Publishes the faction index on the owning player and resets kills and deaths to 0 on
        // every spawn.
        var hash = new Hashtable { { "factionIdx", (int)localCtrl.faction }, { "kills", 0 }, { "deaths", 0 } };
        player.SetCustomProperties(hash);

        // Update its states
        localCtrl.netState = Controllable.NetState.Playing;

        if (Stage.ins.bgCam)
            Stage.ins.bgCam.gameObject.SetActive(false);

        UiPlayerList.ins.UpdateInfoText(string.Empty);
        UiPlayerList.ins.Toggle(false);

        return localCtrl;
    }

    /// <summary>
    /// Counts only controllables exposed in the player list and returns the side with fewer of
    /// them. For example, 3 Alliance against 2 Resistance returns Resistance, and a tie picks a
    /// side at random.
    /// </summary>
    public virtual Faction GetTeamFactionToSpawn()
    {
        // 플레이어 리스트를 만들어서 전투 양 팀이 실력이 적당한 경우 다른 진영에서 소환 하도록 한다.
        var allCtrls = FindObjectsOfType<Controllable>().ToList();
        allCtrls = allCtrls.FindAll(x => x.isExposeInPlayerList).ToList();
        int countOfRedTeam = allCtrls.Count(x => x.faction == Faction.Alliance);
        int countOfBlueTeam = allCtrls.Count(x => x.faction == Faction.Resistance);

        if (countOfRedTeam > countOfBlueTeam)
            return Faction.Resistance;
        
        if (countOfRedTeam < countOfBlueTeam)
            return Faction.Alliance;

        Faction[] factions = new Faction[2] { Faction.Alliance, Faction.Resistance };
        // Integer Random.Range excludes its upper bound, so the index is 0 or 1.
        return factions[UnityEngine.Random.Range(0, 2)];
    }

    // 최초 누구나 들어가면 실행됨.
    void OnJoinedRoom_()
    {
        ChatManager.ins.AddMsg("System : ", JLang.Get("Game room connected. ", "접속완료"), ChatType.System);

        // Instantiate all scene objects.
        if (PhotonNetwork.isMasterClient)
        {
            // Only the master creates scene objects, so each exists once per room. Pawns are
            // instantiated by their data path; any other controllable is cast to Ride and
            // instantiated by its pName.
            for (var i = 0; i < sceneObjs.Length; i++)
            {
                var ctrl = sceneObjs[i].GetComponent<Controllable>();
                if (ctrl != null)
                {
                    if (ctrl is Pawn)
                        PhotonNetwork.InstantiateSceneObject((ctrl as Pawn).s.path, sceneObjs[i].transform.position, sceneObjs[i].transform.rotation, 0, null);
                    else
                        PhotonNetwork.InstantiateSceneObject((ctrl as Ride).s.pName, sceneObjs[i].transform.position, sceneObjs[i].transform.rotation, 0, null);
                }
            }
        }

        // 기본 씬 오브젝트 제거.
        for (var i = 0; i < sceneObjs.Length; i++)
            Destroy(sceneObjs[i]);

        // Single and Lobby spawn on Alliance and DeathMatch on Hostile. FlightTest instantiates
        // "flight" at the first Alliance spawn root without SpawnCtrl, so no player properties are
        // set. All other modes balance teams.
        switch (Stage.ins.mode)
        {
            case Stage.Mode.Single:
            case Stage.Mode.Lobby:
                SpawnCtrl(Faction.Alliance);
                break;

            case Stage.Mode.FlightTest:
                print("flight를 생성해라...");

                // 기초 세팅
                var spawnRoot = Stage.ins.spawnRoots[Faction.Alliance][0];
                var rideGo = PhotonNetwork.Instantiate("flight", spawnRoot.position, spawnRoot.rotation, 0, null);
                localCtrl = rideGo.GetComponent<Controllable>();
                Stage.ins.bgCam.gameObject.SetActive(false);
                break;

            case Stage.Mode.DeathMatch:
                SpawnCtrl(Faction.Hostile);
                break;

            // Player vs player 의 기본 스타일.
            default:
                // Team counting runs 0.1 seconds after joining. It counts PawnHuman objects,
                // unlike GetTeamFactionToSpawn, but applies the same rule: the fewer side, or a
                // random side on a tie.
                LeanTween.delayedCall(0.1f, () =>
                {
                    var pawnHumans = FindObjectsOfType<PawnHuman>().ToList();
                    int countOfAlliance = pawnHumans.Count(x => x.faction == Faction.Alliance);
                    int countOfResistance = pawnHumans.Count(x => x.faction == Faction.Resistance);

                    if (countOfAlliance > countOfResistance)
                        SpawnCtrl(Faction.Resistance);
                    else if (countOfAlliance < countOfResistance)
                        SpawnCtrl(Faction.Alliance);
                    else
                    {
                        Faction[] factions = new Faction[2] { Faction.Alliance, Faction.Resistance };
                        SpawnCtrl(factions[Random.Range(0, 2)]);
                    }
                });
                break;
        }
    }

    /// <summary>
    /// The writing side sends photonT. Receivers store it as the new target, snapshot their current
    /// clock as the start point and restart interpolation from fraction 0.
    /// </summary>
    protected virtual void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
    {
        if (stream.isWriting)
        {
            stream.Serialize(ref photonT);
        }
        else
        {
            stream.Serialize(ref latestCorrectPhotonT);
            onUpdatePhotonT = photonT;
            fraction = 0.0f;
        }
    }

    protected virtual void OnJoinedLobby()
    {
        StartCoroutine("IEnum_onJoinedLobby");
    }

    protected virtual IEnumerator IEnum_onJoinedLobby()
    {
        ChatManager.ins.AddMsg("System : ", JLang.Get("Serching a game room...", "게임룸 검색중..."), ChatType.System);

        var sceneName = Stage.ins.sceneName;

        var t = 0.0f;
        RoomInfo room = null;

        // Polls the room list with t rising by 0.3 per pass and a 0.3 second wait between passes,
        // so at most seven checks run (t = 0 through 1.8) before a room is created instead.
        while (t < 2.0f)
        {
            print("??????????aaaaa");
            t += 0.3f;
            var rooms = PhotonNetwork.GetRoomList().ToList();
            // A room matches only when its stage name, mode and version all equal the local ones;
            // the casts expect those lobby properties with exactly these types.
            room = rooms.Find(x =>
            (string)x.CustomProperties["stage"] == SceneControl.ins.stage.name &&
            (Stage.Mode)(int)x.CustomProperties["mode"] == Stage.ins.mode &&
            (float)x.CustomProperties["version"] == App.ins.version
            );

            if (room != null)
                break;

            yield return new WaitForSeconds(0.3f);
        }

        // 방을 만들지? 입장 할 지?
        if (room == null)
        {
            print("??????????");
            var roomName = Random.Range(0.0f, 9999999.9f).ToString();
            RoomOptions ro = new RoomOptions() { MaxPlayers = 10 };

            print(SceneControl.ins.stage.name + "/" + (int)Stage.ins.mode + "/" + App.ins.version);
            // Stores stage, mode as int, and version, and lists all three for the lobby, which is
            // what the search above filters on.
            ro.CustomRoomProperties = new Hashtable() { { "stage", SceneControl.ins.stage.name }, { "mode", (int)Stage.ins.mode }, { "version", App.ins.version } };
            ro.CustomRoomPropertiesForLobby = new string[] { "stage", "mode", "version" };
            ro.IsVisible = true;
            ro.IsOpen = true;

            PhotonNetwork.CreateRoom(roomName, ro, TypedLobby.Default);
        }
        else
            PhotonNetwork.JoinRoom(room.Name);

        print("...asdfa.fdm.asdfm");
        ChatManager.ins.AddMsg("System : ", JLang.Get("Connecting the game room...", "접속중..."), ChatType.System);
    }

    protected virtual void OnJoinedRoom()
    {
        OnJoinedRoom_();
    }

    /// <summary>
    /// Adds a chat line on each receiving client; the chat type travels as an int and is cast back.
    /// </summary>
    [PunRPC]
    protected virtual void Rpc_addNetMsg(string _name, string _msg, int _chatType)
    {
        ChatManager.ins.AddMsg(_name, _msg, (ChatType)_chatType);
    }
}
