/*
 * Base component for actors that can be controlled. At Awake it caches the input, UI-mark
 * controller, audio source and animator. Most members are empty virtual hooks for movement
 * toggles, combat callbacks and water entry and exit, which subclasses override. The concrete
 * logic here covers button items, adding item states and experience to a local Pawn, and holding
 * or throwing an Interactable. The isLocal flag, which IsLocal() refreshes, gates AddSiS and
 * AddExp so that only the owning client changes the Pawn's state. Hold starts a per-frame
 * coroutine that ThrowHoldingItr later stops, so Hold must run first.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using FullInspector;
using PathologicalGames;
using UnityEngine.EventSystems;
using Anima2D;
using Photon;

public class Controllable : Actor, IDestroyable {

	public enum NetState
    {
        NotReady,
        Ready,
        Playing,
        Waiting,
        Dead
    }

    public enum State : int
    {
        Default,
        Sprint,
        Aim,
        Crouch,
        Air,
        OnWater,
        Swim,
        Dive,
        OnLadder,
        Dead,
        Fly,
        Evade,
        Hitted,
        Ragdolled,
        StandingUp
    }

    [SerializeField]
    private bool showCtrlInfo;
    [InspectorShowIf("showCtrlInfo")]
    public bool isExposeInPlayerList;
    [InspectorShowIf("showCtrlInfo")]
	public Animator anim;
    [InspectorShowIf("showCtrlInfo")]
    public List<StatR> statRs;
    [InspectorShowIf("showCtrlInfo")]
	public List<Slot> slots;
    [InspectorShowIf("showCtrlInfo")]
    public List<Thing> btnThings;     //스킬과 일체인 아이템 캐는 도구, 버튼으로 사용 가능한 item
    [InspectorShowIf("showCtrlInfo")]
	public List<Skill> equipedSkills;
    [InspectorShowIf("showCtrlInfo")]
    public List<Buff> buffs = new List<Buff>();
    [HideInInspector]
	public LocalInput localInput;
    [HideInInspector]
    public Vector3 relVel;
	[HideInInspector]
	public StatS hp;
	[HideInInspector]
	public StatS mp;
	[HideInInspector]
	public StatS stamina;
    [HideInInspector]
    public bool isLocal;
    [HideInInspector]
    public UiMarkController uiMarkCtrl;
    [HideInInspector]
    public UiMark uiMark;
    [HideInInspector]
    public State state;
    [HideInInspector]
    public NetState netState;
    [HideInInspector]
	public Faction faction;
    [HideInInspector]
    public AudioSource aSource;

	protected List<Shot> lockedOnShots = new List<Shot>();

    protected override void Awake() {
        base.Awake();
        localInput = GetComponent<LocalInput>();
        uiMarkCtrl = GetComponent<UiMarkController>();
        aSource = GetComponent<AudioSource>();
        // The children are searched only when no animator was assigned in the inspector.
        if(anim == null)
            anim = GetComponentInChildren<Animator>();
    }
        
    public virtual void UseSlotItem(SlotItem _si, SlotItemS _siS = null) {
        
    }

    public virtual void RemoveSelectedSlotItem(SlotItem _si, Action act_onComplete) {

    }

    public virtual void ApplyInput(Vector2 _move, Vector2 _look, float _deltaT) {
        
    }
    
    public virtual SlotItem ToggleBtnSlotItem(int _idx, bool _isOn, Actor _targetActor = null, int optIdx = 0) {
        // Indexes btnThings directly, so _idx must be within the list. An empty entry returns null
        // instead of a SlotItem.
        if (btnThings[_idx] != null)
            return btnThings[_idx].Use(this, _isOn, _targetActor, optIdx);
        else
            return null;
    }

    public virtual void ToggleDefence(bool _isOn) {

    }

    public virtual void ToggleAccel(bool _isOn) {

    }

    public virtual void ToggleDecel(bool _isOn) {

    }

    public virtual void ToggleBoost(bool _isOn) {

    }

    public virtual void ToggleSprint(bool _isOn) {
    }
    
    public virtual void ToggleCrouch(bool _isOn) {

    }

    public virtual void Dash() {
        
    }

    public virtual void Evade() {
        
    }

    public virtual void Jump() {
        
    }

    public virtual void Reload() {

    }

	public virtual void AddSiS(SlotItemS _siS) {
        // Copies that do not belong to this client return early, so only the owning client edits
        // the inventory.
        if (!isLocal)
            return;

        if (this is Pawn) {
			Pawn controllableImp = (Pawn)this;
			if (_siS.p is Thing) {
                // Entries are matched by path. If a stackable entry with the same path already
                // exists, the incoming Quantity is added to it, so 3 plus 2 gives 5. Otherwise the
                // new state is appended as a separate entry. Items that are not a Thing are
                // ignored.
                SlotItemS siS = controllableImp.s.thingSs.Find(x => x.path == _siS.path);
                if (siS != null && ((Thing)siS.p).canStack) {
                    ActorStatic.Get(siS.datas, ActorData.Type.Quantity).val += ActorStatic.Get(_siS.datas, ActorData.Type.Quantity).val;
                } else {
                    controllableImp.s.thingSs.Add(_siS);
                }
			}
		} else if (this is Ride) {

		}
	}

    public virtual void AddExp(float _exp) {
        if (!isLocal)
            return;

        if (this is Pawn) {
            Pawn controllableImp = (Pawn)this;
            controllableImp.s.exp += _exp;
            // The loop allows several level-ups from one large gain. The total exp is never
            // reduced, so each threshold from GetGeometricSequenceSum(100, 1.05, lv) is compared
            // with the cumulative amount. The threshold is recomputed after every increment of lv,
            // and each level also grants one skill point.
            while(true) {
                int lv = controllableImp.s.lv;
                float expForLv = JMethod.GetGeometricSequenceSum(100.0f, 1.05f, lv);                
                if (controllableImp.s.exp >= expForLv) {
                    controllableImp.s.lv++;
                    controllableImp.s.skillPoint++;
                    print("level up " + controllableImp.s.lv);
                } else {
                    break;
                }
            }
        } else if (this is Ride) {

        }
    }

	public virtual void OnEnemyShotFired(Shot _shot) {

	}

    public virtual void OnEnemyShotMissed(Shot _shot) {

    }

	public virtual void OnHit(DmgInfo _d) {

	}

    public virtual void OnDie(Die.Type _type, PhotonPlayer _killer, Vector3 _force) {
        
    }

    public virtual void OnBlock(DmgInfo _d) {

    }

    public virtual void OnBlocked(DmgInfo _d) {

    }

    /// <summary>
    /// Shared between Hold and ThrowHoldingItr: the held object and the coroutine that drives it.
    /// </summary>
    protected Interactable holdingItr;
    protected Coroutine holdingCoroutine;
    public virtual void Hold (Interactable _itr, Interaction.Hold _holdItr) {
        print("hold...");
        // The handle is kept so that ThrowHoldingItr can stop this coroutine.
        holdingCoroutine = StartCoroutine(IEnum_hold(_itr, _holdItr));
    }

    protected virtual IEnumerator IEnum_hold(Interactable _itr, Interaction.Hold _holdItr)
    {
        holdingItr = _itr;
        Transform camTr = localInput.currentCam.camTr;
        Rigidbody itrRg = _itr.GetComponent<Rigidbody>();
        // Stores the item's starting orientation relative to the actor, so the item turns along
        // with the actor while held.
        Quaternion rotDif = Quaternion.LookRotation(Quaternion.FromToRotation(this.tr.forward, _itr.tr.forward) * Vector3.forward, Vector3.up);
        
        _itr.gameObject.layer = 10;

        // High drag, no gravity and a non-kinematic body let the spring force below pull the item
        // smoothly instead of letting it fall.
        itrRg.drag = 5;
        itrRg.angularDrag = 5;
        itrRg.useGravity = false;
        itrRg.isKinematic = false;

        bool isItrClicked = false;
        // The loop runs every frame and never exits by itself. Only StopCoroutine ends it.
        while(true) {
            if (Input.GetMouseButtonDown(0)) {
                Ray ray = localInput.currentCam.cam.ScreenPointToRay(Input.mousePosition);
                RaycastHit hit;
                // A press counts as grabbing the item only when a ray within 30 units hits layer
                // 20 (mask 1 << 20). A press that misses clears the flag.
                if (Physics.Raycast(ray, out hit, 30, 1 << 20)) {
                    isItrClicked = true;
                } else
                    isItrClicked = false;
            }

            if (Input.GetMouseButtonUp(0)) {
                isItrClicked = false;
            }

            if(isItrClicked) {
                // While the item is being rotated, camera look is turned off so mouse motion spins
                // the item around the actor's up and right axes. The new orientation is then saved
                // relative to the actor.
                localInput.curInput.isLookEnable = false;
                float mouseX = Input.GetAxis("Mouse X") * 500 * Time.deltaTime;
                float mouseY = Input.GetAxis("Mouse Y") * 500 * Time.deltaTime;
                _itr.tr.Rotate(tr.up, -mouseX, Space.World);
                _itr.tr.Rotate(tr.right, mouseY, Space.World);
                rotDif = (Quaternion.Inverse(tr.rotation) * _itr.tr.rotation);
            } else {
                localInput.curInput.isLookEnable = true;
                // When the item is not being rotated, it keeps the saved orientation relative to
                // the actor.
                itrRg.rotation = (this.tr.rotation * rotDif);
            }

            Vector3 targetPos = camTr.position + camTr.forward * _holdItr.offsetFromCam;
            // The force is proportional to the distance from a point offsetFromCam ahead of the
            // camera, with gain 30. Combined with drag 5, the item settles at that point.
            itrRg.AddForce((targetPos - itrRg.position) * 30);
            yield return null;
        }
    }

    public virtual void ThrowHoldingItr (Vector3 _force) {
        // Requires an earlier Hold call so that holdingCoroutine and holdingItr are set. This
        // restores camera look and normal falling physics before the throw force is applied.
        StopCoroutine(holdingCoroutine);
        localInput.curInput.isLookEnable = true;
        Rigidbody itrRg = holdingItr.GetComponent<Rigidbody>();
        itrRg.drag = 0.2f;
        itrRg.angularDrag = 1;
        itrRg.useGravity = true;
        itrRg.AddForce(_force);
        holdingItr = null;
    }

    public virtual void DropHoldingItr () {
        
    }

    protected virtual void EnterToWater (Water _water) {
    }

    protected virtual void ExitFromWater (Water _water) {

    }
    
    /// <summary>
    /// The result is true only when a PhotonView exists, is owned by this client, and is not a
    /// scene view. The result is also cached in isLocal.
    /// </summary>
    public bool IsLocal() {
        if (pView == null)
            isLocal = false;
        else if (pView.isMine) {
             if (pView.isSceneView) {
            isLocal = false;
            } else {
                isLocal = true;
            }
        }
        else
            isLocal = false;
        return isLocal;
    }
}
