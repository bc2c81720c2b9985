/*
 * Routes player input into a Controllable and an optional camera every frame. Activate must run
 * first: it clones the control UI under Canvas_master, picks touch input on Android and
 * keyboard/mouse on every other platform, and initializes that input. It then picks a camera,
 * preferring third-person, and turns Update on or off. Update feeds curInput's move and look to
 * ctrl and the camera. It sends zero vectors instead while UiControl.ins.isEnable is false.
 * OnEnable and OnDisable show and hide the control UI along with this component.
 */
using UnityEngine;
using FullInspector;

public class LocalInput : BaseBehavior<FullInspector.FullSerializerSerializer> {

	[SerializeField] protected JInput sensor;
	[SerializeField] protected JInput touch;
	[SerializeField] protected JInput keyboardAndMouse;

	[SerializeField] protected Cam tpsCam;
	[SerializeField] protected Cam fpsCam;

	[SerializeField] protected UiControl ctrlUi;

	[HideInInspector] public Cam currentCam;
	[HideInInspector] public JInput curInput;
	protected Controllable ctrl;

	protected override void Awake(){
		base.Awake();

		ctrl = GetComponent<Controllable> ();
	}

	public virtual void Activate(Controllable _ctrl, bool _enableUpdate = true){
		ctrl = _ctrl;

		// intantiate controll ui
		ctrlUi = Instantiate (ctrlUi);
		JMethod.AttachTo (ctrlUi.gameObject, GameObject.Find ("Canvas_master").transform);
		// Index 0 makes the UI the canvas's first child, so later siblings draw over it.
		ctrlUi.transform.SetSiblingIndex (0);

		// slelect input
		switch (Application.platform) {
		case RuntimePlatform.Android:
			curInput = touch;
			break;

		default:
			curInput = keyboardAndMouse;
			break;
		}

		// The controller is assigned before Init so Init can use it.
		curInput.controller = ctrlUi;
		curInput.Init ();

		// select cam
		if (tpsCam != null) {
			currentCam = tpsCam;
		} else if(fpsCam != null){
			currentCam = fpsCam;
		}

		if(currentCam != null){
			currentCam.cam.gameObject.SetActive (true);
		}

		if (ctrlUi) {
			ctrlUi.Init (ctrl);
		}

		// Passing false keeps Update from running and, through OnDisable, hides the control UI.
		enabled = _enableUpdate;
	}

	protected virtual void OnEnable(){
		if (ctrlUi) {
			ctrlUi.gameObject.SetActive (true);
		}
	}

	protected virtual void OnDisable(){
		if (ctrlUi) {
			ctrlUi.gameObject.SetActive (false);
		}
	}

	protected virtual void Update(){
		curInput.UpdateInput (Time.deltaTime);

		// While the UI is disabled, zero vectors are still sent each frame, so ctrl and the camera
		// get no stale input.
		if (UiControl.ins.isEnable) {
			ctrl.ApplyInput (curInput.move, curInput.look, Time.deltaTime);
			if (currentCam != null) currentCam.UpdateCam (false, curInput.move, curInput.look, Time.deltaTime);
		} else {
			ctrl.ApplyInput (Vector2.zero, Vector2.zero, Time.deltaTime);
			if (currentCam != null) currentCam.UpdateCam (false, Vector2.zero, Vector2.zero, Time.deltaTime);
		}
	}
}
