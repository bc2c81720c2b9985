/*
 * Places a HUD marker for a target pawn. When the pawn is in front of the camera and within 25
 * degrees of the forward direction of the camera's parent, the marker follows the pawn's screen
 * position, rescaled to a 1280x720 layout. Otherwise it sits on a 300-unit ring pointing toward
 * the pawn. Update does nothing until Init supplies a target.
 */
using UnityEngine;

public class FlightHudMark : MonoBehaviour {
	private Pawn target;
	private Camera cam;
	private Transform camTr;
	private Transform tr;
	private float resolRatioInverseX;
	private float resolRatioInverseY;
	private float halfScreenWidthX;
	private float halfScreenWidthY;

	private void Awake(){
		// These factors turn pixel offsets into 1280x720 reference units. For example, on a
		// 2560-wide screen the X factor is 0.5.
		this.resolRatioInverseX = 1 / ((float)Screen.width / 1280f);
		this.resolRatioInverseY = 1 / ((float)Screen.height / 720f);
		this.halfScreenWidthX = Screen.width * 0.5f;
		this.halfScreenWidthY = Screen.height * 0.5f;
	}
	public void Init(Pawn _pawn, Camera _cam){
		this.tr = transform;
		this.cam = _cam;
		this.camTr = this.cam.transform.parent;
		this.target = _pawn;
	}
	private void Update () {
		if(!this.target) return;
		Vector3 point = cam.WorldToScreenPoint(this.target.tr.position);
		// The z >= 0 test rejects points behind the camera, whose screen coordinates would come
		// out mirrored.
		bool isVisibleBot = point.z >= 0 && Vector3.Angle(this.camTr.forward, this.target.tr.position - this.camTr.position) < 25f;
		if(isVisibleBot){
			this.tr.localPosition = new Vector3((point.x - halfScreenWidthX) * resolRatioInverseX, (point.y - halfScreenWidthY) * resolRatioInverseY, 0);
		} else{
			// The pawn's offset in the parent's local frame, with depth dropped, gives the
			// direction toward an offscreen pawn.
			Vector3 localPos3D = this.camTr.InverseTransformPoint(target.tr.position);
			Vector3 localPos2D = new Vector3(localPos3D.x, localPos3D.y, 0);
			Vector3 markPos = localPos2D.normalized;
			this.tr.localPosition = markPos * 300f;
		}
	}
}
