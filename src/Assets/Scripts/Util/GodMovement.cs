/*
 * Moves and turns the object freely through one endless coroutine that steps once per fixed
 * update. Position changes are written straight into Rigidbody.position, and gravity is switched
 * by useGravity. Android reads touches; every other platform falls to the default branch, which
 * reads keyboard axes and mouse look. Speeds are set in units per hour and converted once at
 * start.
 */
using UnityEngine;
using System.Collections;

public class GodMovement : MonoBehaviour
{
    private float walkSpeedPerSec;
    private float runSpeedPerSec;
    public float walkSpeedPerHour = 6;
    public float runSpeedPerHour = 20;
    public bool useGravity;

    private IEnumerator Start()
    {
        Transform tr = transform;
        Rigidbody rigid = GetComponent<Rigidbody>();
        rigid.useGravity = useGravity;
        Vector2 moveInput = Vector2.zero;
        Vector2 lookInput = Vector2.zero;
        float angX = 0f;
        float angY = 0f;

        // The hour values are multiplied by 1000 and divided by 3600, so 6 gives about 1.67 and 20
        // about 5.56 per second.
        walkSpeedPerSec = walkSpeedPerHour * 1000 / 60 / 60;
        runSpeedPerSec = runSpeedPerHour * 1000 / 60 / 60;

        switch( Application.platform )
        {
            default:
                while ( true )
                {
                    moveInput = new Vector2( Input.GetAxis( "Horizontal" ), Input.GetAxis( "Vertical" ) );

                    if( Input.GetKey( KeyCode.LeftShift ) )
                    {
                        // Holding left Shift switches from walk speed to run speed. Movement
                        // follows the object's own forward and right axes, so it includes pitch.
                        rigid.position += ( tr.forward * moveInput.y + tr.right * moveInput.x ) * Time.fixedDeltaTime * runSpeedPerSec;    
                    }
                    else
                    {
                        rigid.position += ( tr.forward * moveInput.y + tr.right * moveInput.x ) * Time.fixedDeltaTime * walkSpeedPerSec;
                    }

                    // The view turns only while the left mouse button is held. The lerp eases
                    // lookInput toward the mouse axes, and pitch is clamped to ±70 degrees.
                    if ( Input.GetMouseButton( 0 ) )
                    {
                        lookInput = Vector2.Lerp( lookInput, new Vector2( Input.GetAxis( "Mouse X" ), Input.GetAxis( "Mouse Y" ) ), Time.fixedDeltaTime * 10f );
                        angX -= lookInput.y * Time.fixedDeltaTime * 300f;
                        angY += lookInput.x * Time.fixedDeltaTime * 300f;
                        angX = Mathf.Clamp( angX, -70f, 70f );
                        tr.eulerAngles = new Vector3( angX, angY, 0 );
                    }
                    yield return new WaitForFixedUpdate();
                }
            case RuntimePlatform.Android:
                // The two touch values live outside the loop, so each one keeps the last touch
                // seen on its half of the screen between steps.
                Vector2 touchLclickPos = Vector2.zero;
                Touch touchR = new Touch();
                Touch touchL = new Touch();
                while ( true )
                {
                    lookInput = Vector3.zero;
                    moveInput = Vector3.zero;
                
                    for( int i = 0; i < Input.touchCount; i++ )
                    {
                        // Touches on the left half drive movement and touches on the right half
                        // drive looking.
                        if ( Input.touches[i].position.x < Screen.width * 0.5f )
                        {
                            touchL = Input.touches[i];
                        }
                        else
                        {
                            touchR = Input.touches[i];
                        }
                    }

                    if ( touchL.phase == TouchPhase.Began )
                    {
                        touchLclickPos = touchL.position;
                    }
                    if ( touchL.phase == TouchPhase.Moved || touchL.phase == TouchPhase.Stationary )
                    {
                        // The left touch works as a virtual stick measured from where it began. A
                        // 30-pixel drag right gives 0.6, and the result is clamped to length 1.
                        moveInput = (touchL.position - touchLclickPos) * 0.02f;
                    }
                    if ( touchR.phase == TouchPhase.Moved || touchR.phase == TouchPhase.Stationary )
                    {
                        // The right touch's frame delta is scaled by 0.5 and clamped to 1 before
                        // it turns pitch and yaw.
                        lookInput = touchR.deltaPosition * 0.5f;
                    }

                    moveInput = Vector2.ClampMagnitude( moveInput, 1 );
                    lookInput = Vector2.ClampMagnitude( lookInput, 1 );
                    rigid.position += ( tr.forward * moveInput.y + tr.right * moveInput.x ) * Time.fixedDeltaTime * 5f;

                    if ( lookInput != Vector2.zero )
                    {
                        angX -= lookInput.y * Time.deltaTime * 300f;
                        angY += lookInput.x * Time.deltaTime * 300f;
                        angX = Mathf.Clamp( angX, -70f, 70f );
                    }

                    // The rotation eases toward the target angles instead of snapping, at a
                    // fraction of fixedDeltaTime × 15 per step.
                    rigid.rotation = Quaternion.Lerp( rigid.rotation, Quaternion.Euler( angX, angY, 0 ), Time.fixedDeltaTime * 15f );
                    yield return new WaitForFixedUpdate();
                }
        }
    }
}
