/*
 * Keyboard-driven hover vehicle. Update reads the Vertical and Horizontal axes, and FixedUpdate
 * applies them as forward force and yaw torque. FixedUpdate also adds upward acceleration whenever
 * ground lies within hoverHeight.
 */
using UnityEngine;

public class HoverMotor : MonoBehaviour {
    public float speed = 90f;
    public float turnSpeed = 5f;
    public float hoverForce = 65f;
    public float hoverHeight = 3.5f;
	
    private float powerInput;
    private float turnInput;
    private Rigidbody carRigidbody;

    void Awake() {
        carRigidbody = GetComponent<Rigidbody>();
    }
	
	void Update()
	{
		powerInput = Input.GetAxis("Vertical");
		turnInput = Input.GetAxis("Horizontal");
	}

	void FixedUpdate()
	{
		Ray ray = new Ray(this.transform.position, -transform.up);
		RaycastHit hit;

		if (Physics.Raycast(ray, out hit, hoverHeight))
		{
            print(hit.transform.name);
			// Lift grows linearly as the craft nears the ground. For example, a hit at 1.75 of 3.5
			// gives 0.5 × 65 = 32.5.
			float proportionalHeight = (hoverHeight - hit.distance) / hoverHeight;
			Vector3 appliedHoverForce = Vector3.up * proportionalHeight * hoverForce;
			carRigidbody.AddForce(appliedHoverForce, ForceMode.Acceleration);
		}

        // Thrust and torque are applied in local axes even when no ground is detected.
        carRigidbody.AddRelativeForce(0f, 0f, powerInput * speed);
        carRigidbody.AddRelativeTorque(0f, turnInput * turnSpeed, 0f);
    }
}
