/*
 * Drives a networked 2D platformer character over Photon. The owning client reads input in
 * FixedUpdate and handles ground detection, jumping, ladders, regeneration and stamina exhaustion,
 * while other clients interpolate toward positions received in OnPhotonSerializeView. Skills are
 * nested Skill objects, each with two lists of Action steps. A button press goes through
 * ToggleBtnSlotItem to Rpc_useSkill on every client, and ToggleUse then runs the actsMove chain
 * and the acts chain as two coroutines side by side, each list in order. Start must initialize
 * skills before any use, because cooldown, stats, target layer and shot index are resolved there.
 */
using UnityEngine;

using System.Collections.Generic;
using System;
using System.Collections;
using FullInspector;

//Simple와 DoubleJump의 차이
//더블점프 등 여러 스킬을 스킬01-10 등의 변수에 이름으로 할당함.
//스킬슬롯에 'Transfer' 등의 이름으로 갖다꽂아 사용이 가능
public class PawnSimple2D : Pawn {
    /// <summary>
    /// 유니티 버튼을 클릭했을 시의 이벤트로 특수스킬 등
    /// 연사기능 지원안함
    /// </summary>
    [Serializable]
    public class Skill {
        public JLang.Data title;
        [InspectorCollapsedFoldout]
        public JLang.LongData description;
        /// <summary>
        /// Init and the actions look up CoolTime, StaminaConsume, Power, AttackRange and KnockBack
        /// entries in statRs by type. A missing entry leaves the related field null.
        /// </summary>
        [InspectorCollapsedFoldout]
        public List<StatR> statRs;
        //일반액션
        public List<Action.Transfer> actsMove;
        public List<Action> acts;
        [HideInInspector]
        public StatS coolTime;
        [HideInInspector]
        public StatR staminaConsume;

        int idx;

        //직접 슬롯으로 처리하지 않는 '버튼식' 스킬들
        [SerializeField]
        bool isUseToggleOn = true;
        /// <summary>
        /// canUseInAir false makes ToggleUse drop both presses and releases while the pawn is not
        /// grounded. isUseToggleOn true drops every release, so a hold action such as Guard only
        /// receives its release when that flag is false.
        /// </summary>
        [SerializeField]
        bool canUseInAir = true;

        /// <summary>
        /// Called from the pawn's Start on every client, in list order. The cooldown StatS copies
        /// the CoolTime entry's i into both m and c. Running each action's Init here makes Range
        /// register its shot prefab in the same order on every client, which keeps the shot index
        /// sent over the network consistent.
        /// </summary>
        public virtual void Init(PawnSimple2D _pawn) {
            //쿨타임 설정
            StatR cStatR = statRs.Find(x => x.t == StatType.CoolTime);
            if(cStatR != null) {
                coolTime = new StatS();
                coolTime.t = StatType.CoolTime; coolTime.r = cStatR;
                coolTime.m = cStatR.i; coolTime.c = cStatR.i;
            }
            staminaConsume = statRs.Find(x=>x.t==StatType.StaminaConsume);

            idx = _pawn.skills.IndexOf(this);

            for(int i=0; i<acts.Count; i++) {
                acts[i].Init(this, _pawn);
            }
        }
        /// <summary>
        /// Runs on every client through Rpc_useSkill, but only the owner restarts the cooldown and
        /// spends stamina, so remote copies just replay the actions. Stamina is subtracted with no
        /// floor; a value at or below zero is handled later by the exhaustion timer in FixedUpdate.
        /// </summary>
        public virtual void ToggleUse(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
            if(isUseToggleOn && !_isOn) { return; }//_isOn이 false인데 isUseToggleOn이 true면 스킬이 바뀐거임.
            if(!canUseInAir && !_pawn.isOnGround) { return; }

            if(_pawn.pView.isMine) {
                //소비&쿨타임 처리
                if(coolTime != null) { coolTime.c = coolTime.m; }
                if(staminaConsume != null) { _pawn.stamina.c -= staminaConsume.i; }
            }
            // The two coroutines are started back to back, so the move chain and the action chain
            // overlap in time instead of running one after the other.
            _pawn.StartCoroutine( IEnum_actsMove(_pawn, _isOn, _launchPos) );
            _pawn.StartCoroutine( IEnum_acts(_pawn, _isOn, _launchPos) );
        }

        /// <summary>
        /// Waits for each Transfer coroutine to finish before starting the next, so move steps play
        /// strictly in sequence. An empty list ends at once.
        /// </summary>
        IEnumerator IEnum_actsMove(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
            int i = 0;
            while(i < actsMove.Count) {
                yield return _pawn.StartCoroutine( actsMove[i].IEnum_act(this, _pawn, _isOn, _launchPos) );
                i++;
            }
        }
        /// <summary>
        /// Same sequencing for acts: each action, including its trailing delay, completes before
        /// the next begins.
        /// </summary>
        IEnumerator IEnum_acts(PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
            int i = 0;
            while(i < acts.Count) {
                yield return _pawn.StartCoroutine( acts[i].IEnum_act(this, _pawn, _isOn, _launchPos) );
                i++;
            }
        }
        /// <summary>
        /// Base step of a skill. delay is waited before the work (after it, for Melee) and aniName
        /// names the animation to play. Subclasses override IEnum_act and optionally Init.
        /// </summary>
        public abstract class Action {
            //스킬애니메이션
            [SerializeField]
            string aniName;
            [SerializeField]
            float delay = 0;
            public virtual void Init(Skill _skill, PawnSimple2D _pawn) {

            }
            /// <summary>
            /// The default only waits delay, so a plain Action works as a pause inside a chain.
            /// </summary>
            public virtual IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                yield return new WaitForSeconds(delay);
            }
            /// <summary>
            /// Changes the pawn's movement and look for duration seconds, then puts layer, gravity,
            /// defense, color and trail back.
            /// </summary>
            public class Transfer : Action {
                [SerializeField]
                float duration = 0;
                [SerializeField]
                float gScale = 0;
                [SerializeField]
                float defense = 0;
                [SerializeField]
                Color color;
                [SerializeField]
                Vector2 vel = new Vector2();
                [SerializeField]
                bool isShowTrail;
                [SerializeField]
                bool canBeAttaked;
                /// <summary>
                /// Ignores releases. Layer, gravity scale and defense are captured before any
                /// change so they can be restored after duration. Color and trail are reset to
                /// opaque white and hidden rather than to saved values.
                /// </summary>
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if(!_isOn) { yield break; }

