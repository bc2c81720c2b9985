/*
 * Vehicle-mounted weapon that fires from every fire root at once, spawning pooled shots with
 * random spread, a muzzle effect and sound for each root. Use decides, by weapon type, whether a
 * press or a release fires and whether fire repeats. On the locally controlled instance, shots
 * draw on either a magazine or a heat counter. Two coroutines watch canShot and restore it after a
 * reload or a cooldown, updating the crosshair UI. Remote instances fire without any ammo or heat
 * accounting.
 */
using System.Collections;
using UnityEngine;
using System;
using System.Linq;
using Newtonsoft.Json;

public class WeaponVehicle : WeaponBase {
    [SerializeField]
    Transform[] fireRoots;
    [SerializeField]
    ParticleSystem p_muzzlePtc;
    ParticleSystem[] muzzlePtcs;
    bool isOnShot;
    float t = 0f;
    bool isLocalCtrl;
    StatS heatCapa;
    Shot shot = null;
    [SerializeField]
    private int shotsPerFire = 1;
    [SerializeField]
    private float shotSpreadAng = 0.1f;
    bool canShot = true;

    protected override void Awake () {
        base.Awake ();
        aSource = GetComponent<AudioSource> ();
        s.owner = GetComponentInParent<Pawn> ();

        // One muzzle particle system is instantiated per fire root and attached to it, so the
        // index i is shared between fireRoots and muzzlePtcs.
        if (p_muzzlePtc) {
            muzzlePtcs = new ParticleSystem[fireRoots.Length];
            for (int i = 0 ; i < fireRoots.Length ; i++) {
                muzzlePtcs [i] = Instantiate (p_muzzlePtc);
                muzzlePtcs [i].gameObject.AttachTo (fireRoots [i]);
            }
        }
        if (ac_fire) {
            aSource.clip = ac_fire;
        }
    }

    public override SlotItem InitInstance(Controllable _owner, SlotItemS _s) {
        base.InitInstance (_owner, _s);
        this.gameObject.SetActive (true);
        isLocalCtrl = _owner.IsLocal ();

        // Reload needs only a ReloadTime stat, while heat handling needs both HeatCapa and
        // HeatDelay. Remote copies start neither coroutine.
        if (isLocalCtrl) {
            var _reloadTime = StatStatic.Get (s.stats, StatType.ReloadTime);
            var _heatDelay = StatStatic.Get (s.stats, StatType.HeatDelay);
            heatCapa = StatStatic.Get (s.stats, StatType.HeatCapa);

            if (_reloadTime != null)
                StartCoroutine (IEnum_checkAmmo (_reloadTime));

            if (heatCapa != null && _heatDelay != null)
                StartCoroutine (IEnum_checkHeat (_heatDelay));
        }
        return this;
    }

    public override SlotItem Use(Controllable _ctrl, bool isOn, Actor _to = null, int _idx = 0) {
        // canShot is false while reloading or overheated; Use then returns null, and in every
        // other case it returns this weapon.
        if (!canShot)
            return null;
        
        if (isOn) {
            switch (type) {
                case Thing.Type.AutomaticRifle:
                    isOnShot = true;
                    // Stopping by name first keeps a single auto-fire loop when the trigger is
                    // pressed again.
                    StopCoroutine ("IEnum_automaticFire");
                    StartCoroutine ("IEnum_automaticFire");
                break;
                case Thing.Type.Missile:
                    SingleFire (_to);
                    // The target is told about the last shot spawned, since SingleFireShot leaves
                    // the final root's shot in the shot field.
                    if (_to)
                        _to.SendMessage ("OnEnemyShotFired", shot, SendMessageOptions.DontRequireReceiver);
                break;
                // Spread and AmorPiercing do nothing on press and fire on release instead.
                case Thing.Type.Spread:
                break;
                case Thing.Type.AmorPiercing:
                break;
                default:
                    SingleFire ();
                break;
            }
        }else {
            switch (type) {
                case Thing.Type.AutomaticRifle:
                    // Clearing isOnShot ends the auto-fire loop at its next check, after the
                    // current interval.
                    isOnShot = false;
                break;
                case Thing.Type.Spread:
                    SingleFireSpread ();
                break;
                case Thing.Type.AmorPiercing:
                    SingleFire ();
                break;
            }
        }

        return this;
    }

