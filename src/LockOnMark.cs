/*
 * Drives a three-state lock-on marker over a target. Every 0.1 s UpdateFindTarget scans the static
 * uiMark_enemies list while Deactivated and calls Activate for a mark whose losAng is under 15.
 * While Activated, each scan adds 0.03 to progress and prints it as a percentage, and LateUpdate
 * plays a beep that speeds up with progress, blinks the triangle line, and calls LockedOn once
 * progress reaches 1. LockedOn publishes the target in the static lockedOnActor after a 0.4 s
 * delay. Losing the target transform, or losAng reaching 15, calls Deactivate, which cancels
 * pending LeanTween calls and clears lockedOnActor.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class LockOnMark : MonoBehaviour
{
    [SerializeField] private AudioClip ac_progress;
    [SerializeField] private AudioClip ac_lockedOn;

    [SerializeField] private Transform root_lockOnMark;

    [SerializeField] private Text txt_lockOnInfo;

    public enum State { Deactivated, Activated, LockedOn }
    public State state;

    /// <summary>
    /// Static, so the list is shared by every instance and read by UpdateFindTarget on each scan.
    /// </summary>
    public static List<UiMark> uiMark_enemies = new List<UiMark>();

    UiMark trackingUiMark;
    /// <summary>
    /// Static; it is set only inside LockedOn's delayed call and cleared by Deactivate.
    /// </summary>
    public static Actor lockedOnActor;

    #region progress
    float _progress;                    // 중심 레이더 포착률.   0 ~ 1
    public float progress               // 중심 레이더 포착률 프로퍼티
    {
        get { return _progress; }
        // No clamping here; UpdateFindTarget applies Mathf.Min to keep the value at or below 1.
        set { _progress = value; }
    }
    #endregion

    Transform tr;

    AudioSource aSource;

    void Awake()
    {
        tr = transform;
        aSource = GetComponent<AudioSource>();
    }

    float t;                    // 사운드 처리인자
    
    float t1;
    /// <summary>
    /// t2 throttles the target search to one scan per 0.1 s.
    /// </summary>
    float t2;

    void Start()
    {
        // Both lines are built in Start, so Activate or Deactivate called before Start would reach
        // null line objects.
        line_circle = new JLine_circle(.1f, Color.green, tr, 24, 275);
        line_lockOn = new JLine_triangle(.2f, Color.red, root_lockOnMark, 25);
    }

    JLine_circle line_circle;
    JLine_triangle line_lockOn;
    

    // 방법
    // Activated -> UpdateLockOnMark (progress 진행) -> 100% 완료

    public void Activate(UiMark _uiMark)
    {
        state = State.Activated;
        trackingUiMark = _uiMark;

        progress = 0;
        t = 0f;
        line_circle.SetWidth(.1f);
        line_lockOn.SetWidth(.15f);
        line_circle.SetColor(new Color(1, 0, 0, 1));
        
        root_lockOnMark.gameObject.SetActive(false);
    }

    public void Deactivate()
    {
        // Cancelling here removes the blink calls and any pending LockedOn callback, so a target
        // lost during the 0.4 s delay never becomes lockedOnActor.
        LeanTween.cancel(gameObject);
        state = State.Deactivated;
        lockedOnActor = null;
        line_circle.SetWidth(.1f);
        line_lockOn.SetWidth(.15f);
        line_circle.SetColor(new Color(0, 1, 0, 0.3f));

        root_lockOnMark.gameObject.SetActive(false);
    }

    public void LockedOn()
    {
        state = State.LockedOn;

        // State changes at once, so the Activated branch stops beeping while the 0.4 s delay runs.
        LeanTween.delayedCall(gameObject, 0.4f, () =>
        {
            txt_lockOnInfo.text = "Locked On";
            line_circle.SetWidth(.15f);
            line_lockOn.SetWidth(.35f);

            aSource.PlayOneShot(ac_lockedOn);
            
            // 타겟 획득
            lockedOnActor = trackingUiMark.uiMarkCtrl.actor;
        });
    }

    void LateUpdate()
    {
        // find lock on targets
        t2 += Time.deltaTime;
        // At +0.03 per scan, progress goes from 0 to 1 in 34 scans (0.03 × 33 = 0.99, then
        // clamped), a little over 3.4 s.
        if (t2 > 0.1f)
        {
            t2 = 0;
            UpdateFindTarget(0.1f);
        }

        switch (state)
        {
            case State.Deactivated:
                break;
            case State.Activated:
                if (trackingUiMark.targetTr == null)
                {
                    Deactivate();
                    return;
                }

                // The beep rate rises from 1 per second at progress 0, to 4 at 0.5, to 7 at 1.
                t += Mathf.Lerp(1, 7f, progress) * Time.deltaTime;

                if (t > 1f)
                {
                    t = 0f;
                    // Drops the previous blink calls so two blinks never overlap.
                    LeanTween.cancel(gameObject);
                    aSource.PlayOneShot(ac_progress);

                    // Mathf.Lerp clamps its factor, so at progress 0 the line hides after 0.105 s,
                    // and from progress 0.7 upward it hides at once; in both cases it comes back
                    // 0.1 s later.
                    LeanTween.delayedCall(gameObject, Mathf.Lerp(0.15f, 0f, progress + 0.3f), () =>
                    {
                        line_lockOn.lr.enabled = false;
                    });

                    LeanTween.delayedCall(gameObject, Mathf.Lerp(0.15f, 0f, progress + 0.3f) + 0.1f, () =>
                    {
                        line_lockOn.lr.enabled = true;
                    });
                    
                    // full
                    if (progress >= 1f)
                    {
                        // LockedOn changes the state, so this call happens once per lock.
                        LockedOn();
                    }
                }

                DrawLockOnMark();
                break;
            case State.LockedOn:
                if (trackingUiMark.targetTr == null)
                {
                    Deactivate();
                    return;
                }

                DrawLockOnMark();
                break;
            default:
                break;
        }

    }
    
    void UpdateFindTarget(float deltaT)
    {
        if (state == State.Deactivated)
        {
            // 근처 타겟 있는지 체크
            UiMark nearestEnemy = null;
            for (int i = 0; i < uiMark_enemies.Count; i++)
            {
                // The last qualifying mark in the list wins, not the one with the smallest angle.
                if (uiMark_enemies[i].losAng < 15)
                {
                    nearestEnemy = uiMark_enemies[i];
                }
            }

            // Uses Unity's object-to-bool conversion, so a destroyed mark also counts as no
            // target.
            if (nearestEnemy)
            {
                Activate(nearestEnemy);
            }
        }
        else
        {
            // 대상이 화면 내에 있는지 판별
            if (trackingUiMark.losAng < 15f)
            {
                // 화면 안에 있으면  progress 진행률 판별
                if (state == State.Activated)
                {
                    progress += 0.03f;
                    progress = Mathf.Min(progress, 1);

                    txt_lockOnInfo.text = (progress * 100f).ToString("0") + "%";
                }
            }
            else
            {
                // 밖으로 벗어나면 roll back
                Deactivate();
            }
        }
    }

    void DrawLockOnMark()
    {
        root_lockOnMark.gameObject.SetActive(true);
        // Moves the marker onto the sphere from GetCanvasPos each frame while in Activated or
        // LockedOn.
        root_lockOnMark.position = GetCanvasPos(trackingUiMark.targetTr.position);
    }

    public Canvas canvas;
    public Transform ctrl;
    public Transform camTr;
    public JLine jline;

    Vector3 GetCanvasPos(Vector3 pos)
    {
        // Projects the target onto a sphere of radius 35 around the camera; a target 100 units
        // straight ahead maps to 35 units straight ahead.
        return camTr.position + (pos - camTr.position).normalized * 35f;
    }
}
