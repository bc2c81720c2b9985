/*
 * Runs a human pawn's held weapon. It attaches the first-person or third-person model when the
 * weapon is equipped to a button. It turns button presses and releases into per-type actions in
 * Use. Firing, reloading, melee sweeps and grenade throws run as coroutines. Update runs only on
 * the owning client and blends the first-person model toward a reload, sprint, zoom or normal
 * pose, with recoil driven by recoilT, which each shot resets to 0. Shots are broadcast as Photon
 * RPCs so every client spawns the pooled projectiles. human is assigned in InitInstance, and the
 * update, equip and Use paths all read it.
 */
using Photon;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using RootMotion.FinalIK;
using RootMotion.Demos;
using FullInspector;
using PathologicalGames;
using System.Linq;

public class WeaponHuman : WeaponBase
{
	
	[InspectorHeader("WeaponHuman")]
	[InspectorDivider]
	[InspectorMargin(10)]
	public Transform fpsWeapon;
	public Transform tpsWeapon;
	
	[SerializeField]
	Transform handLikRoot;
	[SerializeField]
	Transform handRikRoot;
	
	[SerializeField]
	Transform fireRoot;
	
	[SerializeField]
	ParticleSystem muzzlePtc;
	
	public bool isMelee;
	
	[SerializeField]
	Shot overridePShot;
	
	/// <summary>
	/// offensePoint is sent with melee hits and scaled by 1.5 on hits from behind.
	/// </summary>
	public float offensePoint,defensePoint;
	bool _isOndefense;
	
	/// <summary>
	/// The setter also shows or hides the pawn's shield collider, so human must already be
	/// assigned.
	/// </summary>
	public bool isOnDefense{
		get{
			return _isOndefense;
		}
		set{
			_isOndefense = value;
			human.shieldBoxCol.gameObject.SetActive (_isOndefense);
			
		}
	}
	
	#region Fps moderators
	[SerializeField][InspectorHideIf("isMelee")]
	bool forceShotTowardFireRoot;
	[SerializeField][InspectorHideIf("isMelee")]
	bool hasScope;
	[SerializeField][InspectorHideIf("isMelee")]
	AnimationCurve recoilCurve;
	
	
	#region Melee moderators =====
	[SerializeField]
	[InspectorShowIf("isMelee")]
	Transform origin;
	[SerializeField]
	[InspectorShowIf("isMelee")]
	float length;
	[SerializeField]
	[InspectorShowIf("isMelee")]
	Transform p_hit;
	
	#endregion
	


	#endregion
	
	#region Fps transform editor
	[SerializeField]
	bool showFpsTransformInfo;
	/// <summary>
	/// The four pose pairs below are the local targets Update blends toward; lPos_normal and
	/// lAng_normal are also the attach pose when equipping.
	/// </summary>
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lPos_normal;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lAng_normal;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lPos_zoom;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lAng_zoom;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lPos_sprint;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lAng_sprint;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lPos_reload;
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	Vector3 lAng_reload;

	
	[SerializeField][InspectorShowIf("showFpsTransformInfo")]
	SkinnedMeshRenderer[] skinRenderers;
	#endregion

	bool hasFpsMesh;
	bool isOnZoom;
	bool isOnReload;
	bool isOnMelee;
	bool isOnThrowing;
	
	[SerializeField]
	[InspectorHideIf("isMelee")]
	int bulletsPerShot = 1;
	[SerializeField]
	[InspectorHideIf("isMelee")]
	float reloadingDuration = 2.6f;
	[SerializeField]
	[InspectorHideIf("isMelee")]
	float fovOnZoom = 12f;

	[SerializeField][InspectorHideIf("isMelee")]
	float recoilPosFactor = 0.04f;
	[SerializeField][InspectorHideIf("isMelee")]
	float recoilAngFactor = 1f;
	[SerializeField][InspectorHideIf("isMelee")]
	float recoiSpeedFactor = 12f;

	/// <summary>
	/// Advanced by deltaTime * recoiSpeedFactor; at the default 12, a curve spanning 0 to 1 plays
	/// out in about 1/12 s.
	/// </summary>
	float recoilT = 1f;	