                    yield return new WaitForSeconds(delay);
                    int initLayer = _pawn.gameObject.layer;
                    float initGScale = _pawn.rg2d.gravityScale;
                    float initDefense = _pawn.defense.c;
                    _pawn.SetColor(color);
                    _pawn.trail.gameObject.SetActive(isShowTrail);
                    _pawn.defense.c = defense;
                    // Raises the animator's posY above the 0.0025 ground value that FixedUpdate
                    // uses, when the move has upward speed.
                    if(vel.y > 0) {
                        _pawn.anim.SetFloat(AnimParam.posY, 0.05f);
                    }
                    if(aniName != string.Empty) {
                        _pawn.anim.CrossFade(aniName, 0.01f, 0);
                    }
                    // Physics changes are made only on the owner, because remote copies take their
                    // position from OnPhotonSerializeView. t_NoControl stops FixedUpdate from
                    // overwriting the velocity for duration seconds. Example: vel (8, 0) while
                    // facing left gives a speed of 8 along tr.right, which points left.
                    if(_pawn.pView.isMine) {
                        _pawn.t_NoControl = duration;
                        _pawn.rg2d.velocity = _pawn.tr.right * vel.x + Vector3.up * vel.y;
                        _pawn.rg2d.gravityScale = gScale;
                    }
                    // The layer switch to 13 and back runs on every client. It is skipped when
                    // canBeAttaked is true.
                    if(!canBeAttaked) {
                        _pawn.gameObject.layer = 13;
                    }
                    yield return new WaitForSeconds(duration);
            
                    // Gravity is restored only on the owner, where it was changed.
                    if(_pawn.pView.isMine) {
                        _pawn.rg2d.gravityScale = initGScale;
                    }
                    if(!canBeAttaked) {
                        _pawn.gameObject.layer = initLayer;
                    }
                    _pawn.SetColor(new Color(1,1,1,1));
                    _pawn.trail.gameObject.SetActive(false);
                    _pawn.defense.c = initDefense;
                }
            }
            /// <summary>
            /// Sweeps a ray in front of the pawn every 0.2 s for duration seconds and sends damage
            /// to whatever collider it hits on the target layer.
            /// </summary>
            public class Melee : Action {
                [SerializeField]
                float duration;
                [SerializeField]
                float powerFactor = 1;
                [SerializeField]
                float attackRangeFactor = 1;
                [SerializeField]
                Vector3 knockBackForce;
                [SerializeField]
                SpriteEffect effectOnLaunch; 
                [SerializeField]
                BuffType buffType;
                [SerializeField]
                int buffLv;

                StatR power, attackRange, knockBack;

                int targetLayer;

                GameManager_2dPlatformer m;

                Buff buff;

                /// <summary>
                /// Chooses the layer to hit. In DeathMatch this is 9, which UpdateLayer gives to
                /// every pawn that is not local on a client. Otherwise Alliance targets 9 and
                /// Resistance targets 8, the layers UpdateLayer assigns to the opposite faction.
                /// Any other faction value leaves targetLayer at 0.
                /// </summary>
                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);

                    m = (GameManager_2dPlatformer)GameManager.ins;

                    switch(Stage.ins.mode) {
                        case Stage.Mode.DeathMatch:
                            targetLayer = 9;
                            break;
                        default:
                            switch(_pawn.faction) {
                                case Faction.Alliance:
                                    targetLayer = 9;
                                    break;
                                case Faction.Resistance:
                                    targetLayer = 8;
                                    break;
                            }
                            break;
                    }

                    // IEnum_act reads all three without null checks, so a skill holding a Melee
                    // action needs Power, AttackRange and KnockBack in its statRs.
                    power = _skill.statRs.Find(x=>x.t==StatType.Power);
                    attackRange = _skill.statRs.Find(x=>x.t==StatType.AttackRange);
                    knockBack = _skill.statRs.Find(x=>x.t==StatType.KnockBack);

                    Buff bf = BuffManager.ins.buffRs[buffType].buff;