    void SingleFire(Actor _to = null) {
        if (isLocalCtrl) {
            if (ammoInMag != null) {
                // Each fire costs one round per fire root. For example, with 2 roots and 5 rounds,
                // two fires leave 1 round; since 1 is below 2 the weapon locks, and
                // IEnum_checkAmmo then reloads it.
                if (ammoInMag.val >= fireRoots.Length) {
                    CrossHair.ins.txt_ammo.text = (ammoInMag.val - fireRoots.Length).ToString ();
                    CrossHair.ins.Shot (28f);

                    ammoInMag.val -= fireRoots.Length;
                    SingleFireShot (_to);
                }
                if (ammoInMag.val < fireRoots.Length) {
                    isOnShot = false;
                    canShot = false;
                }
            }else if (heatCapa != null) {
                CrossHair.ins.Shot (28f);
                heatCapa.c++;
                SingleFireShot (_to);
            }
        }else
            SingleFireShot (_to);
    }

    void SingleFireShot (Actor _to = null) {
        for (int i = 0 ; i < fireRoots.Length ; i++) {
            // Each root gets its own random rotation offset whose size grows with
            // accuracyFactor.c, so larger values scatter shots more.
            var rot = Quaternion.Euler (UnityEngine.Random.insideUnitSphere * accuracyFactor.c);
            shot = PoolManager.ins.GetShot (p_shot, fireRoots [i].position, fireRoots [i].rotation * rot);
            shot.Init(new DmgInfo(){dmg = power.c, prefab = p_shot, from = s.owner, to = _to});
            
            if (p_muzzlePtc) 
                muzzlePtcs [i].Play ();
        
            aSource.PlayOneShot (ac_fire);
        }
    }

    void SingleFireSpread() {
        for (int i = 0 ; i < fireRoots.Length ; i++) {
            // Each root spawns shotsPerFire pellets within shotSpreadAng, each doing a fixed 10
            // damage with no target. Play restarts the source's clip rather than layering sounds.
            for (int j = 0 ; j < shotsPerFire ; j++) {

                Shot _shot = PoolManager.ins.GetShot (p_shot, fireRoots [i].position, fireRoots [i].rotation * Quaternion.Euler (UnityEngine.Random.insideUnitSphere * shotSpreadAng));
                _shot.Init(new DmgInfo(){dmg = 10f, prefab = p_shot, from = s.owner});
            }
  
            if (p_muzzlePtc)
                muzzlePtcs [i].Play ();
            aSource.Play ();
        }
    }

    IEnumerator IEnum_automaticFire() {
        while(isOnShot) {
            SingleFire ();
            yield return new WaitForSeconds(atkInterval.c);
        }
    }

    IEnumerator IEnum_checkHeat(StatS _heatDelay) {
        // After the two-frame wait, the starting current heat value is taken as the maximum and
        // current heat is zeroed. The reciprocal turns heat into the 0–1 fill of the heat bars.
        yield return null;
        yield return null;
        heatCapa.m = heatCapa.c;
        heatCapa.c = 0f;
        float heatCapaModiReverse = 1f / heatCapa.m;
        CrossHair.ins.txt_ammo.text = string.Empty;

        while (true) {
            if (canShot) {
                float heatFactor = heatCapa.c * heatCapaModiReverse;
                CrossHair.ins.img_heatL.fillAmount = heatFactor;
                CrossHair.ins.img_heatR.fillAmount = heatFactor;

                if (heatCapa.c > 0f) {
                    heatCapa.c--;
                    // Cooling removes 1 heat every 0.1 s. If heat is still above the maximum after
                    // that, the weapon locks. For example, with a maximum of 20, firing up to 22
                    // cools to 21 and locks.
                    if (heatCapa.c > heatCapa.m) {
                        isOnShot = false;
                        canShot = false;
                    }
                }
            }else {
                print ("ui update...by leantween");
                CrossHair.ins.txt_ammo.text = "H";
                // During the lockout the text shows H. After the delay one heat is removed and
                // firing is allowed again.
                yield return new WaitForSeconds (_heatDelay.c);

                CrossHair.ins.txt_ammo.text = string.Empty;
                heatCapa.c--;
                float heatFactor = heatCapa.c * heatCapaModiReverse;
                CrossHair.ins.img_heatL.fillAmount = heatFactor;
                CrossHair.ins.img_heatR.fillAmount = heatFactor;
                canShot = true;
            }
            yield return new WaitForSeconds (0.1f);
        }
    }

    IEnumerator IEnum_checkAmmo(StatS _reloadTime) {
        yield return null;
        yield return null;

        while (true) {
            // Every 0.1 s a lock is checked. If locked, R is shown for the reload time, the
            // magazine is refilled to magCapa.c, and firing is re-enabled.
            if (!canShot) {
                CrossHair.ins.txt_ammo.text = "R";
                yield return new WaitForSeconds (_reloadTime.c);
                ammoInMag.val = magCapa.c;
                CrossHair.ins.txt_ammo.text = ammoInMag.val.ToString ();
                canShot = true;
            }
            yield return new WaitForSeconds (0.1f);
        }
    }
}
