// Stand-in for Photon PUN classic's data types (PhotonView, PhotonPlayer, PhotonStream, rooms, Photon.MonoBehaviour,
// ExitGames.Client.Photon.Hashtable), headless and offline: one local client; RPCs reach that client's [PunRPC] methods.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine;
using Hashtable = ExitGames.Client.Photon.Hashtable;

namespace ExitGames.Client.Photon
{
	public class Hashtable : Dictionary<object, object>
	{
		public Hashtable() { }
		public new object this[object key] { get { return key != null && TryGetValue(key, out var v) ? v : null; } set { base[key] = value; } }
		public override string ToString() { return "{" + string.Join(", ", this.Select(p => p.Key + "=" + p.Value)) + "}"; }
	}
}

namespace Photon
{
	public class MonoBehaviour : UnityEngine.MonoBehaviour
	{
	}
}

public enum PhotonTargets { All, Others, MasterClient, OthersBuffered }
public enum CloudRegionCode { us = 1, none = 4 }

[AttributeUsage(AttributeTargets.Method)] public class PunRPC : Attribute { }

public struct PhotonMessageInfo
{
	public readonly PhotonPlayer sender;
	public readonly double timestamp;
	/// <summary>
	/// The view argument is dropped here; PUN's PhotonMessageInfo keeps it as photonView.
	/// </summary>
	public PhotonMessageInfo(PhotonPlayer player, double timestamp, PhotonView view) { sender = player; this.timestamp = timestamp; }
	public override string ToString() { return "[PhotonMessageInfo: Sender='" + sender + "' Senttime=" + timestamp + "]"; }
}

public class PhotonHandler
{
	const string Key = "PUNCloudBestRegion";
	public static CloudRegionCode BestRegionCodeInPreferences
	{
		get { return Enum.TryParse(PlayerPrefs.GetString(Key, ""), out CloudRegionCode c) ? c : CloudRegionCode.none; }
		set { if (value == CloudRegionCode.none) PlayerPrefs.DeleteKey(Key); else PlayerPrefs.SetString(Key, value.ToString()); }
	}
}

public class PhotonPlayer
{
	public int ID { get; internal set; }
	public readonly bool IsLocal;
	string nick = "";
	public PhotonPlayer(bool isLocal, int actorID, string nickName) { IsLocal = isLocal; ID = actorID; nick = nickName ?? ""; }
	public string NickName
	{
		get { return nick; }
		set { if (!IsLocal) { Debug.LogError("Error: Cannot change the name of a remote player!"); return; } nick = value ?? ""; }
	}
	public Hashtable CustomProperties { get; internal set; } = new Hashtable();
	/// <summary>
	/// A remote player never reports master here because of the IsLocal check; in PUN,
	/// IsMasterClient is true for whichever player holds the master role, local or remote.
	/// </summary>
	public bool IsMasterClient { get { return IsLocal && PhotonNetwork.isMasterClient; } }

	// Merges the given properties into this player's (a null value removes the key); with expectedValues set, only when they all match.
	public void SetCustomProperties(Hashtable propertiesToSet, Hashtable expectedValues = null, bool webForward = false)
	{
		if (propertiesToSet == null) return;
		if (expectedValues != null && expectedValues.Count > 0 && PhotonNetwork.inRoom && !expectedValues.All(e => Equals(CustomProperties[e.Key], e.Value))) return;
		foreach (var p in propertiesToSet)
			if (p.Value == null) CustomProperties.Remove(p.Key); else CustomProperties[p.Key] = p.Value;
		if (PhotonNetwork.inRoom) PhotonNetwork.Callback("OnPhotonPlayerPropertiesChanged", new object[] { this, propertiesToSet });
	}
	public override string ToString() { return "#" + ID.ToString("00") + " '" + nick + "'" + (IsMasterClient ? "(master)" : ""); }
}

public class PhotonStream
{
	readonly bool write;
	readonly List<object> data;
	int pos;
	public PhotonStream(bool write, object[] incomingData) { this.write = write; data = incomingData == null ? new List<object>() : new List<object>(incomingData); }
	public bool isWriting { get { return write; } }
	public object[] ToArray() { return data.ToArray(); }
	void Ser<T>(ref T value) { if (write) data.Add(value); else if (pos < data.Count) value = (T)data[pos++]; }
	public void Serialize(ref float value) { Ser(ref value); }
	public void Serialize(ref int value) { Ser(ref value); }
	public void Serialize(ref Vector3 value) { Ser(ref value); }
	public void Serialize(ref Quaternion value) { Ser(ref value); }
}

public class TypedLobby
{
	public static readonly TypedLobby Default = new TypedLobby();
}

public class RoomOptions
{
	public byte MaxPlayers;
	public bool IsOpen = true, IsVisible = true;
	public Hashtable CustomRoomProperties;
	public string[] CustomRoomPropertiesForLobby = new string[0];
}

public class RoomInfo
{
	internal Hashtable props = new Hashtable();
	internal bool open = true, visible = true;
	internal byte maxPlayers;
	internal int playerCount;
	public string Name { get; internal set; }
	public Hashtable CustomProperties { get { return props; } }
	public override string ToString() { return "Room: '" + Name + "' " + (visible ? "visible" : "hidden") + "," + (open ? "open" : "closed") + " " + playerCount + "/" + maxPlayers + " players."; }
}

