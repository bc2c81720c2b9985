/*
 * Keeps a UI element over a world target by projecting target plus offset to screen space each
 * frame and mapping it to a centred position in a 1280×720 reference layout. Points behind the
 * camera park the element off-screen.
 */
using UnityEngine;

public class UiSimpleFollow : MonoBehaviour
{
	public Transform target;
	public Vector3 offset;
	Transform tr;
	float resolRatioInverseX;
	float resolRatioInverseY;
	float halfScreenWidthX;
	float halfScreenWidthY;
	public Camera cam;
	void Awake()
	{
		tr = transform;
		// E.g. at 1920 wide the factor is 1280/1920 ≈ 0.667, so screen x 1920 maps to
		// (1920−960)×0.667 = 640.
		resolRatioInverseX = 1 / ((float)Screen.width / 1280);
		resolRatioInverseY = 1 / ((float)Screen.height / 720);
		halfScreenWidthX = Screen.width * 0.5f;
		halfScreenWidthY = Screen.height * 0.5f;
	}
	void Update()
	{
		if (cam == null)
		{
			return;
		}
		Vector3 pos = cam.WorldToScreenPoint(target.position + this.offset);
		if (0 <= pos.z)
		{
			tr.localPosition = new Vector3(
				(pos.x - halfScreenWidthX) * resolRatioInverseX,
				(pos.y - halfScreenWidthY) * resolRatioInverseY,
				0
			);
		}
		else
		{
			tr.localPosition = new Vector3(0, 1000, 0);
		}
	}
}
