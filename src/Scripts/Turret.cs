/*
 * Runs an automatic turret that, at Start, loads its weapon prefab from Resources by weaponS.path,
 * parents it under weaponRoot and turns on the detector. A coroutine that never ends then checks
 * detector.target. A Vulcan fires for up to 2 s while re-aiming. A Missile is aimed once and fired
 * at the target.
 */
using UnityEngine;
using System.Collections;

public class Turret : Destroyable {

    public SlotItemS weaponS;

    [SerializeField] private Controllable ctrl;
    [SerializeField] private Detector detector;
    [SerializeField] private Transform weaponRoot;

    WeaponBase weapon;
    AiBase ai;

    void Start(){
        weaponS.p = Resources.Load<SlotItem> (weaponS.path);
        // The "as" cast gives null if the loaded prefab is not a WeaponBase.
        weapon = Instantiate (weaponS.p) as WeaponBase;
        JMethod.AttachTo (weapon.gameObject, weaponRoot);
        weapon.InitInstance (ctrl, weaponS);

        if (detector != null)
            detector.ToggleUpdate (true, this);

        StartCoroutine ("IEnum_update");
    }

    IEnumerator IEnum_update(){
        float t = 0;
        while (true) {
            if (detector != null && detector.target) {

                switch (weapon.type) {
                case Thing.Type.Vulcan:
                    weapon.Use (ctrl, true, null, 0);

                    // t grows by 0.1 on each 0.1 s wait, so the loop re-aims at most 20 times,
                    // about 2 s, or stops earlier when the target is lost.
                    while (t < 2 && detector.target) {
                        t += 0.1f;
                        weaponRoot.rotation = Quaternion.LookRotation (detector.target.tr.position - weaponRoot.position);
                        yield return new WaitForSeconds (0.1f);
                    }

                    weapon.Use (ctrl, false, null, 0);
                    t = 0;
                    break;



                case Thing.Type.Missile:
                    print ("miisle Fire to : "+detector.target.name);
                    // It is aimed only once, at the moment of firing.
                    weaponRoot.rotation = Quaternion.LookRotation (detector.target.tr.position - weaponRoot.position);
                    weapon.Use (ctrl, true, detector.target, 0);

                    yield return new WaitForSeconds (5f);
                    break;

                }

                // The cycles add up to about 2 s of firing plus 1 s of pause for the Vulcan, and 5
                // s plus 1 s between missiles.
                yield return new WaitForSeconds (1);

            } else {
                yield return new WaitForSeconds (1);
            }
        }
    }
}
