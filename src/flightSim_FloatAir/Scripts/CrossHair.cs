/*
 * Drives a crosshair whose four arms spread by a recoil gap and a fixed extra gap, plus a red hit
 * mark that fades out. Shot adds recoil, SetGapFactor1 sets the extra gap, and ShowHitMark
 * restarts the fade. The newest instance is kept in a static field. A crosshair outside
 * Canvas_master is also moved to sit 40 units from the camera, toward a point 300 units ahead of
 * the target.
 */
using UnityEngine;
using UnityEngine.UI;

public class CrossHair : MonoBehaviour {
	public RectTransform crossHairT;
	public RectTransform crossHairB;
	public RectTransform crossHairR;
	public RectTransform crossHairL;
	public Image img_hitMark;
	public Image img_heatR;
	public Image img_heatL;
	public CanvasRenderer cr_scope;
	public Text txt_ammo;
	private RectTransform tr_hitMark;
	private float gapFactor0;
	private float gapFactor1;
	private float hitFactor;
	public static CrossHair ins;
	public AnimationCurve curve_forHit;
	public Transform targetTr;
	public Transform camTr;
	private Transform tr;
	private bool isMasterCanvas;

	private void Awake(){
		CrossHair.ins = this;
		tr = transform;
		this.tr_hitMark = this.img_hitMark.rectTransform;
		// The scale is 1 at 720 pixels high and 1.5 at 1080.
		float scaleFactor = Screen.height / 720f;
		transform.localScale = new Vector3(scaleFactor, scaleFactor, 1);
	}

	private void Start ()
	{
		this.isMasterCanvas = this.tr.root.name == "Canvas_master";
	}

	public void Shot (float _amount)
	{
		this.gapFactor0 += _amount;
	}
	public void SetGapFactor1 (float _amout)
	{
		this.gapFactor1 = _amout;
	}

	public void ShowHitMark()
	{
		this.hitFactor = 1f;
	}

	public void ToggleScope(bool _isOn)
	{
		this.cr_scope.gameObject.SetActive(_isOn);
	}

	private float t_update = 0f;
	private float updateInterval = 0.03f;
	private void LateUpdate () {
		if(!isMasterCanvas){
			this.tr.position = camTr.position + (targetTr.position + targetTr.rotation * new Vector3(0, 0, 300) - camTr.position).normalized * 40f;
		}
		// Updates are throttled to at least 0.03 s apart. Each step subtracts a fixed 6 recoil
		// units, whatever the actual elapsed time.
		t_update += Time.deltaTime;
		if(t_update < updateInterval) return;
		t_update = 0;

		if(this.gapFactor0 > 0)
		{
			this.gapFactor0 -= this.updateInterval * 200f;
			// The clamp caps recoil at 70 and stops it from going below zero.
			this.gapFactor0 = Mathf.Clamp(this.gapFactor0, 0, 70f);
		}
		float gap = this.gapFactor0 + this.gapFactor1;
		this.crossHairT.anchoredPosition = new Vector2(0, 15f + gap);
		this.crossHairB.anchoredPosition = new Vector2(0, -15f - gap);
		this.crossHairR.anchoredPosition = new Vector2(15f + gap, 0);
		this.crossHairL.anchoredPosition = new Vector2(-15f - gap, 0);

		if(this.hitFactor > 0)
		{
			// Each step removes 0.045, so a full hit mark reaches zero after 23 steps, about 0.7 s
			// or more.
			this.hitFactor -= this.updateInterval * 1.5f;
			this.img_hitMark.color = new Color(1, 0, 0, this.hitFactor);
			this.tr_hitMark.localScale = Vector3.one * this.curve_forHit.Evaluate(this.hitFactor);
		}
	}
}
