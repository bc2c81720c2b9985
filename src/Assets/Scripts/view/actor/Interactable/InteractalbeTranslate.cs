/*
 * Moves, rotates and scales the object between two local poses on interaction, each axis of change
 * switched on separately, reversing direction on each run. A nonzero keycode locks it: the
 * interacting Pawn must carry an item with a Keycode datum of equal value. That item is removed
 * and the lock cleared for good; otherwise the locked dialog plays. IEnum_translate eases over
 * duration seconds through a shared curve and then flips isOn.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using FullInspector;

public class InteractalbeTranslate : Interactable
{
	public AudioClip ac_onInteract;
	public AudioClip ac_onLocked;
	public AudioClip ac_onUnlock;

	public bool isMove;
	[InspectorShowIf("isMove")] public Vector3 posA;
	[InspectorShowIf("isMove")] public Vector3 posB;
	public bool isRotate;
	[InspectorShowIf("isRotate")] public Vector3 angA;
	[InspectorShowIf("isRotate")] public Vector3 angB;
	public bool isScale;
	[InspectorShowIf("isScale")] public Vector3 scaA;
	[InspectorShowIf("isScale")] public Vector3 scaB;

	/// <summary>
	/// False means the object rests at the A pose, so the next run goes A to B; true runs B to A.
	/// </summary>
	bool isOn;
	/// <summary>
	/// Blocks a second interaction while a translate coroutine is running.
	/// </summary>
	bool isOnTranslate;
	AudioSource aSource;

	public bool canLock;
	[InspectorShowIf("canLock"), SerializeField]
	float keycode;
	[SerializeField, InspectorShowIf("canLock")]
	string password;
	[InspectorShowIf("canLock"), SerializeField]
	List<JLang.Data> dials_locked;
	/// <summary>
	/// Seconds per run; with 2, speed is 0.5, so t reaches 1 after about two seconds.
	/// </summary>
	public float duration = 1f;

	protected override void Awake ()
	{
		base.Awake ();

		aSource = GetComponent<AudioSource> ();
	}
	public override void OnInteract (Controllable _ctrl)
	{
		if (isOnTranslate)
			return;

		if (keycode != 0) {
			Pawn pawn = (Pawn)_ctrl;

			SlotItemS removeItem = null;
			for (int i = 0; i < pawn.s.thingSs.Count; i++) {
				ActorData ad = pawn.s.thingSs [i].datas.Find (y => y.type == ActorData.Type.Keycode && y.val == keycode);
				if (ad != null) {
					removeItem = pawn.s.thingSs [i];
					break;
				}
			}

			if (removeItem != null){
				pawn.s.thingSs.Remove (removeItem);
				// Zeroing keycode means later interactions skip the item check entirely.
				keycode = 0;
				StartCoroutine ("IEnum_translate");
			}else{
				// Layer 0 lasts while the locked dialog shows; its close callback restores layer
				// 20.
				gameObject.layer = 0;
				StartCoroutine (Jui.ins.IEnum_showDialog (dials_locked, delegate {
					gameObject.layer = 20;
				}));
			}
			return;
		} else if (password != string.Empty) {
			return;
		}

		StartCoroutine ("IEnum_translate");
	}
	IEnumerator IEnum_translate ()
	{
		// Layer 0 for the whole animation, restored to 20 at the end.
		gameObject.layer = 0;

		isOnTranslate = true;
		float t = 0;
		float speed = 1f / duration;
		if (aSource && ac_onInteract)
			aSource.PlayOneShot (ac_onInteract);
		
		while (t < 1) {
			t += Time.deltaTime * speed;

			if (isOn) {
				if (isMove)
					tr.localPosition = Vector3.Lerp (posB, posA, ACurveManager.ins.zzhoo.Evaluate (t));
				if (isRotate)
					tr.localEulerAngles = Vector3.Lerp (angB, angA, ACurveManager.ins.zzhoo.Evaluate (t));
				if (isScale)
					tr.localScale = Vector3.Lerp (scaB, scaA, ACurveManager.ins.zzhoo.Evaluate (t));
			} else {
				if (isMove)
					tr.localPosition = Vector3.Lerp (posA, posB, ACurveManager.ins.zzhoo.Evaluate (t));
				if (isRotate)
					tr.localEulerAngles = Vector3.Lerp (angA, angB, ACurveManager.ins.zzhoo.Evaluate (t));
				if (isScale)
					tr.localScale = Vector3.Lerp (scaA, scaB, ACurveManager.ins.zzhoo.Evaluate (t));
			}

			yield return null;
		}

		isOnTranslate = false;
		// Flipped only after the motion finishes, so the next interaction plays the reverse path.
		isOn = !isOn;
		gameObject.layer = 20;
	}
}
