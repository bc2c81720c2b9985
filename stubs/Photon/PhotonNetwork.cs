// Stand-in for Photon PUN classic's PhotonNetwork, headless and offline: the game server is not rebuilt; one local client
// (master in its rooms) connects, lists and joins the rooms it created, and gets PUN's callbacks by name on the next frame.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

public static class PhotonNetwork
{
	internal const int MAX_VIEW_IDS = 1000;
	enum State { Disconnected, Connecting, Master, Lobby, Joining, Room, Leaving, Disconnecting }
	static State state;
	static bool offline;
	static Room current;
	static List<Room> rooms = new List<Room>();
	static List<GameObject> spawned = new List<GameObject>();
	static List<PhotonPlayer> others = new List<PhotonPlayer>();
	static Dictionary<int, int> lastViewIds = new Dictionary<int, int>();
	static int lastInstantiationId;
	static float connectedAt, sinceSerialize;

	public static bool autoJoinLobby = true;
	public static int sendRateOnSerialize = 10;
	public static PhotonPlayer player { get; private set; } = new PhotonPlayer(true, -1, "");

	public static bool connected { get { return offline || state >= State.Master && state != State.Disconnecting; } }
	public static bool insideLobby { get { return state == State.Lobby; } }
	public static bool inRoom { get { return state == State.Room; } }
	public static Room room { get { return inRoom ? current : null; } }
	public static bool isMasterClient { get { return offline || inRoom && current.masterClientId == player.ID; } }
	public static int countOfPlayers { get { return connected && !offline ? countOfPlayersInRooms + (current == null ? 1 : 0) : 0; } }
	public static int countOfPlayersInRooms { get { return connected && !offline ? rooms.Sum(r => r.playerCount) : 0; } }
	/// <summary>
	/// Online, time here is seconds since this client connected, unlike PUN, where it is the
	/// server's clock shared by every client in the room.
	/// </summary>
	public static double time { get { return offline ? Time.time : connected ? (double)(Time.realtimeSinceStartup - connectedAt) : 0d; } }

	public static bool offlineMode
	{
		get { return offline; }
		set
		{
			if (value == offline) return;
			if (value && state != State.Disconnected) { Debug.LogError("Can't start OFFLINE mode while connected!"); return; }
			offline = value;
			if (value) { player.ID = 1; state = State.Master; Callback("OnConnectedToMaster"); }
			else { Cleanup(); state = State.Disconnected; player.ID = -1; Callback("OnDisconnectedFromPhoton"); }
		}
	}

	/// <summary>
	/// gameVersion is ignored here; in PUN, clients with different game versions are kept apart and
	/// don't see each other's rooms.
	/// </summary>
	public static bool ConnectUsingSettings(string gameVersion)
	{
		if (state != State.Disconnected) { Debug.LogWarning("ConnectUsingSettings() failed. Can only connect while in state 'Disconnected'. Current state: " + state); return false; }
		if (offline) { offlineMode = false; Debug.LogWarning("ConnectUsingSettings() disabled the offline mode. No longer offline."); }
		state = State.Connecting;
		PluginQueue.Later(() =>
		{
			if (state != State.Connecting) return;
			connectedAt = Time.realtimeSinceStartup;
			state = State.Master;
			Send("OnConnectedToPhoton");
			ToMaster();
		});
		return true;
	}

	// PUN classic: with autoJoinLobby the client joins the lobby (OnJoinedLobby), else it reports OnConnectedToMaster.
	static void ToMaster()
	{
		if (!autoJoinLobby) { Send("OnConnectedToMaster"); return; }
		state = State.Lobby;
		Send("OnJoinedLobby");
		Send("OnReceivedRoomListUpdate");
	}

	public static RoomInfo[] GetRoomList()
	{
		if (offline || !connected) return new RoomInfo[0];
		return rooms.Where(r => r.visible).Select(r => r.ListEntry()).ToArray();
	}

	/// <summary>
	/// typedLobby is ignored here; PUN lists the new room in that lobby.
	/// </summary>
	public static bool CreateRoom(string roomName, RoomOptions roomOptions, TypedLobby typedLobby)
	{
		if (!Ready("CreateRoom")) return false;
		var o = roomOptions ?? new RoomOptions();
		var r = new Room { Name = roomName ?? Guid.NewGuid().ToString(), open = o.IsOpen, visible = o.IsVisible, maxPlayers = o.MaxPlayers, lobbyProps = o.CustomRoomPropertiesForLobby ?? new string[0] };
		if (o.CustomRoomProperties != null) foreach (var p in o.CustomRoomProperties) r.props[p.Key] = p.Value;
		var back = state;
		state = State.Joining;
		PluginQueue.Later(() =>
		{
			if (state != State.Joining) return;
			if (!offline && rooms.Any(x => x.Name == r.Name)) { state = back; Send("OnPhotonCreateRoomFailed", new object[] { (short)32766, "A game with the specified id already exist." }); return; }
			if (!offline) rooms.Add(r);
			Enter(r, true);
		});
		return true;
	}

