/*
 * Carries hit data as a struct for shots, a class for beams, and a UnityEvent type taking a
 * DmgInfo for inspector-wired handlers.
 */
using UnityEngine;
using UnityEngine.Events;

//coroutine cant have struct's reference param.
//use class instead
public class DmgInfo_Beam {
    public float dmg { get; set; }
    public RaycastHit hit { get; set; }
    public WeaponBase weapon { get; set; }
    public Transform fireRoot { get; set; }
}

/// <summary>
/// As a struct it is passed by value, so a receiver changing its fields does not affect the
/// sender's copy.
/// </summary>
public struct DmgInfo {
	public float dmg { get; set; }
	public RaycastHit hit { get; set; }
	public Controllable from { get; set; }
    public Actor to { get; set; }
    public Vector3 force { get; set; }
    public Shot prefab { get; set; }
    public float offensePoint{ get; set; }
    public float crtRate { get; set; }
    public float speed { get; set; }
    public float gFactor { get; set; }
    public BuffType buffType { get; set; }
    public int buffLv{ get; set; }
}

[System.Serializable]
public class OnHitEvent : UnityEvent<DmgInfo> {
}
