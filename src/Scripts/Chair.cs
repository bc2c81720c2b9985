/*
 * Seats a human on interaction by snapping and parenting them to rootOnSit and playing the sit
 * animation. A coroutine then disables the human and its input. After one second it drives the
 * linked ride from the ride's input every frame and turns the human's camera to look along the
 * chair's negative up axis.
 */
using UnityEngine;
using System.Collections;

public class Chair : Interactable {

	public Transform rootOnSit;
	public Ride ride;

	PawnHuman human;

	public override void OnInteract (Controllable _ctrl){
		base.OnInteract (_ctrl);

		human = (PawnHuman)_ctrl;
		human.tr.position = rootOnSit.position;
		human.tr.rotation = rootOnSit.rotation;
		human.tr.SetParent (rootOnSit);

		human.anim.CrossFade ("SitChairStart", 0.02f);
		StartCoroutine ("IEnum_onSit");
	}

	IEnumerator IEnum_onSit(){
		human.enabled = false;
		human.localInput.enabled = false;

		// The ride's input takes over the human's current camera.
		ride.localInput.currentCam = human.localInput.currentCam;
		Transform humanCamTr = human.localInput.currentCam.camTr;


		yield return new WaitForSeconds (1f);

		float t = 0;
		while (true) {
			t += Time.deltaTime;
			ride.localInput.curInput.UpdateInput (Time.deltaTime);
			ride.ApplyInput (ride.localInput.curInput.move, ride.localInput.curInput.look, Time.deltaTime);
			// t keeps growing, so the Lerp factor reaches 1 after one second of accumulated time,
			// and from then on the camera snaps to the target each frame.
			humanCamTr.rotation = Quaternion.Lerp (humanCamTr.rotation, Quaternion.LookRotation (-this.tr.up), t);
			yield return null;
		}
	}
}
