/*
 * Trigger volume that forces a human pawn into a named animation while inside, then fires
 * checkType on exit so the animator picks its state again.
 */
using UnityEngine;

/// <summary>
/// 숙여야
/// </summary>
public class PlatformForceAnim : MonoBehaviour
{
    public string ani;
    public float crossFadeT = 0.15f;

    public void OnTriggerEnter(Collider col)
    {
        if (col.gameObject.layer == 8)
        {
            PawnHuman ph = col.GetComponent<PawnHuman>();

            if (ph)
            {
                // The crossFadeT time controls how quickly the pawn blends into the forced state
                // on entry.
                ph.anim.CrossFade(ani, crossFadeT);
            }

        }
    }

    public void OnTriggerExit(Collider col)
    {
        if (col.gameObject.layer == 8)
        {
            PawnHuman ph = col.GetComponent<PawnHuman>();

            // Non-pawn layer-8 colliders are ignored on both enter and exit.
            if (ph)
                ph.anim.SetTrigger("checkType");
        }
    }
}
