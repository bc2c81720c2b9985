/*
 * Defines a pawn's serializable state record and the pawn actor that loads it at start. On Start,
 * a networked pawn that is local adopts the user's first pawn record and registers itself as the
 * user's pawn. Any networked pawn retags its hierarchy with its faction name. Inventory items are
 * then linked to this pawn, each entry is replaced by a duplicate with level and condition
 * applied, and hp is read from the Hp stat.
 */
using UnityEngine;
using System.Collections.Generic;
using System;
using FullSerializer;
using SimplePeopleAnimationVol1;
using Photon;
using FullInspector;
using Newtonsoft.Json;

public class Relation {
    public Pawn pawn;
    public float val;
}

public class Reputation {
    public Faction faction;
    public float score;
}

public static class PawnStatic {
    public static bool IsInvenCapableOf(this Pawn pawn, List<SlotItemS> pickupSs) {
        return true;
    }
}

[Serializable]
public class PawnS {
    [NonSerialized][HideInInspector]
    public Pawn p;
    public string name;
    public string path;
    public Faction faction;
    public string stage;
    public int lv;
    [HideInInspector]
    public int kills;
    [HideInInspector]
    public int deaths;
    public float exp;
    public float gold;
    public float capacity;    
    public float skillPoint;
    public int stageIdx;
    public int storyIdx;
    public bool isStoryShown;
    public List<Mastery> masteries;
    public List<StatS> statSs;
    public List<SlotItemS> thingSs;           //인벤토리
    public List<SlotItemS> skillSs;
    public List<SlotItemS> thingSsOnSafe;
    public List<RideS> rideSs;
    public List<BuffS> buffSs;
    public List<QuestS> questSs;
    public List<Relation> relations;
    public List<Reputation> factionScores;
    public List<string> collegues;
    public string data;
    [HideInInspector]
    public Vector3 pos;
    [HideInInspector]
    public Quaternion rot;

    /// <summary>
    /// Serializes this record to JSON and reads it back, so the result is a separate object with
    /// its own lists.
    /// </summary>
    public PawnS Duplicate() {
        return JsonConvert.DeserializeObject<PawnS>(JsonConvert.SerializeObject(this));
    }
}

public class Pawn : Controllable
{
    [SerializeField]
    private bool showPawnInfo;
    [InspectorShowIf("showPawnInfo")]
    public Vector3 pickupPosOffset;
    [InspectorShowIf("showPawnInfo")]
    public Ride curRide;
    [InspectorShowIf("showPawnInfo")]
    [InspectorCollapsedFoldout]
    public PawnS s;

    protected Camera cam;
    protected bool canBeAttacked;

    protected override void Awake() {
        base.Awake();
    }
    
    protected override void OnDestroy() {
        base.OnDestroy();
    }

    /// <summary>
    /// Subclasses that override Start without calling base skip all of this setup, including
    /// loading s and setting hp.
    /// </summary>
    protected virtual void Start () {
		isLocal = IsLocal();
		if (pView) {
			if (isLocal) {
				// Index 0 is taken as the local player's pawn, replacing any s assigned in the
				// inspector.
				s = User.ins.s.pawns[0];
				User.ins.pawn = this;
			}
			JMethod.ChangeTagsRecursively(tr, s.faction.ToString());
		}
        SlotItemStatic.LinkPrefab(s.thingSs, this);
        UpdateSlots();
		InitiateS();
		// Read last, so hp comes from whichever statSs s ended up with, including the user's
		// record for a local pawn.
		hp = StatStatic.Get(s.statSs, StatType.Hp);
	}

    protected virtual void UpdateSlots()
    {
        if (s.thingSs == null)
            return;
        
        for(int i = 0; i<s.thingSs.Count; i++) {
            // Only indices in the range 0 to slots.Count minus 1 pick a slot; with 3 slots,
            // uiSlotIdx 3 or -1 is skipped.
            if(s.thingSs[i].uiSlotIdx >= 0 && s.thingSs[i].uiSlotIdx < slots.Count) {
                Slot slot = slots[s.thingSs[i].uiSlotIdx];
            }
        }
    }

    public virtual void Spawn(Vector3 _pos, Quaternion _rot)
    {

    }

    public virtual void ChangeExp(float deltaExp) {

    }

    public virtual void Aim(Vector3 aimPos) {

    }

    public virtual void InitiateS() {
        // A null inventory is skipped; an empty one loops zero times.
        if (s.thingSs != null) {
            for (int i = 0; i < s.thingSs.Count; i++) {
                SlotItemS releasedSs = s.thingSs[i];
                // The entry is replaced with SlotItemStatic.Duplicate's result, and
                // ApplyLvAndCondition then runs on that new entry.
                s.thingSs[i] = SlotItemStatic.Duplicate(s.thingSs[i]);
                s.thingSs[i].ApplyLvAndCondition();
            }
        }
    }
}