	Vector3 shotDir = Vector3.zero;
	bool canFire;
	float t;
	Shot shot;
	PawnHuman human;
	RaycastHit hit;
	Animator fpsAnim;
	/// <summary>
	/// Either crtRate.c or 1, rolled in Shot; the melee sweep reuses the last rolled value.
	/// </summary>
	float critcalRateVal;
	/// <summary>
	/// Running hand-attack coroutine; while set, releasing Hand is ignored, and pressing Hand stops
	/// it.
	/// </summary>
	Coroutine co;
	/// <summary>
	/// Id of the delayed call that resets the sync type, cancelled on the next Hand press.
	/// </summary>
	int ltId;

	protected override void Awake() {
		base.Awake ();
		if (fpsWeapon) {

			fpsAnim = fpsWeapon.GetComponentInChildren<Animator> ();
		}
		pView = GetComponentInParent<PhotonView> ();
		hasFpsMesh = fpsWeapon != null;

	}
	void Update() {
		UpdateFpsWeapon (Time.deltaTime);
		
	}
	/// <summary>
	/// Non-owners disable the animator and this component and stop here. Lerp with deltaTime * k is
	/// an exponential approach; at 60 fps the normal factor 5/60 moves about 8% of the remaining
	/// distance per frame. Priority is reload, then sprint, then zoom, then normal, and recoil
	/// offsets are added only in zoom and normal.
	/// </summary>
	void UpdateFpsWeapon(float _delT) {
		if (!pView.isMine) {
			if (fpsAnim) {
				fpsAnim.enabled = false;
			}
			enabled = false;
			return;
		}
		if (hasFpsMesh) {
			recoilT += _delT * recoiSpeedFactor;
			Vector3 _adjPos = new Vector3 (0, 0, -recoilCurve.Evaluate (recoilT) * recoilPosFactor);
			Quaternion _adjAng = Quaternion.Euler (-recoilCurve.Evaluate (recoilT) * recoilAngFactor, 0, 0);
			// Camera kick uses a fixed 0.6 factor rather than recoilAngFactor.
			human.localInput.currentCam.SetRecoil(Quaternion.Euler (-recoilCurve.Evaluate (recoilT) * 0.6f, 0.0f, 0.0f));
			
			if (isOnReload) {
				fpsWeapon.localPosition = Vector3.Lerp (fpsWeapon.localPosition, lPos_reload, _delT*10f);
				fpsWeapon.localRotation = Quaternion.Lerp (fpsWeapon.localRotation, Quaternion.Euler(lAng_reload), _delT*10f);
			} else if (human.isOnSprint) {
				fpsWeapon.localPosition = Vector3.Lerp (fpsWeapon.localPosition, lPos_sprint, _delT*7f );
				fpsWeapon.localRotation = Quaternion.Lerp (fpsWeapon.localRotation, Quaternion.Euler(lAng_sprint), _delT*7f);
			} else if (isOnZoom) {
				fpsWeapon.localPosition = Vector3.Lerp (fpsWeapon.localPosition, lPos_zoom, _delT*10f) + _adjPos;
				fpsWeapon.localRotation = Quaternion.Lerp (fpsWeapon.localRotation, Quaternion.Euler(lAng_zoom), _delT*10f) * _adjAng;
			} else {
				fpsWeapon.localPosition = Vector3.Lerp (fpsWeapon.localPosition, lPos_normal, _delT*5f) + _adjPos;
				fpsWeapon.localRotation = Quaternion.Lerp (fpsWeapon.localRotation, Quaternion.Euler(lAng_normal), _delT*5f) * _adjAng;
			}
		}

	}
	protected override void OnDestroy() {
		base.OnDestroy ();
		if (fpsWeapon) {
			Destroy (fpsWeapon.gameObject);
		}
		if (tpsWeapon) {
			Destroy (tpsWeapon.gameObject);
		}
	}
	/// <summary>
	/// The owner must be a PawnHuman, or the cast throws. The rigidbody is made kinematic with no
	/// gravity so physics does not move the held weapon, and the third-person collider is turned
	/// off.
	/// </summary>
	public override SlotItem InitInstance(Controllable _owner, SlotItemS _s) {
		base.InitInstance (_owner, _s);
		human = (PawnHuman)_owner;
		enabled = human.IsLocal ();

		recoilT = 1f;
		rg.useGravity = false;
		rg.isKinematic = true;
		if (tpsWeapon) {
			tpsWeapon.GetComponentInChildren<Collider> (true).enabled = false;
		}
		return this;
	}
	/// <summary>
	/// Registers this weapon on the button and stores the index in its data. On the local pawn it
	/// clears every active-skill slot and re-sockets this weapon's skills by position, so there
	/// must be at least as many active-skill slots as socketed entries.
	/// </summary>
	public override void OnAppliedAtBtn(Controllable _ctrl, int _btnIdx) {
		_ctrl.btnThings[_btnIdx] = this;
		ActorStatic.Get (s.datas, ActorData.Type.BtnIdx).val = _btnIdx;
		gameObject.SetActive (true);
		if (human.isLocal) {
			List<Slot> socketedSkills = human.slots.FindAll (x=>x.type == Slot.Type.ActiveSkill);
			for (int i = 0; i < socketedSkills.Count; i++) {
				if (socketedSkills [i].slotItem != null) {
					Destroy (socketedSkills [i].slotItem.gameObject);
					socketedSkills [i].slotItem = null;
				}
			}
			for (int i = 0; i < s.socketeds.Count; i++) {
				SlotItemS _s = human.s.skillSs.Find (x => x.path == s.socketeds [i]);
				if (_s != null) {
					_s.ins = null;

					socketedSkills [i].SetSlotItemInThisSlot (_s);
				}
			}
			UiShortCutManager.ins.UpdateAllShortcusts ();
			if (fpsWeapon) {
				for (int i = 0; i < skinRenderers.Length;i++) {
					skinRenderers [i].enabled = true;
				}
				fpsAnim.enabled = true;
				tpsWeapon.GetComponentInChildren<Collider> (true).enabled = false;
				// In first-person view the pawn's own body skins are hidden.
				human.body.ToggleSkins (false);

				if (fpsWeapon.parent != human.fpsMeshRoot) {
					fpsWeapon.gameObject.AttachTo (human.fpsMeshRoot, lPos_normal, lAng_normal, Vector3.one);

				}
				fpsWeapon.gameObject.SetActive (true);
				tpsWeapon.gameObject.SetActive (false);
			} else {
				// Body skins are shown after a 0.08 s delay.
				LeanTween.delayedCall (0.08f, ()=>{
					human.body.ToggleSkins(true);
				});

				if (tpsWeapon) {
					// Keeps the model's current local pose while moving it under the right-hand
					// equip root.
					Vector3 _lPos = tpsWeapon.localPosition;
					Vector3 _lAng = tpsWeapon.localEulerAngles;
					tpsWeapon.gameObject.AttachTo (human.body.handREquipRoot, _lPos, _lAng, Vector3.one);
					tpsWeapon.gameObject.SetActive (true);
				}
			}
		} else {
			// On remote clients the first-person model stays attached but its renderer is hidden,
			// and the body's hand IK is pointed at this weapon's hand roots.
			if (fpsWeapon) {
				fpsWeapon.GetComponentInChildren<SkinnedMeshRenderer> ().enabled = false;
				Vector3 _lPos = fpsWeapon.localPosition;
				Vector3 _lAng = fpsWeapon.localEulerAngles;
				fpsWeapon.gameObject.AttachTo (human.fpsMeshRoot, _lPos, _lAng, Vector3.one);

				human.body.Activate (handLikRoot, handRikRoot);



			} else if (tpsWeapon) { // handLikRoot는 fpsWpn에서만 사용하고 있음
				Vector3 _lPos = tpsWeapon.localPosition;
				Vector3 _lAng = tpsWeapon.localEulerAngles;
				tpsWeapon.gameObject.AttachTo (human.body.handREquipRoot, _lPos, _lAng, Vector3.one);
				tpsWeapon.gameObject.SetActive (true);
				enabled = true;
			}

		}

	}
	public override void OnClearedFromBtn(Controllable _ctrl, int _btnIdx) {
		base.OnClearedFromBtn (_ctrl, _btnIdx);
		
		gameObject.SetActive (false);
		
		PawnHuman _human = (PawnHuman)_ctrl;
		if (fpsWeapon) {
			fpsWeapon.gameObject.SetActive (false);
		}
		if (tpsWeapon) {
			tpsWeapon.gameObject.SetActive (false);
		}
	}
	/// <summary>
	/// _isOn true is a press and false is a release; _idx 0 is the primary action and 1 the
	/// secondary (defense or reload). Always returns this.
	/// </summary>
	public override SlotItem Use(Controllable _ctrl, bool _isOn, Actor _to = null, int _idx = 0) {
	
		if (_isOn) {
			switch (type) {

			case Type.Hand: {
				if (co != null) {
					
					StopCoroutine(co);
					co = null;
				}
				// Grounded check: sync type 1 is sent only when low and not rising; the release
				// later sends 0.
				if (human.posY < 0.1f && human.anim.GetFloat (AnimParam.tJump) < 0) {
					human.pView.RPC ("Rpc_syncType", PhotonTargets.All, 1);
				}
				// Cancels a pending reset from an earlier release so it cannot switch the type
				// back during this press.
				LeanTween.cancel(ltId);
				if (_idx == 0) {

					s.owner.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_ready", 0.15f, 1);
				} else {
					s.owner.pView.RPC("Rpc_animCrossFade", PhotonTargets.All, "punch001_defense", 0.15f, 1);
					isOnDefense = true;
				}
				break;
			}
			case Type.FpsMelee: {
				recoilT = 0f;
				fpsAnim.CrossFade("Fire", 0.02f, 0);
				break;
			}
			case Type.ManualRifle: {
				if (isOnReload) {
					return this;
				}
				if (ammoInMag != null) { // reload 중간에 아이템을 착용해제할때 null이 들어와서 에러뜨는걸 방지함
					if (_idx == 0) {
						// With ammo, a press only aims and the release fires; an empty magazine or
						// _idx 1 starts a reload instead.
						if (ammoInMag.val > 0.0f) {
							canFire = true;
							isOnZoom = true;
							human.isOnAim = true;
							human.isOnSprint = false;
							if (human.isLocal) {
								if (hasScope) {
									CrossHair.ins.ToggleScope(true);
									for (int i = 0; i < skinRenderers.Length; i++) {
										skinRenderers [i].enabled = false;
									}
								}
								_ctrl.localInput.currentCam.SetFov(fovOnZoom);
							}
						} else {
							// Started by name so the name-based StopCoroutine calls can find these
							// coroutines; Unity's string StopCoroutine only stops coroutines
							// started by string.
							base.StartCoroutine ("IEnm_reload");
						}
					} else if (_idx == 1) {
						base.StartCoroutine ("IEnm_reload");
					}
				} else {
					canFire = false;
					if (_ctrl.isLocal)
						Jui.ins.ShowToast (Jui.Type.Error, "탄약이 없습니다.", 2f);
				}
				break;
			}
			case Type.AutomaticRifle:
				if (isOnReload) {
					return this;
				}
				if (ammoInMag != null) { // reload 중간에 아이템을 착용해제할때 null이 들어와서 에러뜨는걸 방지함
					if (ammoInMag.val > 0.0f) {
						canFire = true;
						isOnZoom = true;
						human.isOnAim = true;
						human.isOnSprint = false;
						// Firing begins on press and repeats until release or an empty magazine.
						base.StartCoroutine ("IEnum_automaticFire");
						_ctrl.localInput.currentCam.SetFov(fovOnZoom);
					} else {
						base.StartCoroutine ("IEnm_reload");
					}
				} else {
					canFire = false;
					if (_ctrl.isLocal)
						Jui.ins.ShowToast (Jui.Type.Error, "탄약이 없습니다.", 2f, true);
				}
				
				break;
			case Type.Melee: {
				
				if (_idx == 0) {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "melee001_ready", 0.15f, 1);
				} else {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "melee001_defence", 0.15f, 1);
					isOnDefense = true;
				}
				
				break;
			}
			case Type.Flash: {
				s.owner.anim.CrossFade("flash001_ready", 0.15f, 1);
				break;
			}
			case Type.Knife: {
				if (_idx == 0) {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "knife001_ready", 0.15f, 1);
				} else {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "knife001_defense", 0.15f, 1);
					isOnDefense = true;
				}
				
