/*
 * Prints a debug message when the object in GameManager.ins.localCtrl starts touching this
 * collider.
 */
using UnityEngine;

public class InteractableCollisionChecker : MonoBehaviour
{
	void OnCollisionEnter (Collision col)
	{
		if (col.gameObject == GameManager.ins.localCtrl.gameObject)
			print ("OnCollisionEnter");
	}
}
