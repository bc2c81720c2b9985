/*
 * Adds a repeating ripple to an image. Start creates three Image copies of this object's image as
 * its children. Every 0.2 s, Update checks whether root's anchoredPosition is within ±700 on x and
 * ±400 on y; while it is, a looping coroutine starts one copy's tween every 0.4 s, growing it from
 * scale 1 to maxScaleFactor while fading it from maxAlpha to 0. Leaving that area, or disabling
 * the object, stops the coroutines and resets the copies to scale 1 and maxAlpha.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;

public class UiAniImageEmphasize : MonoBehaviour
{
    public AnimationCurve curve_forTween;

    public class ImageIns
    {
        public RectTransform rtr;
        public Image img;
    }

    [SerializeField]
    RectTransform root;

    ImageIns[] imgInss;

    ImageIns origin;

    /// <summary>
    /// Lets OnDisable return early before Start has made the copies.
    /// </summary>
    bool isInitiated;

    public float maxScaleFactor = 3;
    public float maxAlpha = .75f;

    void Awake()
    {
        if (!root)
        {
            root = GetComponent<RectTransform>();
        }
    }

    void Start()
    {
        origin = new ImageIns { img = GetComponent<Image>(), rtr = GetComponent<RectTransform>() };

        imgInss = new ImageIns[3];

        for (int i = 0; i < imgInss.Length; i++)
        {
            // make modify img
            GameObject go = new GameObject("img");
            var img = go.AddComponent<Image>();
            // The copies ignore raycasts, so they don't block clicks on the image.
            img.raycastTarget = false;
            var rtr = go.GetComponent<RectTransform>();

            img.sprite = origin.img.sprite;
            img.color = origin.img.color;
            rtr.sizeDelta = origin.rtr.sizeDelta;
            // Parented under the original, so the copies follow its position.
            JMethod.AttachTo(rtr.gameObject, origin.rtr, Vector3.zero, Vector3.zero, Vector3.one);

            imgInss[i] = new ImageIns { rtr = rtr, img = img };
        }

        isInitiated = true;
    }

    IEnumerator IEnum_updateImgInss()
    {
        while (true)
        {
            for (int i = 0; i < imgInss.Length; i++)
            {
                StartCoroutine("IEnum_updateImgIns", imgInss[i]);
                yield return new WaitForSeconds(0.4f);
            }

            // One round is three starts 0.4 s apart plus this 0.8 s wait, so a new round begins
            // every 2 s.
            yield return new WaitForSeconds(0.8f);
        }
    }

    IEnumerator IEnum_updateImgIns(ImageIns imgIns)
    {
        Color c = imgIns.img.color;

        float t = 0;
        // t counts real seconds, so each tween lasts about 1 s whatever the curve's shape.
        while (t < 1f)
        {
            t += Time.deltaTime;

            float curvedT = curve_forTween.Evaluate(t);
            float scaleFactor = Mathf.Lerp(1f, maxScaleFactor, curvedT);
            float alpha = Mathf.Lerp(maxAlpha, 0f, curvedT);

            imgIns.rtr.localScale = new Vector3(scaleFactor, scaleFactor, 1);
            imgIns.img.color = new Color(c.r, c.g, c.b, alpha);
            yield return null;
        }
    }

    bool isOn;

    void OnEnable()
    {
        // Clearing isOn lets Update restart the loop after the object is re-enabled.
        isOn = false;
    }

    void OnDisable()
    {
        if (!isInitiated)
        {
            return;
        }

        StopAllCoroutines();

        Color c = origin.img.color;

        for (int i = 0; i < imgInss.Length; i++)
        {
            imgInss[i].rtr.localScale = Vector3.one;
            // Copies rest at full maxAlpha and scale 1 until their next tween.
            imgInss[i].img.color = new Color(c.r, c.g, c.b, maxAlpha);
        }
    }

    float t;

    void Update()
    {
        t += Time.deltaTime;
        if (t < 0.2f)
        {
            return;
        }
        t = 0;

        // play anim when show on screen
        var ap = root.anchoredPosition;
        // root is this object's own RectTransform unless another one is assigned.
        if (Mathf.Abs(ap.x) < 700
            && Mathf.Abs(root.anchoredPosition.y) < 400)
        {
            if (!isOn)
            {
                isOn = true;
                StartCoroutine("IEnum_updateImgInss");
            }
        }
        else
        {
            if (isOn)
            {
                isOn = false;
                // Called directly to stop and reset the copies while the object stays enabled.
                OnDisable();
            }
        }
    }
}
