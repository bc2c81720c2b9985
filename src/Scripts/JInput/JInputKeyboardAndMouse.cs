/*
 * Reads axes and keys each frame. move eases toward the Horizontal and Vertical axes. look follows
 * the mouse only while the left button is held after a press on the right half of the screen while
 * Jui is inactive. Sprint, jump, reload and evade keys are forwarded to the controller.
 */
using UnityEngine;

public class JInputKeyboardAndMouse : JInput {

    [SerializeField] private float lookSpeed = 2;

    bool isMouseClickedRightArea;

    public override void UpdateInput(float deltaT){
        // A factor of deltaT * 30 is 0.5 at 60 fps; below 30 fps it exceeds 1, Lerp clamps it, and
        // move then equals the axes.
        move = Vector2.Lerp(move, new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical")), deltaT * 30);
        isMoveInputOn = move.magnitude > 0.1f;

        if (isLookEnable) {
			if (Input.GetMouseButtonDown (0)) {
                if (Input.mousePosition.x >= Screen.width * 0.5f && !Jui.ins.isJuiActivated)
                    isMouseClickedRightArea = true;
            }

			// The drag must start on the right half; releasing the button clears the flag, and
			// look then decays toward zero.
			if (Input.GetMouseButton (0) && isMouseClickedRightArea) {
				isLookInputOn = true;
                look = Vector2.Lerp(look, new Vector3 (Input.GetAxis ("Mouse X"), Input.GetAxis ("Mouse Y")) * lookSpeed, deltaT * 10);
            } else {
				isLookInputOn = false;
                isMouseClickedRightArea = false;
                look = Vector2.Lerp(look, Vector2.zero, deltaT * 10);

            }
        }
        else {
            look = Vector2.zero;
        }

        // controller must be assigned before these keys are pressed, or the calls throw
        // NullReferenceException.
        if (Input.GetKeyDown(KeyCode.LeftShift))
            controller.Toggle_sprint(true);
        if (Input.GetKeyUp(KeyCode.LeftShift))
            controller.Toggle_sprint(false);

        if (Input.GetKeyDown(KeyCode.Space))
            controller.Jump();

        if (Input.GetKeyDown(KeyCode.R))
            controller.Reload();

        if (Input.GetKeyDown(KeyCode.E))
            controller.Evade();
    }
}
