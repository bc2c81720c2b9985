using UnityEngine;

public class Platform : MonoBehaviour
{
    protected Transform tr;

    // Use this for initialization
    protected void Awake()
    {
        tr = transform;
    }
}
