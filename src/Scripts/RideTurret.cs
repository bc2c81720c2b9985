/*
 * Rotates a ridden turret from the rider's move input; move.x turns the y-axis root and move.y
 * tilts the x-axis root, while look is ignored.
 */
using UnityEngine;

public class RideTurret : Ride {

    public Transform yAxisRoot;
    public Transform xAxisRoot;

    float angX;
    float angY;

    protected override void Awake ()
    {
        base.Awake ();
    }

    void Start(){
        isLocal = IsLocal ();
        SlotItemStatic.LinkPrefab (s.thingSs, this);
        btnThings [0].InitInstance (this, btnThings [0].s);    
    }

    public override void ApplyInput (Vector2 _move, Vector2 _look, float _deltaT)
    {
        // The rate is 100 degrees per second per unit of input, and angles build up without a
        // limit; for example, move.x = 1 held for 0.5 s adds 50 degrees.
        angX -= _move.y * 100 * _deltaT;
        angY += _move.x * 100 * _deltaT;

        yAxisRoot.localRotation = Quaternion.Euler (-90, angY, 0);
        xAxisRoot.localRotation = Quaternion.Euler (angX, 0, 0);    
    }    
}