                    // The prefab reference is replaced by an instance attached to launchPoint, so
                    // each pawn owns its own effect.
                    if(effectOnLaunch) {
                        effectOnLaunch = GameObject.Instantiate(effectOnLaunch);
                        JMethod.AttachTo(effectOnLaunch.gameObject, _pawn.launchPoint, Vector3.zero, Vector3.zero, Vector3.one);
                    }
                }


                /// <summary>
                /// Loop trace: duration 0.5 casts at t 0.5, 0.3 and about 0.1, then t falls below
                /// zero, giving three casts over about 0.6 s. Duration 0 still casts once. Impact
                /// particles spawn on every client, but only the owner sends OnHit, so damage is
                /// applied once. delay is waited after the sweep, which holds IEnum_acts before the
                /// next action.
                /// </summary>
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if(!_isOn) { yield break; }

                    if(aniName != null && aniName != string.Empty) {
                        _pawn.anim.CrossFade(AniManager.ins.states[aniName], 0.005f, 1);
                    }

                    if(effectOnLaunch) {
                        effectOnLaunch.Activate(duration);
                    }

                    float t = duration;
                    while(t >= 0) {
                        // The ray starts 0.4 above the pawn's position and runs along tr.right for
                        // attackRange.i times attackRangeFactor. It masks only targetLayer and
                        // reports the first hit, so one target per cast.
                        RaycastHit2D hit = Physics2D.Raycast(_pawn.tr.position + new Vector3(0, 0.4f, 0), _pawn.tr.right, attackRange.i * attackRangeFactor, (1 << targetLayer));
                        if(hit) {
                            PoolManager.ins.GetObjectFromPool(m.ptc.impact_sword, hit.point, Quaternion.identity);
                            if(_pawn.pView.isMine) {
                                // Knockback is rotated by the pawn's rotation, so a pawn facing
                                // left pushes leftward. DontRequireReceiver lets the ray hit
                                // colliders that have no OnHit.
                                hit.collider.SendMessage("OnHit", 
                                    new DmgInfo() { from = _pawn, dmg = power.i * powerFactor, force = _pawn.tr.rotation * knockBackForce * knockBack.i, buffType = buffType, buffLv = buffLv}, 
                                    SendMessageOptions.DontRequireReceiver); }
                        }
                        yield return new WaitForSeconds(0.2f);
                        t -= 0.2f;
                    }
                    yield return new WaitForSeconds(delay);
                }
            }
            /// <summary>
            /// Fires shotCnt projectiles fanned across spread degrees, spaced shotInterval apart,
            /// by asking every client to spawn them through Rpc_throwMain.
            /// </summary>
            public class Range : Action {
                [SerializeField]
                int shotCnt = 1;
                [SerializeField]
                float ang, shotInterval, spread, gravityFactor, speed;
                [SerializeField]
                Shot shotP;
                [SerializeField]
                Vector3 knockBackForce;

                StatR power, knockBack;

                int idx;

                /// <summary>
                /// Adds the shot prefab to the pawn's shotPs and keeps its index. IndexOf returns
                /// the first match, so two Range actions with the same prefab share an index that
                /// still points at that prefab.
                /// </summary>
                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);
                    power = _skill.statRs.Find(x=>x.t==StatType.Power);
                    knockBack = _skill.statRs.Find(x=>x.t==StatType.KnockBack);
                    _pawn.shotPs.Add(shotP);
                    idx = _pawn.shotPs.IndexOf(shotP);
                }
                /// <summary>
                /// Only the owner waits delay and sends the RPCs; the crossfade runs on every
                /// client. Angles start at ang + spread/2 and step down by spread/(shotCnt−1):
                /// shotCnt 3, spread 30, ang 0 gives 15, 0 and −15. With shotCnt 1 the gap is 0, so
                /// ang 0 and spread 30 fire one shot at 15.
                /// </summary>
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if(!_isOn) { yield break; }

                    if(aniName != null && aniName != string.Empty) {
                        _pawn.anim.CrossFade(AniManager.ins.states[aniName], 0.005f, 1);
                    }
                    if(_pawn.pView.isMine) {
                        yield return new WaitForSeconds(delay);

                        float angFactor0 = shotCnt - 1;
                        float angGap = (angFactor0 != 0) ? spread / angFactor0 : 0;
                        for(int i = 0; i < shotCnt; i++) {
                            float ang0 = ang + spread * 0.5f - angGap * i;
                            // Sends the registered shot index, the launch point, its rotation
                            // turned by ang0 around Z, power, rotated knockback, speed and gravity
                            // factor. PhotonTargets.All includes the sender.
                            _pawn.pView.RPC("Rpc_throwMain", PhotonTargets.All, 
                                idx, _pawn.launchPoint.position, _pawn.launchPoint.rotation * Quaternion.Euler(0,0,ang0),
                                power.i, _pawn.tr.rotation * knockBackForce * knockBack.i, speed, gravityFactor);
                            yield return new WaitForSeconds(shotInterval);
                        }
                    }
                }
            }
            /// <summary>
            /// Hold action. A press raises defense to 100 and slows movement to a quarter; a
            /// release restores both. It only receives releases when its skill has isUseToggleOn
            /// false.
            /// </summary>
            public class Guard : Action {
                float initDefense;
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    yield return new WaitForSeconds(delay);
                    // A press in the air is dropped, but a release is still handled, restoring the
                    // initDefense saved at the last grounded press.
                    if(_isOn && !_pawn.isOnGround) { yield break; }//지상에서만 가능

                    if(_isOn) {
                        initDefense = _pawn.defense.c;
                        _pawn.anim.SetInteger(AnimParam.type, (int)AnimParam.Type2.GuardOn);
                        _pawn.speedFactor = 0.25f;
                        // Defense 100 makes the factor in Rpc_onHit 0, so hits deal no damage and
                        // their force is scaled to zero.
                        _pawn.defense.c = 100;
                    }
                    else {
                        _pawn.anim.SetInteger(AnimParam.type, (int)AnimParam.Type2.None);
                        _pawn.speedFactor = 1;
                        // A release with no earlier press writes the field's default of 0.
                        _pawn.defense.c = initDefense;
                        
                    }
                    _pawn.anim.SetTrigger(AnimParam.checkType);

                }
            }
            /// <summary>
            /// Applies a fresh copy of the configured buff to the caster for duration seconds, with
            /// an effect shown above the pawn until the buff is cancelled.
            /// </summary>
            public class CastBuff : Action {
                [SerializeField]
                int buffLv;
                [SerializeField]
                float duration = 3;
                [SerializeField]
                BuffType buffType;
                [SerializeField]
                SpriteEffect effectOnLaunch;

                GameManager_2dPlatformer m;

                public override void Init(Skill _skill, PawnSimple2D _pawn) {
                    base.Init(_skill, _pawn);

                    m = (GameManager_2dPlatformer)GameManager.ins;

                    Buff bf = BuffManager.ins.buffRs[buffType].buff;

                    if(effectOnLaunch) {
                        effectOnLaunch = GameObject.Instantiate(effectOnLaunch);
                        JMethod.AttachTo(effectOnLaunch.gameObject, _pawn.tr, new Vector3(0, 0.8f, 0), Vector3.zero, Vector3.one);
                    }
                }

                /// <summary>
                /// Runs on every client, since ToggleUse starts it everywhere. The buff is cloned
                /// so each cast keeps its own state, and Apply gets null as the source, unlike
                /// Rpc_addBuff. The effect is started with a long duration and switched off
                /// explicitly after Cancle.
                /// </summary>
                public override IEnumerator IEnum_act(Skill _skill, PawnSimple2D _pawn, bool _isOn, Vector3 _launchPos) {
                    if(!_isOn) { yield break; }

                    yield return new WaitForSeconds(delay);
                    if(effectOnLaunch) {
                        effectOnLaunch.Activate(9999);
                    }
                    _pawn.anim.CrossFade(aniName, 0.01f, 1);
                    BuffR buffR = BuffManager.ins.buffRs[buffType];
                    Buff buff = (Buff)buffR.buff.Clone();
                    buff.Apply(null, _pawn, buffR, buffLv);
                    yield return new WaitForSeconds(duration);
                    buff.Cancle();
        
                    if(effectOnLaunch) {
                        effectOnLaunch.Deactivate();
                    }
                }
            }
        }
    }

    public int idx;
    public List<Skill> skills;
    [HideInInspector]
    public Rigidbody2D rg2d;
    /// <summary>
    /// Multiplier on speed.c for ground and air movement. Guard sets it to 0.25 and back to 1.
    /// </summary>
    float speedFactor = 1;

    Transform launchPoint;

    Transform platformTr;
    
    /// <summary>
    /// Shot prefabs registered by Range.Init. Rpc_throwMain looks them up by index, so the
    /// registration order must match on all clients.
    /// </summary>
    List<Shot> shotPs = new List<Shot>();


    Platform2D platform;
    Ladder2D ladder;
    bool isOnLadder;
    bool isOnGround;
    bool isStaminaExhausted;
    int jumpCnt = 0;
    /// <summary>
    /// Value sent to the animator and the network: 0.0025 after landing and 10 once airborne.
    /// OnLadderEnter compares it with 0.03 to tell the two states apart.
    /// </summary>
    float posY;
    /// <summary>
    /// Time in ground contact that has not yet counted as a landing. Reaching 0.5 s forces a
    /// landing even with no downward speed.
    /// </summary>
    float t_onGround;
    /// <summary>
    /// Set to 5 by Jump and counted down every physics step. If the pawn leaves the ground with it
    /// already below zero, it walked off an edge.
    /// </summary>
    float t_Jump;
    /// <summary>
    /// Seconds during which FixedUpdate skips movement, facing, animation and regeneration, and
    /// ToggleBtnSlotItem refuses skills. It is set by Transfer, wall jumps and knockback, and
    /// cleared on landing and in Spawn.
    /// </summary>
    [HideInInspector]
    public float t_NoControl;
    /// <summary>
    /// Exhaustion countdown; stamina regeneration waits until it drops below zero.
    /// </summary>
    float t_stamina;

    StatS hpRegen, staminaRegen, speed, defense, mass;

    Collider2D[] cols;

    SpriteRenderer[] sprs;
    Coroutine blinkCor;
    TrailRenderer trail;

    GameManager_2dPlatformer m;

    Vector2 move;
    /// <summary>
    /// Layer chosen by the last UpdateLayer, restored after a blink ends.
    /// </summary>
    int layer;

    Vector3 pos;
    Quaternion rot;
    int type;
    float moveX;
    /// <summary>
    /// Interpolation progress for remote copies: reset to 0 on each received packet and raised by
    /// 0.15 each physics step.
    /// </summary>
    float fraction;
    /// <summary>
    /// latestCorrectPos is the last received position and onUpdatePos is where the pawn stood when
    /// that packet arrived. FixedUpdate lerps between the two.
    /// </summary>
    Vector3 latestCorrectPos;
    Vector3 onUpdatePos;

    /// <summary>
    /// Caches components from the children. The trail stays hidden until a Transfer with
    /// isShowTrail turns it on. launchPoint is the child named LaunchPoint, used as the shot origin
    /// and the melee effect anchor.
    /// </summary>
    protected override void Awake() {
        base.Awake();

        rg2d = GetComponent<Rigidbody2D>(); 
        m = (GameManager_2dPlatformer)GameManager.ins;
        sprs = GetComponentsInChildren<SpriteRenderer>();
        cols = GetComponentsInChildren<Collider2D>();
        trail = GetComponentInChildren<TrailRenderer>();

        launchPoint = tr.FindChild("LaunchPoint");

        if(trail) {
            trail.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Builds the stat list first, because everything after it looks stats up in s.statSs. A pawn
    /// without an owner becomes a static display object. An owned pawn reads its faction, binds
    /// stat entries, initializes its skills, then splits into local and remote setup.
    /// </summary>
    protected override void Start() {
        //사전에 정의한 StatR를 인스퍼터 & 스킬을 통해 StatS에 추가(카드적용 이전 최종종합)
        if(statRs != null) {
            s.statSs = new List<StatS>();
            s.statSs = StatStatic.UpdateStatSs(s.statSs, statRs);
        }

        if(pView.owner == null) {//주인(PhotonPlayer)이 없다면 --> 슬롯 아이템 등의 경우
            // Kinematic, disabled and trigger-only, so it neither moves nor collides. Its sprites
            // move to the UI sorting layer, 300 orders higher.
            rg2d.bodyType = RigidbodyType2D.Kinematic;
            enabled = false;
            anim.SetLayerWeight(2, 0.0f);

            for(int i = 0; i < sprs.Length; i++) {
                sprs[i].sortingLayerName = "UI";
                sprs[i].sortingOrder += 300;
            }
            for(int i=0; i<cols.Length; i++) {
                cols[i].isTrigger = true;
                cols[i].gameObject.layer = 12;
            }
        }
        else {
            GetComponent<UiMarkController>().displayedName = pView.owner.NickName;
            isLocal = IsLocal();

            // The first instantiation argument must be the faction. It also becomes the object's
            // tag.
            faction = (Faction)pView.instantiationData[0];
            tag = faction.ToString();

            hp = StatStatic.Get(s.statSs, StatType.Hp);
            stamina = StatStatic.Get(s.statSs, StatType.Stamina);
            hpRegen = StatStatic.Get(s.statSs, StatType.HpRegen);
            staminaRegen = StatStatic.Get(s.statSs, StatType.StaminaRegen);
            speed = StatStatic.Get(s.statSs, StatType.Speed);
            defense = StatStatic.Get(s.statSs, StatType.Defense);
            mass = StatStatic.Get(s.statSs, StatType.Mass);

            // Skills are initialized on every client, not only the owner, because Rpc_useSkill
            // runs them everywhere.
            for(int i=0; i<skills.Count; i++) {
                skills[i].Init(this);
            }
            

            // Only the local pawn takes input and runs Spawn, which also broadcasts the spawn
            // blink. Remote copies just get their layer and a dynamic body without continuous
            // collision.
            if(isLocal) {
                name = "local";
                localInput = GameManager.ins.GetComponent<LocalInput>();
                localInput.Activate(this, true);
                UiMarkManager.ins.OnLocalCtrlSpawned(Camera.main, 10 );
                rg2d.collisionDetectionMode = CollisionDetectionMode2D.Continuous;

                Spawn(tr.position, tr.rotation);
            }
            else {
                UpdateLayer();
                rg2d.bodyType = RigidbodyType2D.Dynamic;
                rg2d.collisionDetectionMode = CollisionDetectionMode2D.None;
            }
        }
    }


    //최초 생성 또는 리스폰
    public override void Spawn(Vector3 _pos, Quaternion _rot) {
        // Re-applies the layer, which death had moved to 12. The pawn then loses its control lock
        // and motion, moves to the given pose, and refills hp and stamina (m from r.i, c to m).
        // Finally it re-enables input and sends a 5 s blink, during which Rpc_onHit ignores hits.
        UpdateLayer();

        t_NoControl = 0;
        rg2d.velocity = Vector2.zero;
        rg2d.angularVelocity = 0; rg2d.freezeRotation = true;
        tr.position = _pos; tr.rotation = _rot;

        hp.m = hp.r.i;
        hp.c = hp.m;
        stamina.m = stamina.r.i;
        stamina.c = stamina.m;

        // localInput is only assigned for the local pawn, so Spawn must only be called on it.
        localInput.enabled = true;
        enabled = true;
        
        pView.RPC("Rpc_blink", PhotonTargets.All, 5.0f);
    }
    /// <summary>
    /// In DeathMatch every client puts its own pawn on 8 and all others on 9, so Melee's layer-9
    /// mask hits every other pawn. In other modes the layer follows faction and is the same on all
    /// clients.
    /// </summary>
    void UpdateLayer() {
        switch(Stage.ins.mode) {
            case Stage.Mode.DeathMatch:
                if(isLocal) {
                    gameObject.layer = 8;
                }
                else {
                    gameObject.layer = 9;
                }
                break;
            default:
                switch(faction) {
                    case Faction.Alliance:
                        gameObject.layer = 8;
                        break;
                    case Faction.Resistance:
                        gameObject.layer = 9;
                        break;
                }
                break;
        }

        layer = gameObject.layer;
    }
        
    void FixedUpdate() {
        //MonoBehaviour.FixedUpdate() : 유니티에서 제공되는 Physics Time과 상관된 함수

        
        if(pView.isMine) {
            // Ground probe: a circle of radius 0.1 cast from 0.5 above the pivot, down 0.503
            // against layer mask 1, reaching just past the pivot.
            RaycastHit2D bottomHit = Physics2D.CircleCast(tr.position + Vector3.up * 0.5f, 0.1f, Vector3.down, 0.503f, 1);
            if(bottomHit.collider != null) {
                t_onGround += Time.fixedDeltaTime;
                if(!isOnGround) {
                    // A landing counts only when falling faster than 1 unit/s or after 0.5 s of
                    // contact, so touching a ledge on the way up does not count. Landing resets
                    // the jump state and stores the Platform2D under the feet, if there is one.
                    if(rg2d.velocity.y < -1 || t_onGround > 0.5f) {//착지
                        posY = 0.0025f;
                        t_onGround = 0; t_Jump = 0; t_NoControl  = 0; jumpCnt = 0;
                        platform = bottomHit.collider.GetComponent<Platform2D>();
                        isOnGround = true;
                        AudioSource.PlayClipAtPoint(m.sound.land, tr.position);
                        PoolManager.ins.GetObjectFromPool(m.ptc.land, tr.position, Quaternion.Euler(-90,0,0));
                    }
                }
            }
            else {
                if(isOnGround) {//추락
                    isOnGround = false;
                    platform = null;
                    posY = 10f;
                    // t_Jump below zero means no jump in the last 5 s, so this is a walk-off and
                    // jumpCnt 1 leaves one air jump. After a real jump jumpCnt keeps its value.
                    if(t_Jump < 0f) {
                        jumpCnt = 1;
                    }
                }
            }
            t_Jump -= Time.fixedDeltaTime;
            t_NoControl -= Time.fixedDeltaTime;

            // While control is locked, everything below pauses: movement, facing, animator values,
            // hp regen and the stamina timer.
            if(t_NoControl > 0) { return; }

            // Ladder rules: at or below the bottom point, pushing up climbs at 5, pushing down
            // leaves the ladder, and no vertical input walks at 5. At or above the top, pushing
            // down climbs and anything else walks. In between, vertical input climbs and
            // horizontal speed is cut to 1.
            if(ladder != null) {
                if(tr.position.y <= ladder.downPoint.position.y) {
                    if(move.y > 0.1f){
                        rg2d.velocity = new Vector2(move.x * 1, move.y * 5);
                    }
                    else if(move.y < -0.1f) {
                        OnLadderExit(ladder);
                    }
                    else {
                        rg2d.velocity = new Vector2(move.x * 5, rg2d.velocity.y);
                    }
                }
                else if(tr.position.y >= ladder.upPoint.position.y) {
                    if(move.y < -0.1f) {
                        rg2d.velocity = new Vector2(move.x * 1, move.y * 5);
                    }
                    else {
                        rg2d.velocity = new Vector2(move.x * 5, rg2d.velocity.y);
                    }
                }
                else {
                    rg2d.velocity = new Vector2(move.x * 1, move.y * 5);
                }
            }
            else if(!isOnGround) {
                // In the air, horizontal velocity is set only while move input is held; otherwise
                // the current velocity is left alone.
                if(localInput.curInput.isMoveInputOn) {
                    rg2d.velocity = new Vector2(move.x * speed.c * speedFactor, rg2d.velocity.y);
                }
            }
            else {
                // On a Platform2D the body is shifted by position instead of having its velocity
                // set.
                if(platform != null) {
                    rg2d.position += new Vector2(move.x * speed.c * speedFactor * Time.fixedDeltaTime, 0);
                }
                else {
                    rg2d.velocity = new Vector2(move.x * speed.c * speedFactor, rg2d.velocity.y);
                }
            }

            // A 0.05 dead zone keeps the last facing. Facing left is a 180° Y rotation, so
            // tr.right serves as forward elsewhere.
            if(move.x > 0.05f) {
                tr.rotation = Quaternion.Euler(new Vector3(0 , 0, 0));
            }
            else if(move.x < -0.05f) {
                tr.rotation = Quaternion.Euler(new Vector3(0 , 180, 0));
            }

            anim.SetFloat(AnimParam.moveX, Mathf.Abs(move.x));
            anim.SetFloat(AnimParam.posY, posY);

            //hp, stamina 처리
            hp.c += hpRegen.c * Time.fixedDeltaTime;
            // Hp regenerates on every unlocked step and is capped at m.
            hp.c = Mathf.Min(hp.c, hp.m);
            
            // Stamina trace: when c reaches 0 or below, a 3 s timer starts and regen stops. When
            // the timer passes zero, c is set to 0 and regen resumes, capped at m. For example, c
            // at −10 starts recovering from 0, not −10, after 3 s.
            if(stamina.c <= 0 && !isStaminaExhausted) {
                t_stamina = 3f;
                isStaminaExhausted = true;
            }

            t_stamina -= Time.fixedDeltaTime;
            if(t_stamina < 0) {
                if(isStaminaExhausted) {
                    isStaminaExhausted = false;
                    stamina.c = 0;
                }
                stamina.c += staminaRegen.c * Time.fixedDeltaTime;
            }
            stamina.c = Mathf.Min(stamina.c, stamina.m);

        }
        else {//상대플레이어일때
            // Vector3.Lerp clamps at 1, so the remote copy reaches the received position after 7
            // steps (0.15 × 7 = 1.05) and waits there for the next packet.
            fraction += 0.15f;
            tr.position = Vector3.Lerp(onUpdatePos, latestCorrectPos, fraction);
        }
        
    }
    /// <summary>
    /// Only stores the move vector, which FixedUpdate applies. _look and _deltaT are not used.
    /// </summary>
    public override void ApplyInput(Vector2 _move, Vector2 _look, float _deltaT) {
        move = _move;
    }

    protected override void UpdateSlots() {
    }

    public override void UseSlotItem(SlotItem _si, SlotItemS _siS = null) {
        //슬롯버튼을 통해 발동됨
        //이펙트와 UI만 담당
    }
    /// <summary>
    /// Refused while t_NoControl is positive. _optIdx, not _idx, is the skill index, and the launch
    /// point captured on the sender is passed to all clients.
    /// </summary>
    public override SlotItem ToggleBtnSlotItem(int _idx, bool _isOn, Actor _targetActor = null, int _optIdx = 0) {
        //버튼(스킬)용
        if(t_NoControl > 0) { return null; }
        pView.RPC("Rpc_useSkill", PhotonTargets.All, _optIdx, _isOn, launchPoint.position);
        return null;
    }

    /// <summary>
    /// Runs on the client that detected the hit; for Melee, that is the attacker's owner. It shows
    /// the hit mark when the attacker is local and forwards the damage only to the victim's owner,
    /// the one client that applies it.
    /// </summary>
    public override void OnHit(DmgInfo _d) {
        if(_d.from.isLocal) {
            uiMark.OnHit();
        }
        pView.RPC("Rpc_onHit", pView.owner, _d.from.pView.owner, _d.dmg, _d.force, (int)_d.buffType, _d.buffLv);
    }
    /// <summary>
    /// Broadcasts the death so every client updates kills and chat, and the victim's owner handles
    /// the respawn.
    /// </summary>
    public override void OnDie(Die.Type _type, PhotonPlayer _killer, Vector3 _force) {
        pView.RPC("Rpc_onDie", PhotonTargets.All, (int)_type, _killer, _force);
    }
    public override void Jump() {
        //좌우벽에 닿았을 시
        //AddForce를 사용해보고 싶었는데 잘 안되서 velocity를 사용함.
        //기본적으로 AddForce는  velocity에 영향을 받음. 0부터 시작하는게 아니라 기존 velocity 다음에 반영됨
        if(Physics2D.Raycast(tr.position + Vector3.up * 0.3f, tr.right, 0.3f, 1).collider && !isOnGround) {
            // Wall jump: triggered in the air with a wall within 0.3 ahead (mask 1). It turns the
            // pawn around, launches it away at (5, 9), locks control for 0.7 s and sets jumpCnt to
            // 2, so no more jumps until landing.
            jumpCnt = 2;
            t_NoControl = 0.7f;
            tr.right = -tr.right;
            rg2d.velocity = new Vector2(tr.right.x * 5f, 9f);

            pView.RPC("Rpc_crossFadeAni", PhotonTargets.All, 
                AniManager.ins.states["Humanoid_Roll"], 0.01f, 0, 0f);

            AudioSource.PlayClipAtPoint(m.sound.jump, tr.position);
        }
        else if(jumpCnt >= 2) {
            return;
        }
        else {
            // t_Jump 5 marks that the pawn left the ground by jumping, which FixedUpdate checks
            // before granting the walk-off jump.
            t_Jump = 5f;
            jumpCnt += 1;

            if(jumpCnt >= 2) {//이단점프일때 (jumpCnt = 1)
                pView.RPC("Rpc_crossFadeAni", PhotonTargets.All,
                AniManager.ins.states["Humanoid_Roll"], 0.01f, 0, 0f);

                AudioSource.PlayClipAtPoint(m.sound.jump, tr.position);
            }
            else {
                AudioSource.PlayClipAtPoint(m.sound.jump, tr.position);
            }

            // Jumping drops the ladder reference. Vertical speed is set to 9 and horizontal speed
            // is kept.
            ladder = null;
            rg2d.velocity = new Vector2(rg2d.velocity.x, 9f);
        }

    }
    
    void OnLadderEnter(Ladder2D _ladder) {
        //사다리에 올라가려면 키보드 입력이 필요하지만, 내려갈 때는 경계선 도달로 충분해야하지
        if(posY > 0.03f && move.y < 0.3f) {
            return;
        }

        // Colliders become triggers and gravity is removed, so the pawn passes through platforms
        // and hangs in place while on the ladder.
        for(int i=0; i<cols.Length; i++) {
            cols[i].isTrigger = true;
        }
        rg2d.gravityScale = 0;
        ladder = _ladder;
    }
    /// <summary>
    /// Restores solid colliders and sets gravity to 2, a fixed value rather than a saved one.
    /// </summary>
    void OnLadderExit(Ladder2D _ladder) {
        for(int i=0; i<cols.Length; i++) {
            cols[i].isTrigger = false;
        }
        rg2d.gravityScale = 2f;
        ladder = null;
    }

    public void SetColor(Color _c) {
        for(int i = 0; i < sprs.Length; i++) {
            sprs[i].color = _c;
        }
    }
    /// <summary>
    /// Each cycle shows _c for 0.1 s, then white for 0.1 s, and takes 0.2 off _duration, so 5 s
    /// gives 25 cycles and 1 s gives 5. The pawn stays on layer 13 throughout, then returns to the
    /// cached layer. Clearing blinkCor ends the immunity that Rpc_onHit checks.
    /// </summary>
    IEnumerator IEnum_blink(float _duration, Color _c) {
        gameObject.layer = 13;
        while(_duration > 0f) {
            SetColor(_c);
            yield return new WaitForSeconds(0.2f * 0.5f);
            _duration -= 0.2f;
            SetColor(new Color(1,1,1,1));
            yield return new WaitForSeconds(0.2f * 0.5f);
        }
        gameObject.layer = layer;
        blinkCor = null;
    }

    #region photonStream사용
    /// <summary>
    /// Writer and reader must serialize the same fields in the same order: hp.c, position,
    /// rotation, animator type, moveX and posY. The owner copies animator parameters into fields
    /// before writing. Remote copies apply rotation and animator values at once and restart
    /// interpolation from their current position toward the received one.
    /// </summary>
    public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info) {
        if(stream.isWriting) {
            pos = tr.position;
            rot = tr.rotation;
            type = anim.GetInteger(AnimParam.type);
            moveX = anim.GetFloat(AnimParam.moveX);
            posY = anim.GetFloat(AnimParam.posY);


            stream.Serialize(ref hp.c);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref posY);
        }
        else {
            // hp.c is overwritten on remote copies, so their hp follows the owner's.
            stream.Serialize(ref hp.c);
            stream.Serialize(ref pos);
            stream.Serialize(ref rot);
            stream.Serialize(ref type);
            stream.Serialize(ref moveX);
            stream.Serialize(ref posY);

            latestCorrectPos = pos;
            onUpdatePos = tr.position;
            tr.rotation = rot;
            anim.SetInteger(AnimParam.type, type);
            anim.SetFloat(AnimParam.moveX, moveX);
            anim.SetFloat(AnimParam.posY, posY);

            fraction = 0f;
        }

    }
    #endregion

    #region RPC
    /// <summary>
    /// 개별기능
    /// </summary>
    #region 개별기능

    [PunRPC]
    void Rpc_setLayer(int _layer) {
        gameObject.layer = _layer;
    }
    [PunRPC]
    void Rpc_blink(float _duration) {
        if(blinkCor != null) {//이미 다른 피격 후 무적상태일 때
            StopCoroutine(blinkCor);
            blinkCor = null;
        }

        // A new blink replaces any running one, so immunity lasts _duration from the latest call.
        // The faded white is applied on every client.
        blinkCor = StartCoroutine(IEnum_blink(_duration, new Color(1f, 1f, 1f, 0.1f)));
    }


    #endregion

    [PunRPC]
    void Rpc_addBuff(PhotonPlayer _from, int _buffType, int _buffLv) {
        // Runs on every client. The template in BuffManager is cloned so each application keeps
        // its own state, with _from as the source.
        BuffType buffType = (BuffType)_buffType;
        BuffR buffR = BuffManager.ins.buffRs[buffType];
        //변수만 비우고 이 개체가 모든 기능 담당
        Buff buff = (Buff)buffR.buff.Clone();
        buff.Apply(_from, this, buffR, _buffLv);
    }

    [PunRPC]
    void Rpc_useSkill(int _idx, bool _isOn, Vector3 _launchPos) {
        // The index must be valid in skills on every client, which holds while all clients share
        // the same skills list.
        skills[_idx].ToggleUse(this, _isOn, _launchPos);
    }
    [PunRPC]
    void Rpc_onHit(PhotonPlayer _attacker, float _dmg, Vector3 _force, int _buffType, int _buffLv) {
        //이상한 짓 한게 아닌지 검사
        if(!pView.isMine) { return; }
        if(hp.c <= 0) { return; }//이미 다수의 타격에 의해 죽음(while)

        if(blinkCor != null) { return; }//무적상태일시 아무것도 안함

        //행동
        float defFactor = (100 - defense.c) / 100f;
        // Defense trace: defense 20 gives (100 − 20)/100 = 0.8, so 50 damage becomes 40 and the
        // force shrinks by the same factor. Defense 100 gives a factor of 0.
        _dmg *= defFactor;
        _force *= defFactor;

        // A factor of 0 or less deals no damage. Knockback still applies if any force remains,
        // locking control for 1 s. At exactly 100 the force is zero too, so nothing happens.
        if(defFactor <= 0) {
            if(_force.magnitude > 0) {
                t_NoControl = 1f;
                t_onGround = 0;
                isOnGround = false;
                rg2d.velocity = _force / mass.c;
            }
            return;
        }

        // Camera shake and the red overlay happen only on the local player's own pawn.
        if(isLocal) {
            CamEffect.ins.DoHitShake(15f, 0.1f, 0.8f);
            UiControl.ins.ApplyBuffEffect(new Color(1,0,0,0.5f), 0.5f);
        }
        
        hp.c -= _dmg;

        // The buff is broadcast so all clients apply it, with the attacker as the source.
        if(_buffType != (int)BuffType.None) {
            pView.RPC("Rpc_addBuff", PhotonTargets.All, _attacker, _buffType, _buffLv);
        }

        // A surviving hit with force locks control for 3 s and sets velocity to force / mass.c.
        // Every surviving hit also starts a 1 s blink, during which further hits are ignored.
        if(hp.c > 0) {
            if(_force.magnitude > 0) {
                t_NoControl = 3f;
                t_onGround = 0;
                isOnGround = false;
                rg2d.velocity = _force / mass.c;
            }
            //피격 시 무적타임이 필요하면 함(트랩 등)
            pView.RPC("Rpc_blink", PhotonTargets.All, 1f);
        }
        else {
            // A killing blow goes through OnDie, which broadcasts Rpc_onDie.
            OnDie(Die.Type.OnAttacked, _attacker, _force);
        }
    }



    [PunRPC]
    void Rpc_onDie(int _dieType, PhotonPlayer _killer, Vector3 _force) {
        //킬^데스처리 및 리스폰
        if(_killer == PhotonNetwork.player) {
            s.kills += 1;
            User.ins.csd.kills += 1;
            User.ins.csd.gold += 3;
            User.ins.SaveCsd();
            _killer.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "kills", (int)_killer.CustomProperties["kills"] + 1 } });
        }

        // Only the victim's own client disables control and sends the body spinning with an upward
        // push of 5 plus a tenth of the hit force. It then records the death and, after a 2 s
        // countdown, respawns at the faction's spawn root through Spawn.
        if(isLocal) {
            enabled = false;
            localInput.enabled = false;
            gameObject.layer = 12;//충돌 방지
            rg2d.freezeRotation = false;//넘어지게
            rg2d.velocity = _force * 0.1f + Vector3.up*5;
            rg2d.angularVelocity = 1000f;

            App.ins.ShowFullScreenAd(0.3f, 0.3f);

            s.deaths += 1;
            User.ins.csd.deaths += 1;
            User.ins.SaveCsd();
            pView.owner.SetCustomProperties(new ExitGames.Client.Photon.Hashtable() { { "deaths", (int)pView.owner.CustomProperties["deaths"] + 1 } });
            GameManager.ins.localCtrl = null;

            Jui.ins.ShowCountDown(JLang.Get("Respawn in", "곧 리스폰됩니다."), 2.0f, ()=>{
                Transform sRoot = Stage.ins.GetSpawnRoot(faction);
                Spawn(sRoot.position, sRoot.rotation);
                GameManager.ins.localCtrl = this;
            });
        }

        // Every client posts the death notice. A null killer uses the message form without a
        // killer name.
        if(_killer == null) {
            ChatManager.ins.AddMsg("", Die.GetChatMsg((Die.Type)_dieType, pView.owner.NickName), ChatType.Notice);
        }
        else {
            ChatManager.ins.AddMsg("", Die.GetChatMsg((Die.Type)_dieType, pView.owner.NickName, _killer.NickName), ChatType.Notice);
        }
        
    }

    /// <summary>
    /// Runs on all clients. _idx indexes shotPs as registered by Range.Init, and the pooled shot
    /// receives damage info with this pawn as the source.
    /// </summary>
    [PunRPC]
    void Rpc_throwMain(int _idx, Vector3 _pos, Quaternion _rot, float _dmg, Vector3 _force, float _speed, float _gFactor) {
        //샷이 발사됨
        Shot sP = shotPs[_idx];
        Shot shot = PoolManager.ins.GetShot(sP, _pos, _rot);
        shot.Init(new DmgInfo() { prefab=sP, from = this, dmg = _dmg, force = _force, speed = _speed, gFactor = _gFactor });
        
    }

    /// <summary>
    /// Lets one client play an animation state by hash on every copy; Jump uses it for the roll.
    /// </summary>
    [PunRPC]
    void Rpc_crossFadeAni(int _hash, float _transition, int _layer, float _nTime) {
        anim.CrossFade(_hash, _transition, _layer, _nTime);
    }
    
    #endregion
}
