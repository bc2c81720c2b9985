/*
 * Drives a sentry turret from Detector callbacks. Detection sets target, starts a loop of 3 s
 * firing and 3 s pause, and sets the spotlight color and sound. Losing the target clears all of
 * that. Update aims the two axis roots at a point one unit above the target, or sweeps the yaw
 * back and forth while idle. OnHit subtracts damage from the Hp stat and destroys the object at
 * zero. Activate and Deactivate switch the component on and off.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class Turret2Axis : Controllable {

	[System.Serializable]
	public class S{
		public int lv;
		public List<StatS> stats;
	}

	public S s;
	public Detector detector;
	public Transform target;
	public Transform yAxisRoot;
	public Transform xAxisRoot;
    public WeaponBase weapon;

	[SerializeField] private Light spotLight;
	[SerializeField] private Color color_activated;
	[SerializeField] private Color color_deactivated;
	[SerializeField] private AudioClip ac_onActivate;
	[SerializeField] private AudioClip ac_onDeactivate;
	[SerializeField] private AudioClip ac_operation;
	[SerializeField] private AudioClip ac_targetDetected;

    [SerializeField] private float rotSpeedFactor = 30;
	float t;
	[SerializeField] private float angYSpawn = 180;
	float angYSpawnHalf;
	[SerializeField] private float angXOffset = -60;

    void Start(){
        uiMarkCtrl = GetComponent<UiMarkController> ();
		aSource = GetComponent<AudioSource> ();

		hp = StatStatic.Get (s.stats, StatType.Hp);

        weapon.InitInstance(this, weapon.s) ;

		// Starting in the lost state sets the idle color and sound and stops the weapon before the
		// detector can report anything.
		OnTargetDetectionLost (null);
        detector.ToggleUpdate (true, this);
		angYSpawnHalf = angYSpawn * 0.5f;
    }

	void Update(){
		// For example, at 60 fps lerpT is about 0.083, so each frame closes about 8% of the
		// remaining angle.
		float lerpT = 5 * Time.deltaTime;
		if (target) {
			Vector3 hitTargetPos = target.position + Vector3.up;
			// The aim point is flattened to the root's height, so the yaw root turns only
			// horizontally.
			yAxisRoot.rotation = Quaternion.Lerp (yAxisRoot.rotation, Quaternion.LookRotation (new Vector3 (hitTargetPos.x, yAxisRoot.position.y, hitTargetPos.z) - yAxisRoot.position, Vector3.down) * Quaternion.Euler (-90, 0, 0), lerpT);
			xAxisRoot.rotation = Quaternion.Lerp (xAxisRoot.rotation, Quaternion.LookRotation (hitTargetPos - xAxisRoot.position) * Quaternion.Euler (-90, 0, 0), lerpT);
		} else {
			t += Time.deltaTime * rotSpeedFactor;

			// An angYSpawn of zero or less turns off the idle sweep.
			if (angYSpawn > 0) {
				// With angYSpawn 180, PingPong runs from 0 to 180; minus 90 this gives -90 to 90.
				// At rotSpeedFactor 30, one pass takes 6 s.
				float y = Mathf.PingPong (t, angYSpawn) - angYSpawnHalf;
				yAxisRoot.localRotation = Quaternion.Lerp (yAxisRoot.localRotation, Quaternion.Euler (0, 0, y), lerpT);
			}
			xAxisRoot.localRotation = Quaternion.Lerp (xAxisRoot.localRotation, Quaternion.Euler (angXOffset, 0, 0), lerpT);
		}
	}

	IEnumerator IEnum_shot(){
		while (true) {
			weapon.Use (this, true, null);
			
			yield return new WaitForSeconds(3);
			weapon.Use (this, false, null);

			yield return new WaitForSeconds(3);
		}
	}

	public void OnTargetDetected(Actor _actor){
		// A disabled turret ignores detections.
		if (!enabled) return;
		target = _actor.tr;
		// Starting it by name lets OnTargetDetectionLost stop it by the same name.
		StartCoroutine ("IEnum_shot");

		spotLight.color = color_activated;
		aSource.clip = ac_targetDetected;
		aSource.Play ();
	}
		
	public void OnTargetDetectionLost(Actor _actor){
		target = null;
		StopCoroutine ("IEnum_shot");
        weapon.Use(this, false, null);

		spotLight.color = color_deactivated;
		aSource.clip = ac_operation;
		aSource.Play ();
	}

	public override void OnHit(DmgInfo d){
		base.OnHit(d);

		// hit effect
		if (d.from && d.from.isLocal) {
			uiMarkCtrl.uiMark.OnHit ();
			CrossHair.ins.ShowHitMark ();
		}

		// damage & status
		hp.c -= d.dmg;
		// For example, with 100 hp, four hits of 30 leave -20 and destroy the turret.
		if (hp.c <= 0) {
			print ("boom!");
			Destroy (gameObject);
		}
	}

	public void Activate(){
		print ("on!");
		enabled = true;
		// Picks up a target the detector already holds without waiting for a new callback.
		if (detector.target && !target) OnTargetDetected (detector.target);
	}

	public void Deactivate(){
		print ("offfffff!");
		enabled = false;
		OnTargetDetectionLost (null);
	}
}