public class Room : RoomInfo
{
	internal string[] lobbyProps = new string[0];
	internal int lastActor, masterClientId;
	public byte MaxPlayers { get { return maxPlayers; } set { maxPlayers = value; } }
	internal RoomInfo ListEntry()
	{
		var r = new RoomInfo { Name = Name, open = open, visible = visible, maxPlayers = maxPlayers, playerCount = playerCount };
		foreach (var k in lobbyProps) if (props.ContainsKey(k)) r.props[k] = props[k];
		return r;
	}
}

public class PhotonView : Photon.MonoBehaviour
{
	public int ownerId;
	public byte group;
	public int instantiationId;
	[SerializeField] int viewIdField;
	object[] instantiationDataField;
	public List<Component> ObservedComponents;

	/// <summary>
	/// Setting the id here only stores it and derives the owner; PUN's setter also registers the
	/// view under that id with its networking layer.
	/// </summary>
	public int viewID { get { return viewIdField; } set { ownerId = value / PhotonNetwork.MAX_VIEW_IDS; viewIdField = value; } }
	public int CreatorActorNr { get { return viewIdField / PhotonNetwork.MAX_VIEW_IDS; } }
	public bool isSceneView { get { return CreatorActorNr == 0; } }
	public PhotonPlayer owner { get { return PhotonNetwork.FindPlayer(ownerId); } }
	public bool isOwnerActive { get { return ownerId != 0 && owner != null; } }
	public bool isMine { get { return ownerId == PhotonNetwork.player.ID || (!isOwnerActive && PhotonNetwork.isMasterClient); } }
	public object[] instantiationData { get { return instantiationDataField; } set { instantiationDataField = value; } }

	public void RPC(string methodName, PhotonTargets target, params object[] parameters)
	{
		if (!Sendable(methodName)) return;
		bool local = target != PhotonTargets.Others && target != PhotonTargets.OthersBuffered && (target != PhotonTargets.MasterClient || PhotonNetwork.isMasterClient);
		if (local) ExecuteRpc(methodName, parameters ?? new object[0]);
	}

	public void RPC(string methodName, PhotonPlayer targetPlayer, params object[] parameters)
	{
		if (targetPlayer == null) { Debug.LogError("RPC \"" + methodName + "\": the target player is null."); return; }
		if (!Sendable(methodName)) return;
		if (targetPlayer == PhotonNetwork.player) ExecuteRpc(methodName, parameters ?? new object[0]);
	}

	bool Sendable(string methodName)
	{
		if (!PhotonNetwork.connected) { Debug.LogError("Cannot send messages when not connected. Either connect to Photon OR use offline mode!"); return false; }
		if (!PhotonNetwork.inRoom) Debug.LogWarning("RPCs can only be sent in rooms. Call of \"" + methodName + "\" gets executed locally only, if at all.");
		return true;
	}

	void ExecuteRpc(string methodName, object[] args)
	{
		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		int best = 0;
		foreach (var mb in GetComponents<UnityEngine.MonoBehaviour>())
			if (mb) best = Math.Max(best, CallNamed(mb, methodName, args, info, true, true));
		if (best == 0) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" marked with the [PunRPC](C#) or @PunRPC(JS) property! Args: " + string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")));
		else if (best == 1) Debug.LogError("PhotonView with ID " + viewID + " has no method \"" + methodName + "\" that takes " + args.Length + " argument(s): " + string.Join(", ", args.Select(a => a?.GetType().Name ?? "null")));
	}

	internal void Serialize()
	{
		var info = new PhotonMessageInfo(PhotonNetwork.player, PhotonNetwork.time, this);
		// With no observed components, every component on the object is asked here, unlike PUN,
		// which serializes only the observed list and sends nothing for a view observing nothing.
		var targets = ObservedComponents != null && ObservedComponents.Count > 0 ? ObservedComponents.Where(c => c).ToArray() : GetComponents<Component>();
		var stream = new PhotonStream(true, null);
		foreach (var c in targets) PluginQueue.Guard(() => CallNamed(c, "OnPhotonSerializeView", new object[] { stream, info }, null, false, false));
	}

	// Calls the named method (any access level, most derived first) whose parameters fit args (plus a trailing PhotonMessageInfo).
	// Returns 0: no such method, 1: none takes these arguments, 2: called.
	internal static int CallNamed(object target, string name, object[] args, object info, bool rpcOnly, bool rethrow)
	{
		var seen = new List<MethodInfo>();
		for (var t = target.GetType(); t != null && t != typeof(UnityEngine.MonoBehaviour); t = t.BaseType)
			foreach (var m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
			{
				if (m.Name != name || m.IsGenericMethodDefinition || (rpcOnly && !Attribute.IsDefined(m, typeof(PunRPC), true))) continue;
				if (seen.Any(s => s.GetBaseDefinition() == m.GetBaseDefinition())) continue;
				seen.Add(m);
				var ps = m.GetParameters();
				int n = args.Length;
				bool withInfo = info != null && ps.Length == n + 1 && ps[n].ParameterType == typeof(PhotonMessageInfo);
				if (ps.Length != n && !withInfo) continue;
				bool fits = true;
				for (int i = 0; i < n && fits; i++)
					fits = args[i] == null ? !ps[i].ParameterType.IsValueType : ps[i].ParameterType.IsInstanceOfType(args[i]);
				if (!fits) continue;
				try { m.Invoke(target, withInfo ? args.Concat(new[] { info }).ToArray() : args); }
				catch (TargetInvocationException e) { if (rethrow) ExceptionDispatchInfo.Capture(e.InnerException).Throw(); Engine.Report(e.InnerException); }
				return 2;
			}
		return seen.Count > 0 ? 1 : 0;
	}
}
