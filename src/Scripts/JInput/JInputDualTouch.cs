/*
 * Turns touches into move and look. Touches on the left half of the screen act as a stick measured
 * from where the finger went down. Touches on the right half turn finger motion into smoothed
 * look. Init must run first, since it caches half the screen size and the scale to a 1280x720 UI
 * space used to place the on-screen stick graphics.
 */
using UnityEngine;

public class JInputDualTouch : JInput {

    public float moveInputFactor = 0.1f;
    public float lookSpeedFactor = 0.1f;

    Vector2 touchLclickPos;
    Vector2 rawLook;
    Vector2 refLookVel;

    bool isUiClicked;

	[SerializeField] private bool isDigitalInputR;
	[SerializeField] private bool useVirtualJoysitic;

	Vector2 halfScreenRes;

	float screenRatioX;
	float screenRatioY;

	public override void Init (){
		halfScreenRes = new Vector2 (Screen.width, Screen.height) * 0.5f;

		screenRatioX = 1280f / Screen.width;
		screenRatioY = 720f / Screen.height;
	}

    public override void UpdateInput (float deltaT){
        Touch touchL = new Touch();
        Touch touchR = new Touch();

        bool isTouchingL = false;
        bool isTouchingR = false;

        // When several touches fall on one side, the last one in the touch list wins.
        for (int i = 0; i < Input.touchCount; i++) {
            if (Input.touches [i].position.x < Screen.width * 0.5f) {
                touchL = Input.touches [i];
                isTouchingL = true;
            }
            else {
                touchR = Input.touches [i];
                isTouchingR = true;
            }
        }

        if (isTouchingL) {
			isMoveInputOn = true;

            if (touchL.phase == TouchPhase.Began) {
                touchLclickPos = touchL.position;

				if (useVirtualJoysitic){
					// Gives the touch position relative to the screen centre, scaled to UI space;
					// on a 1920-wide screen, x 1440 gives 480 * 0.667 = 320.
					Vector2 pos = touchL.position-halfScreenRes;
					UiControl.ins.r.tr_JoysticOuter.localPosition = new Vector3 (pos.x * screenRatioX, pos.y*screenRatioY, 0);
				}
            } 
			else if (touchL.phase == TouchPhase.Stationary || touchL.phase == TouchPhase.Moved) {
				// The offset from the press point is scaled by moveInputFactor; for example, 15 px
				// right with a factor of 0.1 gives (1.5, 0), which is clamped to length 1 below.
				Vector2 raw = (touchL.position - touchLclickPos) * moveInputFactor;

				// Digital mode zeroes the whole move while the horizontal offset is under 0.2,
				// even if the vertical offset is large.
				if (isDigitalInputR) {
					if (Mathf.Abs (raw.x) < 0.2f) {
						move = Vector2.zero;
					} else {
						move = raw;
					}
				} else {
					move = raw;
				}

				if (useVirtualJoysitic){
					Vector2 pos = touchL.position-halfScreenRes;
					UiControl.ins.r.tr_JoysticInner.localPosition = new Vector3 (pos.x * screenRatioX, pos.y*screenRatioY, 0);
				}
            }
        }
        else {
			isMoveInputOn = false;
			move = Vector2.zero;

			if (useVirtualJoysitic){
				// Releasing recentres the inner knob on the outer ring.
				UiControl.ins.r.tr_JoysticInner.localPosition = UiControl.ins.r.tr_JoysticOuter.localPosition;
			}
        }

		move = Vector2.ClampMagnitude (move, 1);

        if (isTouchingR) {
            if (touchR.phase == TouchPhase.Began) {
                isUiClicked = false;
            }
            else if (touchR.phase == TouchPhase.Stationary || touchR.phase == TouchPhase.Moved) {
                if (isUiClicked) {
                    rawLook = Vector2.zero;
                }
                else {
                    // The finger's per-frame delta is scaled, then smoothed with SmoothDamp over
                    // 0.1 s with speed capped at 20.
                    rawLook = touchR.deltaPosition * lookSpeedFactor;
                    look = Vector2.SmoothDamp (look, rawLook, ref refLookVel, 0.1f, 20, deltaT);
                }
            }
        }
        else {
            // With no right touch, look eases back toward zero.
            isUiClicked = false;
            rawLook = Vector2.zero;
            look = Vector2.SmoothDamp (look, rawLook, ref refLookVel, 0.1f, 20, deltaT);
        }
    }
}