				break;
			}
			case Type.Grenade: {
				// A press is ignored during a throw or reload; the release starts the throw.
				if (isOnThrowing) {
					return this;
				}
				if (isOnReload) {
					return this;
				}
				if (fpsWeapon) {
					recoilT = 0f;
					fpsAnim.CrossFade("Fire", 0.02f, 0);
				} else {
					s.owner.anim.CrossFade("throw001_ready", 0.1f, 1);
				}
				
				break;
			}
			case Type.GroundInstall: {
				fpsAnim.CrossFade("Fire", 0.02f, 0);
				break;
			}
			}
		} else {
			switch (type) {
		
		
			// A release during a running hand attack is ignored. A primary release starts a
			// 0.1-radius, 1.5-unit sweep and resets the sync type after 0.3 s; a defense release
			// resets it at once.
			case Type.Hand: {
				if (co != null) {
					return this;
				}
				if (_idx == 0) { // 공격 손뗌
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "punch001_fire", 0.15f, 1);
					co = StartCoroutine (IEnum_meleeAttack (0.1f, 1.5f));
					ltId = LeanTween.delayedCall(gameObject, 0.3f, ()=>{
						human.pView.RPC ("Rpc_syncType", PhotonTargets.All, 0);
					}).uniqueId;
					
				} else { // 방어 손뗌
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "punch001_idle", 0.15f, 1);
					
					human.pView.RPC ("Rpc_syncType", PhotonTargets.All, 0);
					isOnDefense = false;
				}
				
				break;
			}
			case Type.ManualRifle: {
				// canFire is set only by a press that had ammo, so releasing after an empty press
				// fires nothing.
				if (!canFire) {
					return this;
				}
				if (_idx == 0) { // 공격 손뗌
					isOnZoom = false;
					human.isOnAim = false;
					// Shot spends the round first, so the ammo label shows the new count.
					Shot (_to);
					if (_ctrl.isLocal) {
						CrossHair.ins.txt_ammo.text = ammoInMag.val.ToString ();
						CrossHair.ins.Shot (100);
						_ctrl.localInput.currentCam.SetFov(fovOnUse);
						if (hasScope) {
							CrossHair.ins.ToggleScope(false);
							for (int i = 0; i < skinRenderers.Length; i++) {
								skinRenderers [i].enabled = true;
							}
						}
					}
				}
				break;
			}
			case Type.AutomaticRifle: {
				if (!canFire) {
					return this;
				}

				isOnZoom = false;
				human.isOnAim = false;
				// The camera's field of view goes back to fovOnUse only on the local pawn.
				base.StopCoroutine("IEnum_automaticFire");
				if (_ctrl.isLocal)
					_ctrl.localInput.currentCam.SetFov (fovOnUse);
				break;
			}
			case Type.Melee: {
				if (_idx == 0) {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "melee001_fire", 0.15f, 1);
				} else {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "melee001_idle", 0.15f, 1);
					isOnDefense = false;
				}
				
				break;
			}
			case Type.Flash: {
				s.owner.anim.CrossFade("flash001_fire", 0.03f, 1);
				break;
			}
			case Type.Knife: {
				if (_idx == 0) {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "knife001_fire", 0.15f, 1);
				} else {
					s.owner.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "knife001_idle", 0.15f, 1);
					isOnDefense = false;
				}
				
				break;
			}
			case Type.Grenade: {
				if (isOnThrowing) {
					return this;
				}
				if (isOnReload) {
					return this;
				}
				StartCoroutine ("IEnum_throw");
				break;
			}
			}



		}
		
		return this;
	}
	/// <summary>
	/// Waits 0.2 s, then sphere-casts once per fixed step until about 0.25 s has accumulated; with
	/// a 0.02 s step that is 13 casts. The mask covers layers 0 and 8. The first hit ends the
	/// sweep, and isOnMelee is cleared afterwards either way.
	/// </summary>
	IEnumerator IEnum_meleeAttack(float _rayRadius, float _rayDist) {

		Vector3 pos;
		Vector3 dir;
		isOnMelee = true;

		yield return new WaitForSeconds(0.2f);
		float t = 0f;
		while( t < 0.25f){
			t += Time.fixedDeltaTime;
			#region step 1
			pos = human.fpsBody.position + human.fpsBody.rotation * new Vector3(0f, 0.5f, 0f);
			dir = human.fpsBody.forward;
			#endregion
			#region step 2
			
			Debug.DrawRay(pos, dir * 3f, Color.red);
			if (Physics.SphereCast (pos, _rayRadius, dir, out hit, _rayDist, 1 << 8 | 1)) {
				GameObject _shotGo = hit.transform.gameObject;
				if (_shotGo.layer == 0) { // 벽에만 맞춘경우
					if (p_hit) {
						PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));
					}
					break;
				} else {
					// Hits pawns whose tag differs from the attacker's, or any pawn tagged
					// Hostile.
					if (!_shotGo.CompareTag (human.tag) || _shotGo.CompareTag ("Hostile")) {
						if (p_hit) {
							PoolManager.ins.GetObjectFromPool (p_hit, hit.point, Quaternion.FromToRotation (p_hit.forward, hit.normal));
						}
						// Attacker position in the target's local space; z below -0.2 means the
						// attacker is behind, so damage, force, crit multiplier and offense are
						// all scaled by 1.5 (power 20 gives 30).
						Vector3 _toHitObj = hit.transform.InverseTransformPoint (human.tr.position);

						if (_toHitObj.z < -0.2f) {
							print ("뒤치기!");
							DmgInfo _di = new DmgInfo () {
								dmg = power.c * 1.5f,
								from = human,
								force = human.tr.forward * knockBack.c * 1.5f,
								crtRate = critcalRateVal * 1.5f,
								offensePoint = offensePoint * 1.5f
							};
							_shotGo.SendMessage ("OnHit", _di, SendMessageOptions.DontRequireReceiver);
							
						} else {
							
							DmgInfo _di = new DmgInfo () {
								dmg = power.c,
								from = human,
								force = human.tr.forward * knockBack.c,
								crtRate = critcalRateVal,
								offensePoint = offensePoint
							};
							_shotGo.SendMessage ("OnHit", _di, SendMessageOptions.DontRequireReceiver);
						}
					}
					
					break;
				}
			}
			yield return new WaitForFixedUpdate();
		}
		isOnMelee = false;
		#endregion

	}
	/// <summary>
	/// After 0.25 s, spawns the projectile 1.3 up and 0.5 ahead, pitched by -35 plus the look
	/// angle, with fixed damage 100, and spends one from Quantity. At zero it empties the slot,
	/// removes the item and switches to the Hand weapon. isOnThrowing stays set for 1.25 s in all.
	/// </summary>
	IEnumerator IEnum_throw() {
		isOnThrowing = true;
		s.owner.anim.CrossFade("throw001_fire", 0.1f, 1);
		yield return new WaitForSeconds(0.25f);
		ActorData _quatity = ActorStatic.Get (s.datas, ActorData.Type.Quantity);
		_quatity.val--;
		shot = PoolManager.ins.GetShot(overridePShot, human.tr.position + human.tr.rotation * new Vector3(0f, 1.3f, 0.5f), human.tr.rotation * Quaternion.Euler(-35 + human.lookAngX, 0f, 0f));
		shot.Init (new DmgInfo(){dmg = 100, prefab = overridePShot, from = s.owner});
		if (_quatity.val <= 0) {
			slot.slotItem = null;
			print ("4");
			shortCutBtn.Init(slot);
			human.s.thingSs.Remove(s);
			SlotItem _hand = human.slots.Find(x=>x.slotItem is Thing && ((Thing)x.slotItem).type == WeaponBase.Type.Hand).slotItem;
			human.UseSlotItem(_hand);
		}
		yield return new WaitForSeconds(1f);
		isOnThrowing = false;
	}
	/// <summary>
	/// The first shot fires immediately and then one every atkInterval.c seconds; an empty magazine
	/// hands off to reload and ends the loop.
	/// </summary>
	IEnumerator IEnum_automaticFire() {
		while(true) {
			if (ammoInMag.val <= 0) {
				base.StartCoroutine("IEnm_reload");
				break;
			}
			Shot(null);
			yield return new WaitForSeconds(atkInterval.c);
		}
	}
	/// <summary>
	/// Spends one round, restarts recoil and rolls crit: a roll below crtChance.c gives the
	/// crtRate.c multiplier, otherwise 1. Aim comes from the fire root's forward if forced, else
	/// the target's center, else a point 100 units along the camera view, so the muzzle converges
	/// on the crosshair.
	/// </summary>
	void Shot(Actor _to) {
	
		if (fpsAnim) {
			fpsAnim.CrossFade("Fire", 0.01f, 0, 0);
		}
		
		ammoInMag.val--;
		recoilT = 0f;

		critcalRateVal = UnityEngine.Random.Range (0f, 1f) < crtChance.c ? crtRate.c : 1f;
		
		if (forceShotTowardFireRoot) {
			shotDir = fireRoot.forward;
			
		} else if (_to) {
			
			shotDir = (_to.tr.position + _to.centerOffset) - fireRoot.position;
		} else {
			
			Transform tr = s.owner.localInput.currentCam.camTr;
			shotDir = (tr.position + tr.forward * 100) - fireRoot.position;
			
		}

		if (bulletsPerShot <= 1) {
			// Spread adds a random Euler of up to accuracyFactor.c degrees per axis; 2 gives each
			// axis within ±2°.
			pView.RPC ("Rpc_shotOneBullet", PhotonTargets.All, power.c, critcalRateVal, fireRoot.position, Quaternion.LookRotation(shotDir) * Quaternion.Euler (UnityEngine.Random.insideUnitSphere * accuracyFactor.c)); // 정확도 변수
		} else {
			pView.RPC ("OnRpc_shotMutipleBullets", PhotonTargets.All, power.c, critcalRateVal, fireRoot.position, Quaternion.LookRotation(shotDir), 5, 5f);
		}
		
	}
	
	/// <summary>
	/// Exits with a toast when reserve ammo is empty or the magazine is full. Otherwise it blocks
	/// firing, stops automatic fire and waits reloadingDuration. It then moves min(reserve, free
	/// space): magCapa 30, 12 loaded and reserve 10 moves 10, leaving 22 and 0.
	/// </summary>
	IEnumerator IEnm_reload() {
		if (ammoQuantity.val <= 0) {
			Jui.ins.ShowToast (Jui.Type.Error, JLang.Get ("No Ammo", "탄약이 없습니다."), 2f);
			yield break;
		}
		if (ammoInMag.val >= magCapa.c) {
			Jui.ins.ShowToast (Jui.Type.Notice, JLang.Get ("Mag is full", "탄창이 가득 찼습니다."), 2f);
			yield break;
		}
		canFire = false;
		isOnZoom = false;
		isOnReload = true;
		StopCoroutine ("IEnum_automaticFire");
		human.localInput.currentCam.SetFov (50f, 10f);
		fpsAnim.CrossFade ("reload", 0.02f);
		aSource.PlayOneShot (ac_reload);
		yield return new WaitForSeconds (reloadingDuration);
		float _reloadingAmmoCnt = Mathf.Min (ammoQuantity.val, magCapa.c - ammoInMag.val);
		ammoInMag.val += _reloadingAmmoCnt;
		ammoQuantity.val -= _reloadingAmmoCnt;
		isOnReload = false;
		canFire = true;
	}
	/// <summary>
	/// 1 turns the melee flag on; any other value turns it off.
	/// </summary>
	public void ToggleMelee(int _isOn) {
		if (_isOn == 1) {
			isOnMelee = true;
		} else {
			isOnMelee = false;
		}
	}
	/// <summary>
	/// Runs on every client; spawns a pooled projectile with the sender's damage and crit, then
	/// plays the muzzle effect and fire sound.
	/// </summary>
	public void OnRpc_shotOneBullet(float _dmg, float _crtRate, Vector3 _pos, Quaternion _rot) {
		shot = PoolManager.ins.GetShot(p_shot, _pos, _rot);
		shot.Init(new DmgInfo(){dmg = _dmg, crtRate = _crtRate, prefab = p_shot, from = s.owner});
		muzzlePtc.Play();
		aSource.PlayOneShot (ac_fire);
	}
	/// <summary>
	/// Each pellet gets its own random offset of up to _randAngOffset degrees per axis around _rot,
	/// and the effect and sound play once.
	/// </summary>
	public void OnRpc_shotMutipleBullets(float _dmg, float _crtRate, Vector3 _pos, Quaternion _rot, int _shotCnt, float _randAngOffset) {
		for (int i = 0; i < _shotCnt; i++) {
			shot = PoolManager.ins.GetShot(p_shot, _pos, _rot * Quaternion.Euler (UnityEngine.Random.insideUnitSphere * _randAngOffset));
			shot.Init(new DmgInfo(){dmg = _dmg, crtRate = _crtRate, prefab = p_shot, from = s.owner});
		}
		muzzlePtc.Play();
		aSource.PlayOneShot (ac_fire);
		
	}
	
}
