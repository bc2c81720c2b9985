/*
 * A serializable pair of float bounds; the constructor stores them without checking that min ≤
 * max.
 */
using UnityEngine;

[System.Serializable]
public class MinMax
{
    public float min;
    public float max;
    public MinMax( float _min, float _max )
    {
        min = _min;
        max = _max;
    }
}
