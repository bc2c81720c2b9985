/*
 * Draws shapes on an already assigned LineRenderer: a red circle of radius 270 at Start, plus
 * rectangle and triangle helpers. Each helper resizes the point list to its own shape.
 */
using UnityEngine;

public class JLine1 : MonoBehaviour {

    public LineRenderer lr;

    private float Theta;
    private float ThetaScale;
    private float radius;
    int Size;

    void Start()
    {
        // A uniform width of 0.1 and red at both ends.
        lr.SetWidth(0.1f, 0.1f);
        lr.SetColors(Color.red, Color.red);

        MakeCircle(10);
    }

    /// <summary>
    /// 각도당 포지션
    /// </summary>
    /// <param name="posCnt"></param>
    private void MakeCircle(int posCnt)
    {
        Theta = 0;
        // This is 15/360 of a turn, so each step advances 15 degrees. Size comes to about 25,
        // giving roughly 26 points that wrap slightly past a full circle.
        ThetaScale = 1f / 360*15;
        Size = (int)((1f / ThetaScale) + 1f);
        // The radius is fixed here at 270 whatever the caller passes.
        radius = 270;

        lr.positionCount = Size + 1;
        lr.SetPositions(new Vector3[Size + 1]);
        for (int i = 0; i < Size + 1; i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = radius * Mathf.Cos(Theta);
            float y = radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y));
        }
    }

    /// <summary>
    /// 각도당 포지션
    /// </summary>
    /// <param name="_radius"></param>
    private void SetRadius(float _radius)
    {
        // Assumes MakeCircle has already sized the point list; the angle keeps accumulating from
        // where it last stopped.
        radius = _radius;
        for (int i = 0; i < Size + 1; i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = radius * Mathf.Cos(Theta);
            float y = radius * Mathf.Sin(Theta);
            lr.SetPosition(i, new Vector3(x, y));
        }
    }

    /// <summary>
    /// The corners go min, then up to max.y, then max, then down to min.y, and back to min, so five
    /// points close the loop.
    /// </summary>
    public void MakeRect(Vector3 min, Vector3 max)
    {
        lr.positionCount = 5;
        lr.SetPositions(new Vector3[5]);
        lr.SetPosition(0, min);
        lr.SetPosition(1, new Vector3(min.x, max.y, min.z));
        lr.SetPosition(2, max);
        lr.SetPosition(3, new Vector3(max.x, min.y, max.z));
        lr.SetPosition(4, min);
    }

    /// <summary>
    /// Expects five existing positions, so MakeRect must run first. All corners are flattened to
    /// min.z.
    /// </summary>
    public void UpdateRect(Vector3 min, Vector3 max)
    {
        lr.SetPosition(0, new Vector3(min.x, min.y, min.z));
        lr.SetPosition(1, new Vector3(min.x, max.y, min.z));
        lr.SetPosition(2, new Vector3(max.x, max.y, min.z));
        lr.SetPosition(3, new Vector3(max.x, min.y, min.z));
        lr.SetPosition(4, new Vector3(min.x, min.y, min.z));
    }

    /// <param name="_length">꼭지점 위치</param>
    public void MakeTris(float _length, Transform _root = null)
    {
        // A null _root unparents the renderer, so the zeroed local position becomes a world
        // position.
        lr.transform.parent = _root;
        lr.transform.localPosition = Vector3.zero;

        lr.positionCount = 5;
        lr.SetPositions(new Vector3[5]);
        float x2 = _length * Mathf.Cos(Mathf.PI / 6);
        // Uses the same corner maths as JLine_triangle: apex at (0, L) and lower corners at
        // (±0.866·L, -0.5·L).
        float y2 = _length * Mathf.Cos(Mathf.PI / 3);

        lr.SetPosition(0, new Vector3(0, _length));
        lr.SetPosition(1, new Vector3(x2, -y2));
        lr.SetPosition(2, new Vector3(-x2, -y2));
        lr.SetPosition(3, new Vector3(0, _length));
        lr.SetPosition(4, new Vector3(x2, -y2));
    }
}
