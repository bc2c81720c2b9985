/*
 * Runs one networked human character, whether it is the local player, a scene-owned AI or a remote
 * copy. Start sets up each of these roles: the owner builds stats and equipment, and a remote copy
 * turns kinematic and asks the owner for its equipment. On each tick, FixedUpdate probes the
 * ground to set posY, swimming and the platform. ApplyInput then moves the body by animator root
 * motion or swim forces and calls UpdateSpineAndCam, which blends the spine and camera by the
 * animator "type" integer. Equipment changes go through coroutines and Rpc_syncEquip, and damage
 * flows from OnHit to Rpc_onHit on the owner, then to Rpc_onDie on every client.
 */
using UnityEngine;
using System.Collections.Generic;
using Newtonsoft.Json.Linq;
using System.Linq;
using System.Collections;
using FullInspector;

/// <summary>
/// The animator integer AnimParam.type is the shared state here: 0 is empty hand, 1 and 2 are
/// melee-style, 3 is rifle, 10 to 12 are sprint or crouch variants, 15 is swim and 100 is
/// knockback. Every branch of UpdateSpineAndCam keys off it.
/// </summary>
public class PawnHuman : Pawn {
    [InspectorHeader("PawnHuman")]
    [InspectorDivider]
    [InspectorMargin(10)]
    public BodyHumanTps body;
    public Transform spine;
    public Transform fpsBody;
    public Transform fpsCamRoot;
    public Transform fpsMeshRoot;
    public Transform fpsCamRoot_head;
    public PhysicMaterial pMat_ground;
    public PhysicMaterial pMat_air;
    public BoxCollider shieldBoxCol;
    /// <summary>
    /// An Euler offset, scaled by spineLookFactor, that the gun branch of UpdateSpineAndCam adds on
    /// top of the pitch rotation of the spine.
    /// </summary>
    [SerializeField] Vector3 spineOffsetForGun;
    /// <summary>
    /// Holds the animator type that sprint, crouch or swim replaced, so that turning them off can
    /// restore it. Rpc_syncEquip also writes it after each equip, so the restore returns to the
    /// pose of the held item.
    /// </summary>
    int lastAnimType;
    /// <summary>
    /// The rate at which t_forHand rises. The ragdoll and melee branches set it to 2 and the gun
    /// branch sets it to 10, so a return to empty hand from a gun blends five times faster.
    /// </summary>
    float damp_forHand = 2f;
    /// <summary>
    /// The height of the feet above the ground hit by the FixedUpdate probe, about 0 when standing.
    /// It is 100 when the probe finds nothing.
    /// </summary>
    [HideInInspector] public float posY;
    /// <summary>
    /// Seconds left in which sprint is refused and stamina does not regenerate. It is set to 5 when
    /// stamina runs out.
    /// </summary>
    float t_exhausted;
    float spineLookFactor;
    float lookTargetPosOffsetY;
    [HideInInspector] public float tAir;
    /// <summary>
    /// Vertical look pitch in degrees. The walking input clamps it to ±70, or to ±30 while aiming,
    /// but swim input leaves it unclamped.
    /// </summary>
    [HideInInspector] public float lookAngX;
    [HideInInspector] public Water water;
    [HideInInspector] public bool isOnAim;
    bool isOnAir;
    /// <summary>
    /// Starts true, so ToggleEmptyHand does nothing until the first IEnum_useSlotItem run reaches
    /// its end.
    /// </summary>
    bool isOnEquipChanging = true;
    bool isOnSprint_;
    bool isOnCrouch_;
    bool isOnSwim_;
    /// <summary>
    /// Sprint maps the current type to a sprint variant: 0 becomes 10, 1 or 2 becomes 11, and
    /// anything else becomes 12. For example, a melee type 2 turns into 11 and is set back to 2 on
    /// release. The setter uses localInput.currentCam, so it needs a camera.
    /// </summary>
    public bool isOnSprint {
        get { return isOnSprint_; }
        set {
            isOnSprint_ = value;
            if (isOnSprint_) {
                lastAnimType = anim.GetInteger(AnimParam.type);
                if (lastAnimType == 0) {
                    anim.SetInteger(AnimParam.type, 10);
                }
                else if (lastAnimType == 1 || lastAnimType == 2) {
                    anim.SetInteger(AnimParam.type, 11);
                }
                else {
                    anim.SetInteger(AnimParam.type, 12);
                }
                localInput.currentCam.SetFov(80, 3f);
            }
            else {
                anim.SetInteger(AnimParam.type, lastAnimType);
                localInput.currentCam.SetFov(50, 5f);
            }
        }
    }
    /// <summary>
    /// Crouch on sets type 12 on this animator only. Crouch off broadcasts the saved type to all
    /// clients through Rpc_syncType.
    /// </summary>
    public bool isOnCrouch {
        get { return isOnCrouch_; }
        set {
            isOnCrouch_ = value;
            if (isOnCrouch_) {
                lastAnimType = anim.GetInteger(AnimParam.type);
                anim.SetInteger(AnimParam.type, 12);
            }
            else {
                pView.RPC("Rpc_syncType", PhotonTargets.All, lastAnimType);
            }
        }
    }
    /// <summary>
    /// Swim on broadcasts type 15, adds drag and shortens the capsule to 1. Swim off restores the
    /// saved type, gravity, drag and the 1.8 capsule, snaps the detached body back onto the
    /// rigidbody, and stops the swim audio.
    /// </summary>
    public bool isOnSwim {
        get { return isOnSwim_; }
        set {
            isOnSwim_ = value;
            if (isOnSwim_) {
                lastAnimType = anim.GetInteger(AnimParam.type);
                pView.RPC("Rpc_syncType", PhotonTargets.All, 15);
                rg.drag = 5;
                capsuleCol.height = 1f;
            }
            else {
                pView.RPC("Rpc_syncType", PhotonTargets.All, lastAnimType);
                rg.useGravity = true;
                body.tr.localPosition = Vector3.zero;
                body.tr.localRotation = Quaternion.identity;
                rg.drag = 0f;
                capsuleCol.height = 1.8f;
                body.tr.position = rg.position;
                aSource.clip = null;
                aSource.Stop();
            }
        }
    }
    /// <summary>
    /// A smoothed extra spine rotation used only by the gun branch. It eases toward identity when
    /// spineLookFactor is 0.
    /// </summary>
    Quaternion lerpedLookAngX;
    Thing lastHeldThing;
    CapsuleCollider capsuleCol;
    RaycastHit hit;
    Coroutine curCoroutine;
    /// <summary>
    /// The ground transform that the probe hit last. FixedUpdate compares it against lastPlatformTr
    /// to notice a change of platform.
    /// </summary>
    Transform platformTr;
    Transform lastPlatformTr;
    PlatformMoving movingPlatform;
    /// <summary>
    /// The angY of the moving platform at the moment the pawn stepped on it, so that yaw follows
    /// only the platform's turn since then.
    /// </summary>
    float startRot;
    /// <summary>
    /// Look yaw gathered while on a moving platform. It is reset to 0 on any fixed ground.
    /// </summary>
    float lookX;
    /// <summary>
    /// The base rotation taken on fixed ground or in the air. On a moving platform the rotation is
    /// rebuilt as tempRot times (platform turn + lookX).
    /// </summary>
    Quaternion tempRot;
    Quaternion fpsMeshRootRot_additional;
    Vector2 moveInput;
    bool isCamUnderWater;
    /// <summary>
    /// A 0 to 1 blend that tilts the first-person mesh up to 70° when a wall is closer than 1.7 m
    /// in front of the camera.
    /// </summary>
    float t0;
    float t_forRagdoll;
    /// <summary>
    /// The spine pose at the moment each branch was entered, with its blend timer below. Each
    /// branch overwrites the other branches' start poses and zeroes their timers, so a later switch
    /// blends from the current spine instead of snapping.
    /// </summary>
    Quaternion lastSpineRot_forHand;
    Quaternion lastSpineRot_forMelee;
    Quaternion lastSpineRot_forGun;
    float t_forHand;
    float t_forMelee;
    float t_forGun;
    /// <summary>
    /// A hit-reaction tilt in degrees, driven by a LeanTween in Rpc_onHit and added to the roll of
    /// the melee spine target.
    /// </summary>
    float hitAngX;
    /// <summary>
    /// The uniqueId of the running hit tween, kept so the next hit can cancel it before starting
    /// its own.
    /// </summary>
    int id;
    StatS staminaRegen;
    StatS hpRegen;
    /// <summary>
    /// The velocity state for SmoothDamp of the detached body. It is shared by the swim and walk
    /// branches of ApplyInput.
    /// </summary>
    Vector3 posSmoothDamp;
    [SerializeField] Transform headScreen;
    /// <summary>
    /// Child rigidbodies gathered by SetupRagdoll and read by ToggleRagdoll and
    /// ApplyForceToRagdoll.
    /// </summary>
    [HideInInspector] public Rigidbody[] rgs;
    /// <summary>
    /// Caches components only. All role-dependent setup waits for Start, which needs the Photon
    /// room.
    /// </summary>
    protected override void Awake() {
        pView = GetComponent<PhotonView>();
        rg = GetComponent<Rigidbody>();
        tr = transform;
        aSource = GetComponent<AudioSource>();
        anim = GetComponentInChildren<Animator>();
        localInput = GetComponent<LocalInput>();
        uiMarkCtrl = GetComponent<UiMarkController>();
        capsuleCol = GetComponent<CapsuleCollider>();
    }
    float t_swimToggle;
    /// <summary>
    /// Does nothing outside a Photon room. A scene-owned view becomes a Hostile AI. A player-owned
    /// view reads its faction from the owner's "factionIdx" custom property. The name is built from
    /// the faction before that reassignment.
    /// </summary>
    protected override void Start() {
        if (!PhotonNetwork.inRoom) { return; }
        isLocal = IsLocal();
        if (pView.isSceneView) {
            name = "humanAI_" + faction.ToString();
            faction = Faction.Hostile;
        } else {
            if (pView.isMine) {
                name = "human_" + faction.ToString() + "_" + Application.platform.ToString();
            } else {
                name = "human_" + faction.ToString() + "_remote";
            }
            faction = (Faction)pView.owner.CustomProperties["factionIdx"];
        }
        // Tags are set only after the faction is final, so the whole hierarchy carries the
        // resolved faction tag.
        JMethod.ChangeTagsRecursively(tr, faction.ToString());
        // Only the owning client builds stats and equipment. The local player first swaps in its
        // saved pawn data from User.ins, and an AI keeps its own s.
        if (pView.isMine) {
            if (isLocal) {
                s = User.ins.s.pawns[0];
                User.ins.pawn = this;
            }
            if (s.thingSs != null) {
                SlotItemStatic.LinkPrefab(s.thingSs, this);
            }
            if (s.skillSs != null) {
                SlotItemStatic.LinkPrefab(s.skillSs, this);
                for (int i = 0; i < s.skillSs.Count; i++) {
                    s.skillSs[i].stats = StatStatic.UpdateStatSs(s.skillSs[i].stats, s.skillSs[i].p.statRs);
                }
            }
            if (s.questSs != null) {
                SimpleQuestStatic.LinkPrefab(s.questSs);
            }
            Thing handThing = null;
            // Each saved item gets an owner and recomputed stats, then goes into the UI slot at
            // its uiSlotIdx if that index is in range. Items whose BtnIdx data is 0 become the
            // hand item; items with any other BtnIdx are hidden. An item with BtnIdx 1 also fills
            // btnThings[1] when that list has more than one entry.
            for (int i = 0; s.thingSs != null && i < s.thingSs.Count; i++) {
                s.thingSs[i].owner = this;
                s.thingSs[i].stats = StatStatic.UpdateStatSs(
                    s.thingSs[i].stats, s.thingSs[i].p.statRs
                );
                if (s.thingSs[i].uiSlotIdx >= 0 && s.thingSs[i].uiSlotIdx < slots.Count) {
                    var slot = slots[s.thingSs[i].uiSlotIdx];
                    var si = slot.SetSlotItemInThisSlot(s.thingSs[i]);
                    var aData_btnIdx = si.s.datas.Get(ActorData.Type.BtnIdx);
                    if (aData_btnIdx != null && si is Thing) {
                        Thing thingToSetBtn = (Thing)si;
                        if (aData_btnIdx.val == 0) {
                            handThing = thingToSetBtn;
                        } else {
                            thingToSetBtn.gameObject.SetActive(false);
                        }
                        if (btnThings.Count > 1) {
                            if (aData_btnIdx.val == 1) {
                                btnThings[1] = thingToSetBtn;
                            }
                        }
                    }
                }
            }
            // Pawn stats are recomputed before the hp, stamina and regen entries are cached, since
            // ApplyInput and Rpc_onHit change those cached objects each tick.
            s.statSs = StatStatic.UpdateStatSs(s.statSs, statRs);
            hp = StatStatic.Get(s.statSs, StatType.Hp);
            hpRegen = StatStatic.Get(s.statSs, StatType.HpRegen);
            stamina = StatStatic.Get(s.statSs, StatType.Stamina);
            staminaRegen = StatStatic.Get(s.statSs, StatType.StaminaRegen);
            rg.collisionDetectionMode = CollisionDetectionMode.ContinuousDynamic;
            if (isLocal) {
                localInput.Activate(this, true);
                UiMarkManager.ins.OnLocalCtrlSpawned(localInput.currentCam.cam);
                UiShortCutManager.ins.InitAllShortcuts(this);
                UiPlayer.ins.Init(this);
                fpsCamRoot.gameObject.SetActive(true);
                // The body is detached so that ApplyInput can smooth its position apart from the
                // physics rigidbody.
                body.tr.SetParent(null);
                anim.cullingMode = AnimatorCullingMode.AlwaysAnimate;
            }
            else {
                GetComponent<PawnHumanAi>().enabled = true;
            }
            // The hand item is equipped last, once slots, stats and input exist, because the equip
            // coroutine calls OnAppliedAtBtn and sends Rpc_syncEquip.
            if (handThing != null) { UseSlotItem(handThing); }
        } else {
            // A remote copy is driven by PawnHumanNet, so physics is turned off and it asks the
            // owner for the current equipment through Rpc_requestSync.
            rg.useGravity = false;
            rg.isKinematic = true;
            GetComponent<PawnHumanNet>().enabled = true;
            anim.cullingMode = AnimatorCullingMode.CullUpdateTransforms;
            rg.collisionDetectionMode = CollisionDetectionMode.Discrete;
            pView.RPC("Rpc_requestSync", pView.owner, PhotonNetwork.player);
        }
        tempRot = rg.rotation;
        shieldBoxCol.gameObject.SetActive(false);
    }
    protected override void OnDestroy() {
        if (body) {
            Destroy(body.gameObject);
        }
    }
    /// <summary>
    /// Weapons go through the equip coroutine. A weapon request that arrives while one is already
    /// running is dropped, while other items are used at once.
    /// </summary>
    public override void UseSlotItem(SlotItem _si, SlotItemS _siS = null) {
        // 현재 들고 있는 장비
        if (_si is WeaponHuman) {
            if (curCoroutine == null) {
                curCoroutine = StartCoroutine(IEnum_useSlotItem(_si));
            } 
        } else {
            _si.Use(this);
        }
    }
    /// <summary>
    /// Lowers the held item by pitching fpsMeshRoot along curve(t)×80° while t rises from 0 to 1 at
    /// 3 per second, which takes about 0.33 s. It then swaps the item, syncs it, and raises the new
    /// one as t falls back to 0. The lowering step is skipped when nothing is held.
    /// </summary>
    IEnumerator IEnum_useSlotItem(SlotItem _si) {
        isOnEquipChanging = true;
        Thing thing = (Thing)_si;
        {
            // 현재 장비 내리기
            float t = 0f;
            if (lastHeldThing) {
                while (t < 1f) {
                    t += Time.deltaTime * 3f;
                    fpsMeshRoot.localRotation = Quaternion.Euler(
                        ACurveManager.ins.zzhoo.Evaluate(t) * 80f,
                        0f, 0f
                    );
                    yield return null;
                }
                lastHeldThing.OnClearedFromBtn(this);
            }
            // 새 무기 들기
            thing.OnAppliedAtBtn(this);
            lastHeldThing = thing;
            // A scene-owned view sends the sync to Others only. A player view sends it to All, so
            // its own Rpc_syncEquip runs too. Offline, it is called directly.
            if (PhotonNetwork.connected) {
                if (pView.isSceneView) {
                    pView.RPC("Rpc_syncEquip", PhotonTargets.Others, _si.s.path);
                }
                else {
                    pView.RPC("Rpc_syncEquip", PhotonTargets.All, _si.s.path);
                }
            }
            else {
                Rpc_syncEquip(_si.s.path);
            }
            // 장비 움직이지
            t = 1f;
            while (t > 0f) {
                t -= Time.deltaTime * 3f;
                fpsMeshRoot.localRotation = Quaternion.Euler(
                    ACurveManager.ins.zzhoo.Evaluate(t) * 80f,
                    0f, 0f
                );
                yield return null;
            }
        }
        curCoroutine = null;
        isOnEquipChanging = false;
    }
    public override void RemoveSelectedSlotItem(SlotItem _si, System.Action _actOnComplete) {
        StartCoroutine(IEnum_removeSelectedSlotItem(_si, _actOnComplete));
    }
    /// <summary>
    /// Uses the same lowering motion as equipping, then tells the other clients that the hand is
    /// empty and runs the callback. It does not touch isOnEquipChanging or curCoroutine.
    /// </summary>
    IEnumerator IEnum_removeSelectedSlotItem(SlotItem _si, System.Action _actOnComplete) {
        float t = 0f;
        if (lastHeldThing) {
            while (t < 1f) {
                t += Time.deltaTime * 3f;
                fpsMeshRoot.localRotation = Quaternion.Euler(
                    ACurveManager.ins.zzhoo.Evaluate(t) * 80f,
                    0f, 0f
                );
                yield return null;
            }
            lastHeldThing.OnClearedFromBtn(this);
        }
        lastHeldThing = null;
        pView.RPC("Rpc_syncEquip", PhotonTargets.Others, string.Empty);
        if (_actOnComplete != null) {_actOnComplete();}
    }
    public override SlotItem ToggleBtnSlotItem(
        int index, bool _isOn, Actor _targetActor = null, int _optIdx = 0
    ) {
        // A held interactable takes priority over the button. Releasing the button throws it along
        // the camera's forward direction scaled by 1000, plus 50 upward.
        if (holdingItr != null) {
            if (_isOn) {
                print("힘을 모으고~");
            } else {
                print("throw");
                ThrowHoldingItr(localInput.currentCam.camTr.forward * 1000f + Vector3.up * 50f);
            }
            return null;
        }
        // An empty button slot means bare hands: press broadcasts melee type 1 and the punch ready
        // pose on layer 1, and release plays the punch.
        if (!btnThings[index]) {
            // 맨손의 경우는 여기서 처리
            if (_isOn) {
                pView.RPC("Rpc_syncType", PhotonTargets.All, 1);
                pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_ready", 0.1f, 1);
            } else {
                pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_fire", 0.01f, 1);
            }
            return null;
        }
        // 장비 사용
        return btnThings[index].Use(this, _isOn, _targetActor, _optIdx);
    }
    /// <summary>
    /// Only hides or shows the first-person mesh. Showing needs a held item and hiding needs a hand
    /// item, and both are ignored while an equip change runs.
    /// </summary>
    public void ToggleEmptyHand(bool _isOn) {
        if (isOnEquipChanging) { return; }
        if (_isOn) {
            if (btnThings[0] == null) {
                return;
            }
            fpsMeshRoot.gameObject.SetActive(false);
        } else {
            if (lastHeldThing == null) {
                return;
            }
            fpsMeshRoot.gameObject.SetActive(true);
        }
    }
    /// <summary>
    /// The probe starts 1 m above the feet and reaches 3 m down on layers 0 and 20, so posY can be
    /// at most about 2 on a hit. For example, a hit 0.4 m below the feet gives posY 0.4, and a miss
    /// gives 100. Swimming uses a thin ray; walking uses a 0.1 m sphere so edges still count as
    /// ground.
    /// </summary>
    void FixedUpdate() {
        // 가까운 지면까지의 거리
        if (isOnSwim) {
            if (Physics.Raycast(
                tr.position + Vector3.up, Vector3.down, out hit, 3f, 1 << 0 | 1 << 20
            )) {
                posY = tr.position.y - hit.point.y;
                platformTr = hit.transform;
            } else {
                posY = 100f;
            }
        } else {
            if (Physics.SphereCast(
                tr.position + Vector3.up, 0.1f, Vector3.down, out hit, 3f, 1 << 0 | 1 << 20
            )) {
                posY = tr.position.y - hit.point.y;
                platformTr = hit.transform;
            } else {
                posY = 100f;
            }
        }
        if (rg.useGravity) {
            // The jump timer runs down only under gravity. Jump requires it to be below 0, and
            // ApplyInput leaves the velocity alone while it is above 0.1.
            anim.SetFloat(AnimParam.tJump, anim.GetFloat(AnimParam.tJump) - Time.fixedDeltaTime);
        }
        anim.SetFloat(AnimParam.posY, posY);
        // 그에 따라 수영 여부 결정
        float headAboveSurface = 0f;
        // The head is taken to be 1.6 m above the feet. Swimming ends when ground is hit above the
        // feet (posY < -0.1) and the head is more than 0.2 m above the surface. It starts when off
        // the ground and the head is less than 0.5 m above. The 0.5 s cooldown keeps it from
        // flipping every tick near the edge.
        t_swimToggle += Time.fixedDeltaTime;
        if (water) {
            headAboveSurface = tr.position.y + 1.6f - water.surfacePosY;
            if (isOnSwim && posY < -0.1f && headAboveSurface > 0.2f && t_swimToggle > 0.5f) {
                isOnSwim = false;
                t_swimToggle = 0f;
            }
            else if (!isOnSwim && posY > 0f && headAboveSurface < 0.5f && t_swimToggle > 0.5f) {
                isOnSwim = true;
                t_swimToggle = 0f;
            }
        } else if (isOnSwim) {
            isOnSwim = false;
        }
        // 지면 이탈 체크
        if (posY < 0.1f) {
            if (isOnAir) {
                isOnAir = false;
                capsuleCol.material = pMat_ground;
                if (rg.velocity.y < -15f) { OnHit(new DmgInfo { dmg = rg.velocity.y * -2f }); }
            }
            if (platformTr == null) {
                platformTr = hit.transform;
                print("이경우가 발생하긴하나? - " + platformTr.name);
                movingPlatform = platformTr.GetComponent<PlatformMoving>();
                if (movingPlatform != null) {
                    startRot = movingPlatform.angY;
                }
            }
            else if (hit.transform != lastPlatformTr) {
                platformTr = hit.transform;
                movingPlatform = platformTr.GetComponent<PlatformMoving>();
                if (movingPlatform != null) {
                    startRot = movingPlatform.angY;
                }
                lastPlatformTr = platformTr;
            }
        }
        else {
            // The air physic material is set once, when leaving the ground.
            if (!isOnAir) {
                isOnAir = true;
                capsuleCol.material = pMat_air;
            }
        }
    }
    /// <summary>
    /// Called each tick by the input or AI driver with the elapsed time. The animator is updated
    /// manually here, so root motion and parameters match the same delta used for movement.
    /// </summary>
    public override void ApplyInput(Vector2 _move, Vector2 _look, float _delT) {
        moveInput = _move;
        if (isOnSwim) {
            anim.SetFloat(AnimParam.moveY, _move.y);
            anim.SetFloat(AnimParam.moveX, _move.x);
            anim.Update(_delT);
            // In water, yaw turns at 250° per second per unit of input, and pitch turns at the
            // same rate without a clamp. The body hangs 1 m below the pivot, tilted by the pitch.
            rg.rotation *= Quaternion.Euler(new Vector3(0f, _look.x * _delT * 250f, 0f));
            lookAngX -= _look.y * _delT * 250f;
            body.tr.position = Vector3.SmoothDamp(
                body.tr.position,
                tr.position + Vector3.up + tr.rotation * Quaternion.Euler(lookAngX, 0f, 0f) * new Vector3(0f, -1f, 0f),
                ref posSmoothDamp, Time.fixedDeltaTime
            );
            Quaternion temp = tr.rotation * Quaternion.Euler(lookAngX, 0f, 0f);
            body.tr.rotation = Quaternion.Lerp(body.tr.rotation, temp, _delT * 5f);
            Vector3 v = body.transform.rotation * new Vector3(_move.x, 0f, _move.y);
            
            // A negative value means the feet are less than 1.4 m below the surface, so the pawn
            // is pushed down with the push capped, and swim input can only point downward. For
            // example, surface 2.0 and feet 0.8 give -0.2.
            float foot2SurfaceDis = water.surfacePosY - tr.position.y - 1.4f;
            
            if (foot2SurfaceDis < 0f) {
                rg.AddForce(Vector3.up * Mathf.Max(foot2SurfaceDis * 7f, -7f) * _delT * 70f);
                rg.AddForce(new Vector3(v.x, -Mathf.Abs(v.y), v.z) * _delT * 300f);
            }
            else {
                rg.AddForce(Vector3.up * Mathf.Min(foot2SurfaceDis, 1f) * _delT * 100f);
                if (v.y > 0f) {
                    rg.AddForce(new Vector3(v.x, v.y * Mathf.Clamp01(foot2SurfaceDis), v.z) * _delT * 300f);
                } else {
                    rg.AddForce(new Vector3(v.x, v.y, v.z) * _delT * 500f);
                }
            }
        } else {
            // On a moving platform, yaw is rebuilt from the stored base rotation plus the
            // platform's turn since boarding. Elsewhere, yaw input turns the pawn at 50° per
            // second while aiming or 150° otherwise, and updates the base rotation.
            if (platformTr != null) {
                if (movingPlatform != null) {
                    lookX += _look.x * _delT * 300f;
                    tr.rotation = tempRot * Quaternion.Euler(0f, movingPlatform.angY - startRot + lookX, 0f);
                } else {
                    lookX = 0f;
                    if (isOnAim) {
                        tr.rotation *= Quaternion.Euler(new Vector3(0f, _look.x * _delT * 50f, 0f));
                    }
                    else {
                        tr.rotation *= Quaternion.Euler(new Vector3(0f, _look.x * _delT * 150f, 0f));
                    }
                    tempRot = tr.rotation;
                }
            }
            else {
                tempRot = tr.rotation;
            }
            anim.SetFloat(AnimParam.moveX, _move.x);
            anim.SetFloat(AnimParam.moveY, _move.y);
            anim.Update(_delT);
            // Airborne, or during a jump or knockback timer above 0.1, physics keeps the velocity.
            // On a moving platform only the horizontal root motion is added to the position.
            // Otherwise the velocity becomes delta/dt×1.45: for example, 0.02 m in 0.02 s gives
            // 1.45 m/s.
            if (rg.useGravity) {
                if (posY > 0.1f || anim.GetFloat(AnimParam.tJump) > 0.1f) { /* 중력 법칙 적용 */ }
                else {
                    if (movingPlatform) {
                        rg.position += new Vector3(anim.deltaPosition.x, 0f, anim.deltaPosition.z);
                    } else {
                        float factor = (1.45f / _delT);
                        rg.velocity = anim.deltaPosition * factor;
                    }
                }
            } else {
                // Without gravity the root motion is applied to the position directly.
                rg.position += anim.deltaPosition;
            }
            body.tr.position = Vector3.SmoothDamp(
                body.tr.position,
                rg.position, ref posSmoothDamp,
                Time.fixedDeltaTime
            );
            body.tr.rotation = rg.rotation;
            // Sprinting drains 10 stamina per second. At 0, sprint stops and a 5 s lockout begins.
            // After the lockout, stamina regenerates at the staminaRegen rate, and the value is
            // always clamped to 0 to max.
            if (isOnSprint) {
                stamina.c -= Time.deltaTime * 10f;
                if (stamina.c <= 0f) {
                    t_exhausted = 5f;
                    isOnSprint = false;
                }
            }
            else {
                if (t_exhausted > 0f) {
                    t_exhausted -= _delT;
                }
                else {
                    stamina.c += _delT * staminaRegen.c;
                }
            }
            stamina.c = Mathf.Clamp(stamina.c, 0f, stamina.m);
            // With no current input source, look.y is treated as an absolute pitch, so 0.5 gives
            // -35°. Otherwise it is a rate of 25° per second while aiming or 120° otherwise, with
            // the matching clamp.
            if (localInput.curInput == null) {
                lookAngX = -_look.y * 70f;
            }
            else {
                if (isOnAim) {
                    lookAngX -= _look.y * _delT * 25f;
                    lookAngX = Mathf.Clamp(lookAngX, -30f, 30f);
                } else {
                    lookAngX -= _look.y * _delT * 120f;
                    lookAngX = Mathf.Clamp(lookAngX, -70f, 70f);
                }
            }
        }
        if (hp.c < hp.m) {
            hp.c += hpRegen.c * _delT;
        }
        // Runs after anim.Update so the spine and camera overrides are applied on top of the
        // freshly animated pose.
        UpdateSpineAndCam(_delT);
    }
    /// <summary>
    /// Blends the spine and the first-person camera by animator type. Each branch advances its own
    /// 0 to 1 timer and lerps from the spine pose recorded when it was entered, so a change of
    /// stance blends instead of snapping.
    /// </summary>
    public void UpdateSpineAndCam(float _delT) {
        // While ragdolled, the camera is pulled to the head at 3 per second, and every branch is
        // re-armed from the current spine pose.
        if (state == State.Ragdolled) {
            t_forRagdoll += _delT * 3;
            damp_forHand = 2f;
            fpsCamRoot.position = Vector3.Lerp(fpsCamRoot.position, fpsCamRoot_head.position, t_forRagdoll);
            fpsCamRoot.rotation = Quaternion.Lerp(fpsCamRoot.rotation, fpsCamRoot_head.rotation, t_forRagdoll);
            t_forHand = 0f;
            t_forMelee = 0f;
            t_forGun = 0f;
            lastSpineRot_forHand = spine.rotation;
            lastSpineRot_forMelee = spine.rotation;
            lastSpineRot_forGun = spine.rotation;
            return;
        }
        var animType = anim.GetInteger(AnimParam.type);
        var headPosY = anim.GetFloat(AnimParam.headPosY);
        spineLookFactor = Mathf.Lerp(spineLookFactor, anim.GetFloat(AnimParam.spineLookFactor), _delT * 5);
        // In the empty-hand and sprint-from-empty branch, the body aims at a point 100 m ahead,
        // pitched by lookAngX. Locally, head bob (headPosY) tilts the camera, sprint adds roll
        // from angY, and the crosshair gap widens: sprint with headPosY 0.2 gives 27.
        if (animType == 0 || animType == 10) {
            t_forHand += _delT * damp_forHand;
            spine.rotation = Quaternion.Lerp(lastSpineRot_forHand, spine.rotation, t_forHand);
            var tgtPosForTick = tr.position + Vector3.up * lookTargetPosOffsetY 
                + tr.rotation * Quaternion.Euler(lookAngX, 0f, 0f) * new Vector3(0f, 0.7f, 100f);
            fpsBody.rotation = Quaternion.LookRotation(tgtPosForTick - fpsBody.position, Vector3.up);
            if (isLocal) {
                fpsCamRoot.position = Vector3.Lerp(fpsCamRoot.position, fpsCamRoot_head.position, t_forHand);
                headScreen.position = fpsCamRoot_head.position;
                if (isOnSprint_) {
                    var angY = anim.GetFloat(AnimParam.angY);
                    fpsCamRoot.localRotation = Quaternion.Lerp(
                        fpsCamRoot.localRotation,
                        Quaternion.identity * Quaternion.Euler(headPosY * -12f, 0f, angY * -2.5f),
                        t_forHand
                    );
                    CrossHair.ins.SetGapFactor1(20f + headPosY * 35f);
                } else {
                    fpsCamRoot.localRotation = Quaternion.Lerp(
                        fpsCamRoot.localRotation,
                        Quaternion.identity * Quaternion.Euler(headPosY * -2.5f, 0f, 0f),
                        t_forHand
                    );
                    CrossHair.ins.SetGapFactor1(10f + headPosY * 20f);
                }
            }
            lastSpineRot_forMelee = spine.rotation;
            lastSpineRot_forGun = spine.rotation;
            t_forMelee = 0f;
            t_forGun = 0f;
            t_forRagdoll = 0;
        }
        else if (animType == 1 || animType == 2 || animType == 11) {
            damp_forHand = 2f;
            t_forMelee += _delT * 10f;
            var rot = Quaternion.Lerp(
                lastSpineRot_forMelee,
                Quaternion.LookRotation(
                    -tr.right
                ) * Quaternion.Euler(0f, 0f, -70f + hitAngX) * Quaternion.AngleAxis(lookAngX, -Vector3.forward),
                t_forMelee
            );
            spine.rotation = Quaternion.Lerp(spine.rotation, rot, spineLookFactor);
            // The look target height eases to 0.2 when crouched or 0.6 when standing, and the
            // body's aim point moves with it.
            if (isOnCrouch) {lookTargetPosOffsetY = Mathf.Lerp(lookTargetPosOffsetY, 0.2f, _delT * 3f);}
            else {lookTargetPosOffsetY = Mathf.Lerp(lookTargetPosOffsetY, 0.6f, _delT * 3f);}
            var tgtPosForTick = tr.position + Vector3.up * lookTargetPosOffsetY
                + tr.rotation * Quaternion.Euler(lookAngX, 0f, 0f) * new Vector3(0f, 0.7f, 100f);
            fpsBody.rotation = Quaternion.LookRotation(
                tgtPosForTick - fpsBody.position, Vector3.up
            );
            fpsCamRoot.position = Vector3.Lerp(
                fpsCamRoot.position, fpsCamRoot_head.position, t_forMelee
            );
            if (isOnSprint_) {
                var angY = anim.GetFloat(AnimParam.angY);
                fpsCamRoot.localRotation = Quaternion.Lerp(
                    fpsCamRoot.localRotation,
                    Quaternion.identity * Quaternion.Euler(headPosY * -12f, 0f, angY * -2.5f),
                    t_forMelee
                );
            }
            else {
                fpsCamRoot.localRotation = Quaternion.Lerp(
                    fpsCamRoot.localRotation,
                    Quaternion.identity * Quaternion.Euler(headPosY * -4f, 0f, 0f),
                    t_forMelee
                );
            }
            lastSpineRot_forHand = spine.rotation;
            lastSpineRot_forGun = spine.rotation;
            t_forHand = 0f;
            t_forGun = 0f;
            t_forRagdoll = 0;
        }
        else if (animType == 15) {
            if (isLocal) {
                fpsCamRoot.position = fpsCamRoot_head.position;
                fpsCamRoot.rotation = fpsCamRoot_head.rotation;
                if (localInput.currentCam.camTr.position.y >= water.surfacePosY) {
                    if (isCamUnderWater) {
                        isCamUnderWater = false;
                        water.ToggleUnderwater(false);
                        aSource.clip = body.sound.swim;
                        aSource.Play();
                        SceneControl.ins.aSources[1].Play();
                    }
                }
                else {
                    if (!isCamUnderWater) {
                        isCamUnderWater = true;
                        water.ToggleUnderwater(true);
                        aSource.clip = body.sound.underWater;
                        aSource.Play();
                        SceneControl.ins.aSources[1].Pause();
                    }
                }
            }
        }
        else if (animType == 100) {
            if (isLocal) {
                fpsCamRoot.position = fpsCamRoot_head.position;
                fpsCamRoot.rotation = fpsCamRoot_head.rotation;
            }
        }
        else {
            // The gun branch covers types 3, 12 and any other value. The timer rises at 10 per
            // second, so it blends in about 0.1 s.
            damp_forHand = 10f;
            t_forGun += _delT * 10f;
            // This is the body's right axis expressed in spine space, so the pitch rotates the
            // spine about the body's horizontal axis whatever the animated spine orientation is.
            var tempAxis = spine.InverseTransformDirection(tr.right);
            if (spineLookFactor > 0f) {
                lerpedLookAngX = Quaternion.Lerp(
                    lerpedLookAngX, 
                    Quaternion.AngleAxis(lookAngX * spineLookFactor, tempAxis) * Quaternion.Euler(spineOffsetForGun * spineLookFactor),
                    Time.deltaTime * 30f
                );
            } else {
                lerpedLookAngX = Quaternion.Lerp(lerpedLookAngX, Quaternion.identity, Time.deltaTime * 10f);
            }
            spine.rotation = Quaternion.Lerp(lastSpineRot_forGun, spine.rotation * lerpedLookAngX, t_forGun);
            lastSpineRot_forHand = spine.rotation;
            lastSpineRot_forMelee = spine.rotation;
            t_forHand = 0f;
            t_forMelee = 0f;
            t_forRagdoll = 0;
            if (isLocal) {
                // A wall within 1.7 m of the camera on layer 0 raises t0 at 2 per second, and
                // clear space lowers it. That tilts the weapon mesh up to 70° so it does not clip.
                if (Physics.Raycast(fpsCamRoot.position, fpsCamRoot.forward, 1.7f, 1 << 0)) {
                if (t0 < 1f) {t0 += _delT * 2;}}
                else {
                    if (t0 > 0f) {t0 -= _delT * 2;}
                }
                fpsMeshRootRot_additional = Quaternion.Lerp(Quaternion.Euler(0f, 0f, 0f), Quaternion.Euler(70f, 0f, 0f), t0);
                fpsMeshRoot.localRotation = fpsMeshRootRot_additional;
                var input = localInput.curInput.look;
                fpsBody.localRotation = Quaternion.Euler(lookAngX, 0f, 0f);
                // Camera offset and sway follow the look input and head bob in three ways. Sprint
                // sets the position directly from angY, aim keeps the offsets small with a tight
                // crosshair, and normal use sits in between.
                if (isOnSprint) {
                    var angY = anim.GetFloat(AnimParam.angY);
                    fpsCamRoot.localPosition = new Vector3(angY * 0.1f, 0.4f + headPosY * 0.05f, 0f);
                    fpsCamRoot.localRotation = Quaternion.Lerp(
                        fpsCamRoot.localRotation,
                        Quaternion.Euler(input.y * -5f + headPosY * 13f, input.x * 5f, angY * 1.5f),
                        t_forGun
                    );
                    CrossHair.ins.SetGapFactor1(20f + headPosY * 35f);
                } else if (isOnAim) {
                    fpsCamRoot.localPosition = Vector3.Lerp(
                        fpsCamRoot.localPosition,
                        new Vector3(0f, 0.4f + headPosY * 0.007f, 0f),
                        t_forGun
                    );
                    fpsCamRoot.localRotation = Quaternion.Lerp(
                        fpsCamRoot.localRotation,
                        Quaternion.Euler(input.y * -1f + headPosY * 1.5f, input.x * 1f, 0f),
                        t_forGun
                    );
                    CrossHair.ins.SetGapFactor1(headPosY * 10f);
                } else {
                    fpsCamRoot.localPosition = Vector3.Lerp(
                        fpsCamRoot.localPosition,
                        new Vector3(0f, 0.4f + headPosY * 0.02f, 0f),
                        t_forGun
                    );
                    fpsCamRoot.localRotation = Quaternion.Lerp(
                        fpsCamRoot.localRotation,
                        Quaternion.Euler(input.y * -3f + headPosY * -4f, input.x * 3f, 0f),
                        t_forGun
                    );
                    CrossHair.ins.SetGapFactor1(10f + headPosY * 20f);
                }
            } else {
                // On non-local pawns the first-person body is placed 1 m up and pitched, so the
                // remote aim follows lookAngX.
                fpsBody.localPosition = new Vector3(0f, 1f, 0f);
                fpsBody.rotation = tr.rotation * Quaternion.Euler(lookAngX, 0f, 0f);
            }
        }
    }
    public override void ToggleSprint(bool _isOn) {
        // Sprint is refused while swimming or during the exhaustion lockout.
        if (isOnSwim_) {return;}
        if (t_exhausted > 0f) {return;}
        isOnSprint = _isOn;
    }
    public override void ToggleDefence(bool _isOn) {
        if (_isOn) {
            pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Block", 0.3f, 0);
        } else {
            pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "loco", 0.1f, 0);
        }
    }
    public override void ToggleCrouch(bool _isOn) {
        isOnCrouch = !isOnCrouch;
    }
    public override void Jump() {
        StartCoroutine("IEnum_jump");
    }
    /// <summary>
    /// Started by name so StopCoroutine can target it by name. In water it climbs out: it stops the
    /// water coroutine, resets the body, and re-enables input after 1 s.
    /// </summary>
    IEnumerator IEnum_jump() {
        if (water) {
            StopCoroutine("IEnum_inWater");
            anim.SetBool("isOnSwim", false);
            yield return null;
            body.transform.localRotation = Quaternion.identity;
            body.transform.localPosition = Vector3.zero;
            pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Climb2m", 0.01f, 0);
            yield return new WaitForSeconds(1f);
            localInput.enabled = true;
        }
        else if (posY < 0.1f && anim.GetFloat(AnimParam.tJump) < 0f) {
            RaycastHit hit;
            if (Physics.Raycast(tr.position + Vector3.up * 1.8f, tr.forward, out hit, 1f, 1 << 0)) {
                pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Climb2m", 0.01f, 0);
                yield return new WaitForSeconds(3.5f);
            }
            else if (Physics.Raycast(tr.position + Vector3.up * 0.9f, tr.forward, out hit, 1.5f, 1 << 0)) {
                if (Physics.Raycast(tr.position + tr.forward * 1.5f + Vector3.up * 1.2f, Vector3.down, out hit, 0.5f, 1 << 0)) {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Climb1m", 0.01f, 0);
                    yield return new WaitForSeconds(2.5f);
                }
                else {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Vault1m", 0.01f, 0);
                }
            } else {
                pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Jump", 0.05f, 0);
                body.Shout(0.75f);
                rg.velocity += Vector3.up * 7f;
            }
        }
        else if (Physics.Raycast(tr.position, tr.forward, out this.hit, 0.5f, 1 << 0)) {
            print("이단 점프!");
            rg.velocity = tr.forward * -3.5f + Vector3.up * 7.5f;
        }
    }
    public override void Dash() {
        pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Dash", 0.15f, 0);
        body.Shout(0.75f);
    }
    /// <summary>
    /// Keeps the bottom of the capsule on the pivot: a height of 1.8 puts the center at 0.9.
    /// </summary>
    public void SetHeight(float _height) {
        capsuleCol.height = _height;
        capsuleCol.center = Vector3.up * _height * 0.5f;
    }
    /// <summary>
    /// Taking hold of an interactable puts the hand item away and sets the empty-hand type on this
    /// animator.
    /// </summary>
    public override void Hold(Interactable _itr, Interaction.Hold _holdItr) {
        base.Hold(_itr, _holdItr);
        if (btnThings[0] != null) {
            btnThings[0].OnClearedFromBtn(this);
            anim.SetInteger(AnimParam.type, 0);
        }
    }
    /// <summary>
    /// A crit rate above 1 multiplies the damage. Damage with no attacker is applied here.
    /// Otherwise only the attacker's owning client forwards it, to this pawn's owner, so each hit
    /// is applied once. A pawn with no owner (scene AI) takes it directly. The attacker's local
    /// client also shows the hit feedback.
    /// </summary>
    public override void OnHit(DmgInfo _d) {
        if (state == State.Ragdolled) { return; }
        if (_d.crtRate > 1f) { _d.dmg *= _d.crtRate; }
        if (_d.from == null) {
            Rpc_onHit(null, _d.dmg, _d.force, _d.offensePoint);
        }
        else {
            if (_d.from.pView.isMine) {
                if (pView.owner == null) {
                    Rpc_onHit(_d.from.pView.owner, _d.dmg, _d.force, _d.offensePoint);
                }
                else {
                    pView.RPC("Rpc_onHit", pView.owner, _d.from.pView.owner, _d.dmg, _d.force, _d.offensePoint);
                }
                if (_d.from.isLocal) {
                    CrossHair.ins.ShowHitMark();
                    uiMark.OnHit();
                    if (_d.crtRate > 1f) { Jui.ins.ShowGameMsg("Critical!", Color.red); }
                }
            }
        }
    }
    /// <summary>
    /// The block chance is the ratio of offense to defense points. With both fixed at 300 the ratio
    /// is 1. A block is sent back to the attacker through OnBlocked, and a failed block falls
    /// through to OnHit.
    /// </summary>
    public override void OnBlock(DmgInfo _d) {
        float plyDefPnt = 300f;
        float weaponOffPnt = 300f;
        float tempConst = weaponOffPnt / plyDefPnt;
        if (Random.Range(0f, 1f) < tempConst) {
            _d.from.OnBlocked(_d);
            if (isLocal) {
                localInput.currentCam.DoHitShake(this, 0.3f, 0.6f);
            }
        } else {
            OnHit(_d);
        }
    }
    public override void OnBlocked(DmgInfo _d) {
        pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_blocked", 0.1f, 1); 
    }
    /// <summary>
    /// A strong upward force (y &gt; 10) knocks the pawn down. It takes 15% of the force as
    /// velocity, so y 60 gives 9 m/s, and disables UI input. If still alive, it waits until
    /// grounded, stands up and restores the earlier type. A weaker force bumps with 3% of the force
    /// and kneels if hp is gone.
    /// </summary>
    IEnumerator IEnum_knockBack(DmgInfo _d) {
        if (_d.force.y > 10f) {
            if (isLocal) {
                UiControl.ins.isEnable = false;
            }
            int initType = anim.GetInteger(AnimParam.type);
            // A positive jump timer makes ApplyInput keep physics velocity, so the knockback
            // velocity is not overwritten by root motion; the larger 5 keeps it held longer.
            anim.SetFloat(AnimParam.tJump, 0.3f);
            anim.SetInteger(AnimParam.type, 100);
            anim.CrossFade("fallBack0", 0.1f);
            rg.velocity = _d.force * 0.15f;
            if (hp.c > 0f) {
                yield return new WaitForSeconds(0.5f);
                while (posY > 0.1f) { yield return new WaitForFixedUpdate(); }
                yield return new WaitForSeconds(1.5f);
                anim.CrossFade("stand_up_from_back_3", 0.4f);
                yield return new WaitForSeconds(2.5f);
                anim.SetInteger(AnimParam.type, initType);
                anim.SetTrigger(AnimParam.checkType);
                if (isLocal) {
                    UiControl.ins.isEnable = true;
                }
            }
        } else {
            anim.SetFloat(AnimParam.tJump, 5f);
            anim.CrossFade("bumpFront", 0.02f);
            rg.velocity = _d.force * 0.03f;
            if (hp.c <= 0f) {
                if (isLocal) {
                    UiControl.ins.isEnable = false;
                }
                yield return new WaitForSeconds(1f);
                anim.SetFloat(AnimParam.tJump, 5f);
                anim.CrossFade("deadKneel", 0.02f);
            }
        }
        yield return null;
    }
    /// <summary>
    /// Entering water resets pitch, so the swim body starts level.
    /// </summary>
    protected override void EnterToWater(Water _water) {
        water = _water;
        lookAngX = 0f;
        water.MakeSplash(tr.position,0);
    }
    protected override void ExitFromWater(Water _water) {
        water = null;
    }
    /// <summary>
    /// An editor helper. Child rigidbodies on the ragdoll layers are moved to layer 9, made
    /// kinematic triggers, and given an ActorHitBox, so they act as hit boxes until the ragdoll is
    /// turned on.
    /// </summary>
    [InspectorButton]
    public void SetupRagdoll() {
        rg = GetComponent<Rigidbody>();
        anim = GetComponentInChildren<Animator>();
        rgs = GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < rgs.Length; i++) {
            if (rgs[i] != rg && rgs[i].gameObject.layer == 8 || rgs[i].gameObject.layer == 9) {
                rgs[i].gameObject.layer = 9;
                rgs[i].isKinematic = true;
                rgs[i].GetComponent<Collider>().isTrigger = true;
                if (rgs[i].GetComponent<ActorHitBox>() == null) {
                    rgs[i].gameObject.AddComponent<ActorHitBox>();
                }
            }
        }
    }
    /// <summary>
    /// Turning the ragdoll on makes the layer 9 bodies dynamic and solid, and turning it off
    /// returns them to kinematic triggers.
    /// </summary>
    void ToggleRagdoll(bool _isOn) {
        for (int i = 0; i < rgs.Length; i++) {
            if (rgs[i].gameObject.layer == 9) {
                rgs[i].isKinematic = !_isOn;
                rgs[i].GetComponent<Collider>().isTrigger = !_isOn;
            }
        }
    }
    /// <summary>
    /// The force is scaled by each body's mass, so every limb gets the same acceleration.
    /// </summary>
    void ApplyForceToRagdoll(Vector3 _force) {
        for (int i = 0; i < rgs.Length; i++) {
            if (rgs[i] != rg && rgs[i].gameObject.layer == 8 || rgs[i].gameObject.layer == 9) {
                rgs[i].AddForce(_force * rgs[i].mass);
            }
        }
    }
    #region RPC
    /// <summary>
    /// The checkType trigger makes the animator react to the new type value even when it is
    /// unchanged.
    /// </summary>
    [PunRPC]
    void Rpc_syncType(int _type) {
        anim.SetInteger(AnimParam.type, _type);
        anim.SetTrigger(AnimParam.checkType);
    }
    [PunRPC]
    void Rpc_animCrossFade(string _clip, float _duration, int _layer) {
        anim.CrossFade(_clip, _duration, _layer);
    }
    /// <summary>
    /// Runs on the owning client. A block needs the hand weapon in defense mode. The chance is
    /// (defense − offense)×0.01, so 80 against 30 gives 0.5, and a negative value never blocks.
    /// </summary>
    [PunRPC]
    void Rpc_onHit(PhotonPlayer _attacker, float _dmg, Vector3 _force, float _offensePoint) {
        if (state == State.Dead) {return; }
        var handWeapon = btnThings[0] as WeaponHuman;
        var plyDefPnt = handWeapon != null && handWeapon.isOnDefense ? handWeapon.defensePoint : 0f;
        var tempConst = (plyDefPnt - _offensePoint) * 0.01f;
        bool willBlocked = Random.Range(0f, 1f) <= tempConst;
        // A block cuts the force to 30%, deals no damage, and plays a 10° tilt over 0.3 s. The
        // previous tween is cancelled first, so tweens never overlap.
        if (willBlocked) {
            if (isLocal) {
                localInput.currentCam.DoHitShake(this,0.3f,0.6f);
            }
            _force *= 0.3f;
            LeanTween.cancel(id);      
            id = LeanTween.value(
                gameObject, new System.Action<float>((t) => { hitAngX = ACurveManager.ins.zozzz.Evaluate(t) * 10f; }),
                0f, 1f, 0.3f
            ).uniqueId;
        }
        else {
            float force;
            if (isLocal) {
                UiControl.ins.ApplyDmgEffect();
                // The shake strength is dmg×0.07 + |force|×0.01, capped at 0.6: 5 damage with
                // force 20 gives 0.55.
                force = System.Math.Min(_dmg * 0.07f + _force.magnitude * 0.01f, 0.6f);
                localInput.currentCam.DoHitShake(this, force, 0.9f);
            }
            hp.c -= _dmg;
            body.OnHit();
            // A force magnitude above 50 starts a knockback, which gets only the force.
            if (_force.magnitude > 50) {
                StartCoroutine("IEnum_knockBack", new DmgInfo { force = _force });
            }
            if (hp.c > 0f) {
                LeanTween.cancel(id);
                id = LeanTween.value(
                    gameObject, new System.Action<float>((t) => { hitAngX = ACurveManager.ins.zozzz.Evaluate(t) * 25f; }),
                    0f, 1f, 0.3f
                ).uniqueId;
            }
            else {
                // A scene-owned pawn dies locally with no attacker force; a player pawn broadcasts
                // the death to every client.
                if (pView.isSceneView) {
                    Rpc_onDie(_attacker, Vector3.zero);
                }
                else {
                    pView.RPC("Rpc_onDie", PhotonTargets.All, _attacker, _force);
                }
            }
        }
    }
    /// <summary>
    /// Runs on every client. The killer's client grants a fixed 100 gold and 100 exp and increments
    /// its "kills" custom property. The victim's owner counts the death, and the local player also
    /// updates its "deaths" property. Both properties must already exist, since they are cast to
    /// int.
    /// </summary>
    [PunRPC]
    void Rpc_onDie(PhotonPlayer _attacker, Vector3 _force) {
        state = State.Dead;
        body.OnDie();
        if (_attacker != null) {
            ChatManager.ins.AddMsg("! > ", _attacker.NickName + " killed " + s.name);
            if (_attacker == PhotonNetwork.player) {
                var gold_ = 100f;
                var exp_ = 100f;
                Jui.ins.ShowGameMsg(
                    "You killed " + s.name +
                    "\n Gold +" + gold_ + "\n Exp +" + exp_,
                    Color.red
                );
                User.ins.pawn.s.gold += gold_;
                User.ins.pawn.s.exp += exp_;
                User.ins.pawn.s.kills++;
                PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "kills", (int)PhotonNetwork.player.CustomProperties["kills"] + 1 } });
            }
            if (pView.isMine) {
                s.deaths++;
                if (isLocal) {
                    PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "deaths", (int)PhotonNetwork.player.CustomProperties["deaths"] + 1 } });
                    ChatManager.ins.AddMsg("! > ", _attacker.NickName + " killed you!.");
                }
            }
        } else if(isLocal) {
            s.deaths++;
            PhotonNetwork.player.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "deaths", (int)PhotonNetwork.player.CustomProperties["deaths"] + 1 } });
            ChatManager.ins.AddMsg("! > ", " You died.");
        }
    }
    /// <summary>
    /// Sent by a remote copy when it starts. The owner answers with the held item's resource path,
    /// or an empty string for bare hands.
    /// </summary>
    [PunRPC]
    void Rpc_requestSync(PhotonPlayer _requester) {
        print("여기서.. 장비, 상태등을 싱크시켜라...");
        if (lastHeldThing) {
            pView.RPC("Rpc_syncEquip", _requester, lastHeldThing.s.path);
        }
        else {
            pView.RPC("Rpc_syncEquip", _requester, string.Empty);
        }
    }
    /// <summary>
    /// The local player takes its hand item from btnThings[0] and ignores the name. A remote copy
    /// destroys its old replica, loads the prefab by path from Resources, and attaches it to slot
    /// 0. An empty name means bare hands.
    /// </summary>
    [PunRPC]
    public void Rpc_syncEquip(string _prefabName) {
        if (isLocal) {
            lastHeldThing = btnThings[0];
        }
        else {
            if (lastHeldThing) {
                Destroy(lastHeldThing.gameObject);
            }
            lastHeldThing = _prefabName == string.Empty ? null : Instantiate(Resources.Load<Thing>(_prefabName));
            if (lastHeldThing) {
                lastHeldThing.MoveTo(slots[0]);
                lastHeldThing.InitInstance(this, lastHeldThing.s);
                lastHeldThing.OnAppliedAtBtn(this);
            }
        }
        if (lastHeldThing == null) {
            body.ToggleSkins(true);
            anim.SetInteger(AnimParam.type, 0);
            anim.SetTrigger(AnimParam.checkType);
        } else {
            // Rifles map to type 3, which selects the gun branch. Melee-style items map to type 2
            // with their idle pose on layer 1, and no item or an unknown type maps to 0.
            switch (lastHeldThing.type) {
                case Thing.Type.AutomaticRifle:
                case Thing.Type.ManualRifle: {
                    anim.SetInteger(AnimParam.type, 3); } break;
                case Thing.Type.Melee: {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "melee001_idle", 0.1f, 1);
                    anim.SetInteger(AnimParam.type, 2); } break;
                case Thing.Type.Knife: {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "knife001_idle", 0.1f, 1);
                    anim.SetInteger(AnimParam.type, 2); } break;
                case Thing.Type.Flash: {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "flash001_idle", 0.1f, 1);
                    anim.SetInteger(AnimParam.type, 2); } break;
                case Thing.Type.Grenade: {
                    pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "Idle_throw_001", 0.1f, 1);
                    anim.SetInteger(AnimParam.type, 2); } break;
                case Thing.Type.FpsMelee:
                case Thing.Type.GroundInstall:
                    anim.SetInteger(AnimParam.type, 2); break;
                default: anim.SetInteger(AnimParam.type, 0); break;
            }
        }
        // The chosen type is saved, so that sprint, crouch and swim restore to the pose of the
        // equipped item.
        lastAnimType = anim.GetInteger(AnimParam.type);
        anim.SetTrigger(AnimParam.checkType);
    }
    [PunRPC]
    public void Rpc_rideIn(int _ridePViewId) {
        // Finds the ride among every Ride in the scene by its photon view id.
        var ride = FindObjectsOfType<Ride>().ToList().Find(x => x.pView.viewID == _ridePViewId);
        ride.GetIn(this);
    }
    [PunRPC]
    public void Rpc_rideOut(int _ridePViewId) {
        var ride = FindObjectsOfType<Ride>().ToList().Find(x => x.pView.viewID == _ridePViewId);
        ride.GetOut();
    }
    #endregion
    #region LTDescr callbacks
    /// <summary>
    /// Applies the same formulas as the tween lambdas in Rpc_onHit: a 10° tilt for a block and 25°
    /// for a hit.
    /// </summary>
    void UpdateHitAngX_blocked(float t) {hitAngX = ACurveManager.ins.zozzz.Evaluate(t) * 10f;}
    void UpdateHitAngX_hit(float t) {hitAngX = ACurveManager.ins.zozzz.Evaluate(t) * 25f;}
    #endregion
}
