/*
 * Builds outline shapes with LineRenderer: a shared base creates a child object with a renderer,
 * width and colour, and subclasses fill in circle or triangle points. Points are in the child's
 * local space, so moving the root moves the shape.
 */
using UnityEngine;
using UnityEngine.Rendering;

/// <summary>
/// Subclasses must call MakeLr before anything else, since lr and tr stay null until it runs.
/// </summary>
public abstract class JLine {

    public LineRenderer lr;
    public Transform tr;


    protected JLine()
    {
        
    }

    /// <summary>
    /// Requires JLineManager.ins to exist already, because the material comes from it.
    /// </summary>
    public void MakeLr(string _name, float _width, Color _color, Transform _root)
    {
        GameObject go = new GameObject(_name);
        tr = go.transform;
        tr.parent = _root;
        tr.localPosition = Vector3.zero;
        tr.localScale = Vector3.one;

        lr = go.AddComponent<LineRenderer>();
        // Local space keeps the points relative to the created child, which sits at the root's
        // origin with unit scale.
        lr.useWorldSpace = false;
        lr.lightProbeUsage = LightProbeUsage.Off;
        lr.material = JLineManager.ins.mat_line;

        SetWidth(_width);
        SetColor(_color);
    }

    public void SetWidth(float _width)
    {
        lr.startWidth = _width;
        lr.endWidth = _width;
    }

    public void SetColor(Color _color)
    {
        lr.startColor = _color;
        lr.endColor = _color;
    }
}

/// <summary>
/// A ring of points in the local XY plane, placed at equal angle steps.
/// </summary>
public class JLine_circle : JLine
{
    private float Theta;
    private float ThetaScale;
    int Size;

    public JLine_circle(float _width, Color _color, Transform _root, int posCnt, float _radius)
    {
        MakeLr("circle", _width, _color, _root);

        // 각도당 포지션
        Theta = 0;
        // The step is a fraction of a full turn. For example, posCnt 4 gives ThetaScale 0.25, Size
        // 5 and 6 positions, placed at 90, 180, 270, 360, 450 and 540 degrees, so the last points
        // overlap the first and close the ring.
        ThetaScale = 1f / posCnt;
        Size = (int)((1f / ThetaScale) + 1f);

        lr.positionCount = Size + 1;
        lr.SetPositions(new Vector3[Size + 1]);
        for (int i = 0; i < Size + 1; i++)
        {
            // The angle grows before it is used, so the first point sits one step past angle zero.
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = _radius * Mathf.Cos(Theta);
            float y = _radius * Mathf.Sin(Theta);

            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }

    /// <summary>
    /// Relies on Size and ThetaScale from the constructor, and rewrites every existing point at the
    /// new radius.
    /// </summary>
    public void SetRadius(float _radius)
    {
        for (int i = 0; i < Size + 1; i++)
        {
            Theta += (2.0f * Mathf.PI * ThetaScale);
            float x = _radius * Mathf.Cos(Theta);
            float y = _radius * Mathf.Sin(Theta);

            lr.SetPosition(i, new Vector3(x, y, 0));
        }
    }
}

/// <summary>
/// An equilateral triangle centred on the origin, with its apex at (0, _length) and each corner at
/// distance _length from the centre.
/// </summary>
public class JLine_triangle : JLine
{
    public JLine_triangle(float _width, Color _color, Transform _root, float _length)
    {
        MakeLr("triangle", _width, _color, _root);

        lr.positionCount = 5;
        lr.SetPositions(new Vector3[5]);
        // cos(30°) and cos(60°) place the two lower corners at (±0.866·L, -0.5·L).
        float x2 = _length * Mathf.Cos(Mathf.PI / 6);
        float y2 = _length * Mathf.Cos(Mathf.PI / 3);

        lr.SetPosition(0, new Vector3(0, _length));
        lr.SetPosition(1, new Vector3(x2, -y2));
        lr.SetPosition(2, new Vector3(-x2, -y2));
        // The apex and the first lower corner are repeated so that the outline closes back over
        // its first edge.
        lr.SetPosition(3, new Vector3(0, _length));
        lr.SetPosition(4, new Vector3(x2, -y2));
    }
}
