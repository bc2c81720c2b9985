/*
 * Scene-wide holder for the shared line material; JLine.MakeLr reads it through ins.
 */
using UnityEngine;

public class JLineManager : MonoBehaviour
{
    public static JLineManager ins;

    public Material mat_line;

    void Awake()
    {
        // The last instance to wake overwrites ins.
        ins = this;
    }
}