	public static bool JoinRoom(string roomName)
	{
		if (!Ready("JoinRoom")) return false;
		if (string.IsNullOrEmpty(roomName)) { Debug.LogError("JoinRoom failed. A roomname is required. If you don't know one, how will you join?"); return false; }
		var back = state;
		state = State.Joining;
		PluginQueue.Later(() =>
		{
			if (state != State.Joining) return;
			if (offline) { Enter(new Room { Name = roomName }, false); return; }
			var r = rooms.FirstOrDefault(x => x.Name == roomName);
			string fail = r == null ? "Game does not exist" : !r.open ? "Game closed" : r.maxPlayers > 0 && r.playerCount >= r.maxPlayers ? "Game full" : null;
			if (fail != null) { state = back; Send("OnPhotonJoinRoomFailed", new object[] { (short)(r == null ? 32758 : !r.open ? 32764 : 32765), fail }); return; }
			Enter(r, false);
		});
		return true;
	}

	static bool Ready(string op)
	{
		if (offline ? state == State.Master : state == State.Master || state == State.Lobby) return true;
		Debug.LogError(op + " failed. Client is not on Master Server or not yet ready to call operations. Wait for callback: OnJoinedLobby or OnConnectedToMaster.");
		return false;
	}

	static void Enter(Room r, bool created)
	{
		current = r;
		r.playerCount++;
		player.ID = offline ? 1 : ++r.lastActor;
		// Every join, not only a create, makes this client the room's master here; in PUN a client
		// joining a room that already has players does not take over the master role.
		r.masterClientId = player.ID;
		state = State.Room;
		if (created) Send("OnCreatedRoom");
		Send("OnJoinedRoom");
	}

	public static bool LeaveRoom()
	{
		if (!inRoom) { Debug.LogWarning("PhotonNetwork.LeaveRoom() failed to leave room. Not in a room."); return false; }
		state = State.Leaving;
		PluginQueue.Later(() =>
		{
			if (state != State.Leaving) return;
			Cleanup();
			state = State.Master;
			if (!offline) player.ID = -1;
			Send("OnLeftRoom");
			if (!offline) PluginQueue.Later(() => { if (state == State.Master) ToMaster(); });
		});
		return true;
	}

	public static void Disconnect()
	{
		if (offline) { offlineMode = false; return; }
		if (state == State.Disconnected || state == State.Disconnecting) return;
		state = State.Disconnecting;
		PluginQueue.Later(() =>
		{
			Cleanup();
			state = State.Disconnected;
			player.ID = -1;
			Send("OnDisconnectedFromPhoton");
		});
	}

