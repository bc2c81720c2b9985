/*
 * Abstract base component offering an overridable, empty UpdateInput hook.
 */
using UnityEngine;

public abstract class Body : MonoBehaviour
{
    public virtual void UpdateInput()
    {
    }
}
