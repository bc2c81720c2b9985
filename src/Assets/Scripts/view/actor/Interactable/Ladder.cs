/*
 * When used, this moves a human pawn onto a ladder and lets the player climb it. Input and physics
 * are switched off, the pawn is turned and slid under the bottom anchor, and each frame input
 * drives the climb through root motion. Going below the bottom anchor, or nearing the top anchor,
 * turns input and physics back on. The top exit plays its animation while a second coroutine
 * applies root motion on fixed updates. Both coroutines share the human field, so
 * IEnum_fixedUpdate needs IEnum_useLadder to set it first.
 */
using UnityEngine;
using System.Collections;

public class Ladder : Interactable
{
	public Transform down;
	public Transform up;

	PawnHuman human;

	public override void OnInteract (Controllable _ctrl)
	{
		base.OnInteract (_ctrl);

		StartCoroutine ("IEnum_useLadder", (Pawn)_ctrl);
	}

	IEnumerator IEnum_useLadder (PawnHuman _human)
	{
		human = _human;
		human.localInput.enabled = false;
		human.rg.useGravity = false;
		human.rg.isKinematic = true;

		float t = 0;
		// t grows by deltaTime, so this loop lasts about one second. Because t is also the Lerp
		// factor, each frame pulls harder toward the anchor and reaches it when t hits 1. Height
		// is kept, so only x and z are aligned.
		while (t < 1) {
			t += Time.deltaTime;
			Vector3 dir = new Vector3(down.position.x, human.tr.position.y, down.position.z) - human.tr.position;
			float dist = dir.magnitude;
			human.tr.rotation = Quaternion.Lerp (human.tr.rotation, down.rotation, t);
			human.tr.position = Vector3.Lerp (human.tr.position, new Vector3(down.position.x, human.tr.position.y, down.position.z), t);
			yield return null;
		}

		human.rg.useGravity = false;
		human.rg.isKinematic = true;

		human.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "LadderStay", .02f, 0);

		while (true) {
			// localInput is disabled, so its own update does not run and the input is advanced
			// here by hand.
			human.localInput.curInput.UpdateInput (Time.deltaTime);
			human.anim.SetFloat (AnimParam.moveY, human.localInput.curInput.move.y);
			// The body is kinematic, so the animator's root-motion delta is added to the position
			// directly.
			human.rg.position += human.anim.deltaPosition;

			// The ±0.1 thresholds form a dead zone in which the pawn neither leaves nor exits the
			// ladder.
			if (human.localInput.curInput.move.y < -.1f) {
				if (human.tr.position.y <= down.position.y) {
					human.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "Loco", .02f, 0);
					human.localInput.enabled = true;
					human.rg.useGravity = true;
					human.rg.isKinematic = false;
					break;
				}
			}
			if (human.localInput.curInput.move.y > .1f) {
				// The top exit starts 1.7 units below the up anchor, not at it.
				if (human.tr.position.y >= up.position.y - 1.7f) {
					human.anim.SetFloat ("moveY", 1);
					human.GetComponent<CapsuleCollider> ().isTrigger = true;
					yield return new WaitForSeconds (.2f);
					human.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "TopExit", .05f, 0);
					// During the one-second exit, root motion is applied on fixed updates until it
					// is stopped by name below.
					StartCoroutine ("IEnum_fixedUpdate");
					yield return new WaitForSeconds (1f);
					human.pView.RPC ("Rpc_animCrossFade", PhotonTargets.All, "Loco", .02f, 0);
					StopCoroutine ("IEnum_fixedUpdate");
					human.GetComponent<CapsuleCollider> ().isTrigger = false;
					human.localInput.enabled = true;
					human.rg.useGravity = true;
					human.rg.isKinematic = false;
					break;
				}
			}
			yield return null;
		}
	}

	IEnumerator IEnum_fixedUpdate ()
	{
		while (true) {
			human.rg.position += human.anim.deltaPosition;
			yield return new WaitForFixedUpdate ();
		}
	}
}