	// Leaving a room destroys what was network-instantiated in it (PUN's autoCleanUpPlayerObjects); the other players stay in it.
	static void Cleanup()
	{
		if (current != null) current.playerCount--;
		current = null;
		others.Clear();
		foreach (var g in spawned) if (g) UnityEngine.Object.Destroy(g);
		spawned.Clear();
	}

	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group) { return Instantiate(prefabName, position, rotation, group, null); }
	public static GameObject Instantiate(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!connected || !inRoom) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Client should be in a room. Current connectionStateDetailed: " + state); return null; }
		return Spawn(prefabName, position, rotation, group, data, player.ID);
	}

	public static GameObject InstantiateSceneObject(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data)
	{
		if (!connected || !inRoom) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client should be in a room."); return null; }
		if (!isMasterClient) { Debug.LogError("Failed to InstantiateSceneObject prefab: " + prefabName + ". Client is not the MasterClient: " + player); return null; }
		return Spawn(prefabName, position, rotation, group, data, 0);
	}

	static GameObject Spawn(string prefabName, Vector3 position, Quaternion rotation, byte group, object[] data, int ownerId)
	{
		var prefab = Resources.Load<GameObject>(prefabName);
		if (prefab == null) { Debug.LogError("Failed to Instantiate prefab: " + prefabName + ". Verify the Prefab is in a Resources folder (and not in a subfolder)"); return null; }
		var views = prefab.GetComponentsInChildren<PhotonView>(true);
		if (views.Length == 0) { Debug.LogError("Failed to Instantiate prefab:" + prefabName + ". Prefab must have a PhotonView component."); return null; }
		int instId = ++lastInstantiationId;
		var ids = views.Select(v => AllocateViewID(ownerId)).ToArray();
		var saved = views.Select(v => (v.viewID, v.ownerId, v.instantiationData, v.instantiationId, v.group)).ToArray();
		// set up the blueprint before copying it, so the copy's Awake already sees its ids and data (as PUN does)
		for (int i = 0; i < views.Length; i++) Setup(views[i], ids[i], ownerId, data, instId, group);
		GameObject go;
		try { go = UnityEngine.Object.Instantiate(prefab, position, rotation); }
		finally
		{
			for (int i = 0; i < views.Length; i++)
			{
				var s = saved[i];
				views[i].viewID = s.viewID; views[i].ownerId = s.ownerId; views[i].instantiationData = s.instantiationData; views[i].instantiationId = s.instantiationId; views[i].group = s.group;
			}
		}
		var made = go.GetComponentsInChildren<PhotonView>(true);
		for (int i = 0; i < made.Length && i < ids.Length; i++) Setup(made[i], ids[i], ownerId, data, instId, group);
		spawned.Add(go);
		return go;
	}

	static void Setup(PhotonView v, int id, int ownerId, object[] data, int instId, byte group)
	{
		v.viewID = id; v.ownerId = ownerId; v.instantiationData = data; v.instantiationId = instId; v.group = group;
	}

	static int AllocateViewID(int ownerId)
	{
		// Only views on active objects count as used, since FindObjectsOfType skips inactive ones;
		// PUN checks its own list of registered views instead.
		var used = new HashSet<int>(UnityEngine.Object.FindObjectsOfType<PhotonView>().Select(v => v.viewID));
		lastViewIds.TryGetValue(ownerId, out int n);
		for (int k = 0; k < MAX_VIEW_IDS - 1; k++)
		{
			n = n % (MAX_VIEW_IDS - 1) + 1;
			int id = ownerId * MAX_VIEW_IDS + n;
			if (!used.Contains(id)) { lastViewIds[ownerId] = n; return id; }
		}
		throw new Exception("AllocateViewID() failed. User " + ownerId + " is out of viewIDs. It seems all available are in use.");
	}

	public static void Destroy(GameObject targetGo)
	{
		if (targetGo == null) return;
		var view = targetGo.GetComponent<PhotonView>();
		if (view == null) { Debug.LogError("Failed to 'network-remove' GameObject because has no PhotonView components: " + targetGo); return; }
		if (view.instantiationId < 1) { Debug.LogError("Failed to 'network-remove' GameObject because it is missing a valid InstantiationId on view: " + view + ". Not Destroying GameObject or PhotonViews!"); return; }
		if (inRoom && !view.isMine && !isMasterClient) { Debug.LogError("Failed to 'network-remove' GameObject. Client is neither owner nor masterClient taking over for owner who left: " + view); return; }
		spawned.Remove(targetGo);
		UnityEngine.Object.Destroy(targetGo);
	}

	public static bool OverrideBestCloudServer(CloudRegionCode region)
	{
		PhotonHandler.BestRegionCodeInPreferences = region;
		return true;
	}

	internal static PhotonPlayer FindPlayer(int id) { return id > 0 && id == player.ID && (inRoom || offline) ? player : inRoom ? others.Find(p => p.ID == id) : null; }

	// Host side (not PUN API): another client joins the current room, as the server would report it. Views it owns are
	// not this client's (isMine false, owner found); RPCs sent to it reach no one here.
	public static PhotonPlayer JoinRemotePlayer(string nickName)
	{
		// No OnPhotonPlayerConnected callback is sent here, which PUN raises on the other clients
		// when a player joins their room.
		var p = new PhotonPlayer(false, current.lastActor = Math.Max(current.lastActor, player.ID) + 1, nickName);
		current.playerCount++;
		others.Add(p);
		return p;
	}

	// A PUN callback: queued now, delivered by name next frame to every active MonoBehaviour that declares it.
	internal static void Callback(string name, object arg = null) { PluginQueue.Later(() => Send(name, arg)); }
	static void Send(string name, object arg = null)
	{
		foreach (var mb in UnityEngine.Object.FindObjectsOfType<MonoBehaviour>())
			if (mb && Engine.HasMethod(mb, name)) Engine.CallMethod(mb, name, arg, arg != null);
	}

	internal static void Frame()
	{
		if (!inRoom || offline || sendRateOnSerialize <= 0) { sinceSerialize = 0f; return; }
		sinceSerialize += Time.unscaledDeltaTime;
		float interval = 1f / sendRateOnSerialize;
		if (sinceSerialize + 1e-5f < interval) return;
		sinceSerialize = sinceSerialize % interval;
		foreach (var v in UnityEngine.Object.FindObjectsOfType<PhotonView>())
			if (v && v.isMine) v.Serialize();
	}

	internal static void ResetAll()
	{
		state = State.Disconnected; offline = false; current = null; rooms.Clear(); spawned.Clear(); lastViewIds.Clear(); others.Clear();
		lastInstantiationId = 0; connectedAt = 0f; sinceSerialize = 0f;
		autoJoinLobby = true; sendRateOnSerialize = 10;
		player = new PhotonPlayer(true, -1, "");
	}
}
