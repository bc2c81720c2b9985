/*
 * Places a bomb impact marker. Each frame it casts a ray from the rigidbody along its horizontal
 * velocity, tilted steeply downward. The mark is set 40 units from the camera toward the hit point
 * and laid flat along this object's heading.
 */
using UnityEngine;

public class BombGuide : MonoBehaviour {
	public Rigidbody ctrlRg;
	[SerializeField] private Transform camTr;
	[SerializeField] private Transform markTr;
	private Transform tr;

	private void Awake(){
		this.tr = transform;
	}
	private void Update () {
		RaycastHit hit;
		Vector3 vel = this.ctrlRg.velocity;
		Vector3 vecTemp = new Vector3(vel.x, -50, vel.z) + Vector3.down;
		if(Physics.Raycast(ctrlRg.position, vecTemp, out hit, 300000f, 1)){
			this.markTr.position = this.camTr.position + (hit.point - this.camTr.position).normalized * 40f;
			this.markTr.rotation = Quaternion.Euler(90f, this.tr.eulerAngles.y, 0);
		} else{
			print ("...");
		}
	}
}
