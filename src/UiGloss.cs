/*
 * Slides anchoredPosition from pos1 to pos2 along curve; t advances 0.8 per second and wraps to 0
 * once past 1.2, so each pass takes 1.5 s, and tOffset shifts the start on every enable.
 */
using UnityEngine;

public class UiGloss : MonoBehaviour
{
    [SerializeField]
    float tOffset;

    [SerializeField]
    Vector2 pos1 = new Vector2(-150, 0);

    [SerializeField]
    Vector2 pos2 = new Vector2(150, 0);

    [SerializeField]
    AnimationCurve curve;

    RectTransform rt;

    float t;

    void Awake()
    {
        t = tOffset;
        rt = GetComponent<RectTransform>();
    }

    void OnEnable()
    {
        t = tOffset;
    }

    void Update()
    {
        t += Time.deltaTime * 0.8f;
        rt.anchoredPosition = Vector2.Lerp(pos1, pos2, curve.Evaluate(t));

        // Between t = 1 and 1.2 the curve is sampled past its usual end, which adds a pause before
        // the next sweep.
        if (t > 1.2f)
        {
            t = 0;
        }
    }
}
