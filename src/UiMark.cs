/*
 * Draws a marker for one target on a canvas. Init copies the target, offset, name and color from a
 * UiMarkController and the UiMarkManager's per-type table, and outside Platformer2D adds enemy
 * marks to LockOnMark's list. Update places the mark each frame by mode: a screen-space position
 * for Platformer2D and Fps, and in Flight a point 30 units toward the target, or an edge arrow
 * when the target is out of the 18° cone. Hp bar and distance text refresh only every
 * updateInterval seconds through the shared t timer. OnHit shows the mark and fades it out.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System.Collections.Generic;

public class UiMark : MonoBehaviour
{
    public enum Mode
    {
        Fps,
        Flight,
        Platformer2D
    }

    #region Public Member Fields
    public enum Type : int
    {
        Ally,
        Enemy,
        Portal,
        Objective,
        Dialogue,
        Quest,
        QuestStarted
    }
    /// <summary>
    /// Angle between the local controllable's forward and the target, refreshed in Flight mode even
    /// while the mark is hidden.
    /// </summary>
    public float losAng;
    #endregion

    #region Private Member Fields

    const float hitUiTime = 1.5f;
    const float updateInterval = 0.2f;
    #endregion

    #region Methods

    public void OnHit()
    {
        StopCoroutine("IEnum_onHit");
        StartCoroutine("IEnum_onHit");
    }

    IEnumerator IEnum_onHit()
    {
        // Shows fully, holds for hitUiTime, then fades; t drops by twice the frame time, so the
        // fade takes about 0.5 s.
        cv.alpha = 1f;
        yield return new WaitForSeconds(hitUiTime);
        float t = 1f;
        while (t > 0f)
        {
            t -= (Time.deltaTime * 2f);
            cv.alpha = t;
            yield return null;
        }
        // The loop can end with t below zero, so alpha is set to exactly zero.
        cv.alpha = 0f;
    }
    #endregion

    Controllable localCtrl;
    Transform localCtrlTr;
    Transform canvasTr;
    Transform camTr;
    float markOffsetY;
    Transform tr;
    Camera cam;

    CanvasGroup cv;
    Mode mode;
    bool isEnemy = true;
    [SerializeField]
    GameObject uiRootGo;
    [SerializeField]
    Text txt_targetName;
    [SerializeField]
    Text txt_distance;
    [SerializeField]
    Image img_hpBar;

    [SerializeField]
    Transform tr_normalMark;
    [SerializeField]
    Transform tr_dirMark;

    [HideInInspector]
    public UiMarkController uiMarkCtrl;
    [HideInInspector]
    public Transform targetTr;

    float resolRatioInverseX;
    float resolRatioInverseY;
    float halfScreenW;
    float halfScreenH;

    void Awake()
    {
        tr = transform;
        cv = uiRootGo.GetComponent<CanvasGroup>();

        // The ratio is squared: at 1920 px wide, 1280/1920 is 0.667 and the factor is about 0.444;
        // the Y factor works the same with 720.
        resolRatioInverseX = 1280f / (Screen.width) * (1280f / (Screen.width));
        resolRatioInverseY = 720f / (Screen.height) * (720f / (Screen.height));

        // Screen coordinates are shifted by half the screen so the center maps to the local
        // origin.
        halfScreenW = (float)Screen.width * 0.5f;
        halfScreenH = (float)Screen.height * 0.5f;
    }

    public void Init(Camera _cam, UiMarkController _uiMarkCtrl, Mode _mode, bool _isShownAlways)
    {
        cam = _cam;
        camTr = cam.transform;
        localCtrl = GameManager.ins.localCtrl;
        mode = _mode;
        // Only the Enemy type counts as an enemy for LockOnMark registration and self-removal.
        isEnemy = _uiMarkCtrl.type == Type.Enemy;
        canvasTr = GetComponentInParent<Canvas>().transform;
        uiMarkCtrl = _uiMarkCtrl;
        markOffsetY = _uiMarkCtrl.markOffsetY;
        targetTr = _uiMarkCtrl.tr;

        name = _uiMarkCtrl.displayedName;

        // The mark's type must have an entry in the manager's table or this lookup throws.
        var c = UiMarkManager.ins.uiMarks[_uiMarkCtrl.type].color;

        if(txt_targetName)
        {
            txt_targetName.color = c;
            txt_targetName.text = _uiMarkCtrl.displayedName;
        }

        if(tr_normalMark)
            tr_normalMark.GetComponent<Image>().color = c;

        if(tr_dirMark)
            tr_dirMark.GetComponent<Image>().color = c;

        switch(mode)
        {
            // Platformer2D marks keep their prefab alpha and are not registered as lock-on
            // targets.
            case Mode.Platformer2D:
                break;

            default:
                if (isEnemy)
                    LockOnMark.uiMark_enemies.Add(this);

                // Marks not shown always start invisible until something such as OnHit raises the
                // alpha.
                cv.alpha = _isShownAlways ? 1 : 0;
                break;
        }
    }

    #region CTY
    float t = 0f;

    void Update()
    {
        // Does nothing until Init has set the camera.
        if(!camTr)
            return;

        switch(mode)
        {
            case Mode.Platformer2D:
                Vector3 screenPos = cam.WorldToScreenPoint(targetTr.position + Vector3.up * markOffsetY);
                tr.localPosition = new Vector3((screenPos.x - halfScreenW) * resolRatioInverseX, (screenPos.y - halfScreenH) * resolRatioInverseY, 0);

                if (uiMarkCtrl.hp != null)
                    img_hpBar.fillAmount = uiMarkCtrl.hp.c / uiMarkCtrl.hp.m;
                
                break;

            case Mode.Fps:

                // A hidden mark skips all work, including positioning.
                if (cv.alpha <= 0.01f)
                    return;

                bool rangeOn = false;
                var localPoint = camTr.InverseTransformPoint(targetTr.position);
                // A positive z in camera space means the target is in front of the camera.
                rangeOn = localPoint.z > 0;

                if (rangeOn)
                {
                    // update pos
                    screenPos = cam.WorldToScreenPoint(targetTr.position + Vector3.up * markOffsetY);
                    tr.localPosition = new Vector3((screenPos.x - halfScreenW) * resolRatioInverseX, (screenPos.y - halfScreenH) * resolRatioInverseY, 0);

                    t += Time.deltaTime;
                    // Position updates every frame, but hp and distance only once t passes 0.2 s.
                    if (t < updateInterval)
                        return;
                    t = 0f;

                    if (rangeOn)
                    {
                        if (uiMarkCtrl.hp != null)
                            img_hpBar.fillAmount = uiMarkCtrl.hp.c / uiMarkCtrl.hp.m;

                        if (txt_distance)
                            txt_distance.text = (Vector3.Distance(targetTr.position, camTr.position)).ToString();
                    }
                }
                else
                {
                    // A target behind the camera moves the mark 1000 units up, out of view.
                    tr.localPosition = Vector3.up * 1000f;
                }

                break;

            case Mode.Flight:


                // check if dead
                if (targetTr == null)
                {
                    // When the target is destroyed, an enemy mark takes itself out of the lock-on
                    // list and destroys itself; other marks just stop updating.
                    if (isEnemy)
                    {
                        LockOnMark.uiMark_enemies.Remove(this);
                        Destroy(gameObject);
                    }

                    return;
                }

                losAng = Vector3.Angle(localCtrl.tr.forward, targetTr.position - localCtrl.tr.position);
                if (cv.alpha <= 0.01f)
                    return;

                rangeOn = false;
                localPoint = camTr.InverseTransformPoint(targetTr.position);

                // The target must be in front and within 18° of the controllable's forward to
                // count as in range.
                rangeOn = (localPoint.z > 0) && (losAng < 18f);
                

                if (rangeOn)
                {
                    // update pos
                    var pos = camTr.position + (targetTr.position - camTr.position).normalized * 30;
                    // The mark sits 30 units from the camera along the line to the target,
                    // converted into canvas space.
                    tr.localPosition = canvasTr.InverseTransformPoint(pos);

                    tr_normalMark.gameObject.SetActive(true);
                    tr_dirMark.gameObject.SetActive(false);

                    t += Time.deltaTime;
                    if (t < updateInterval)
                        return;

                    t = 0f;

                    if (rangeOn)
                    {
                        if (uiMarkCtrl.hp != null)
                            img_hpBar.fillAmount = uiMarkCtrl.hp.c / uiMarkCtrl.hp.m;

                        if (txt_distance)
                            txt_distance.text = (Vector3.Distance(targetTr.position, camTr.position)).ToString();
                    }
                }
                else
                {
                    var pos = camTr.position + (targetTr.position - camTr.position).normalized * 30;
                    pos = canvasTr.InverseTransformPoint(pos);

                    // Out of range, the direction is flattened onto the canvas plane and pushed to
                    // radius 290, so a target to the right puts the arrow at (290, 0, 0).
                    tr.localPosition = new Vector3(pos.x, pos.y, 0).normalized * 290;
                    // Turns the arrow to point outward from the center along that direction.
                    tr_dirMark.localRotation = Quaternion.LookRotation(tr.localPosition - Vector3.zero) * Quaternion.Euler(0, 90f, 90f);

                    tr_normalMark.gameObject.SetActive(false);
                    tr_dirMark.gameObject.SetActive(true);
                }

                break;
        }
    }
    #endregion
}
