/*
 * Drives the on-screen HUD and touch controls for one Controllable. Awake publishes the instance
 * through `ins` and records each attack button's starting color. Init binds the controller, caches
 * its hp and stamina, and starts the loop that looks for interactables. Update refreshes the bars
 * on a fixed interval. Input handlers do nothing while `isEnable` is false and otherwise forward
 * to the controller. The damage and buff overlays are fade coroutines whose handles are kept, so
 * starting a new fade cancels the one still running.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;

public class UiControl : MonoBehaviour
{
    [System.Serializable]
    public class R
    {
        public Image img_hpBar;
        public Image img_staminaBar;
        public CanvasRenderer cr_dmg;
        public CanvasRenderer cr_buff;
        public CanvasRenderer cr_areaWarning;
        public GameObject[] atkBtns;
        public Image[] attackBtnImgs;
        public Image img_hand;

        public Text txt_speed;
        public GameObject interactBtn;
        public Transform tr_JoysticOuter;
        public Transform tr_JoysticInner;
    }



    /// <summary>
    /// Scene references assigned in the inspector; Awake and most handlers read them without null
    /// checks.
    /// </summary>
    public R r;
    /// <summary>
    /// Set in Awake, so when several instances exist the last one to wake is the one reachable
    /// here.
    /// </summary>
    public static UiControl ins;
    [SerializeField] bool checkInteractable;

    public bool isEnable = true;

    Controllable ctrl;
    Pawn localPawn;
    [HideInInspector]
    public Interactable interactable;
    [HideInInspector]
    public Thing holdingPickup;
    [SerializeField]
    Color[] attackBtnImgColors;


    #region fields

    SlotItem si;
    StatS hp;
    StatS stamina;
    #endregion

    #region UpdateUI

    [SerializeField]
    float uiUpdateInterval = 0.3f;
    /// <summary>
    /// Seconds since the last bar refresh.
    /// </summary>
    float t = 0;
    #endregion

    void Update()
    {
        // At 60 fps (about 0.0167 s per frame) with the default 0.3 s interval, the refresh runs
        // on roughly every eighteenth frame. Resetting to zero discards the overshoot, and
        // UpdateUI receives the configured interval rather than the measured time.
        t += Time.deltaTime;
        if (t < uiUpdateInterval)
            return;

        t = 0f;

        UpdateUI(uiUpdateInterval);
    }

    protected virtual void Awake()
    {
        ins = this;

        // `r.attackBtnImgs` must already be assigned when Awake runs.
        attackBtnImgColors = new Color[r.attackBtnImgs.Length];
        for (int i = 0; i < attackBtnImgColors.Length; i++)
        {
            attackBtnImgColors[i] = r.attackBtnImgs[i].color;
        }
    }

    public virtual void Init(Controllable _ctrl)
    {
        ctrl = _ctrl;
        gameObject.SetActive(true);

        // The loop is stopped by name before it is started again, so calling Init twice does not
        // leave two loops running. The string form is needed because StopCoroutine(string) only
        // stops coroutines that were started by name.
        StopCoroutine("IEnum_checkInteractable");
        if (checkInteractable)
            StartCoroutine("IEnum_checkInteractable");

        // UpdateUI reads these cached references rather than going back to the controller each
        // time.
        hp = _ctrl.hp;
        stamina = _ctrl.stamina;
    }

    #region UpdateUI

    public virtual void UpdateUI(float _delT)
    {
        // Fill is current over maximum: 30 of 120 gives 0.25. When stamina is null, the stamina
        // bar keeps its last value.
        r.img_hpBar.fillAmount = hp.c / hp.m;

        if (stamina != null)
            r.img_staminaBar.fillAmount = stamina.c / stamina.m;
    }
    #endregion





    protected virtual void OnEnable()
    {
        // Unity stops a disabled object's coroutines, so a stale buff handle is cleared here and
        // the check loop is restarted. The `ctrl` test skips the enable that happens before Init.
        StopBuffEffect();

        if (checkInteractable && ctrl)
            StartCoroutine("IEnum_checkInteractable");
    }


    Interactable lastInteractable;
    RaycastHit hit;

    /// <summary>
    /// Every 0.3 s, casts a sphere of radius 0.1 up to 2 units along the camera's forward
    /// direction, hitting only layer 20 (mask 1 &lt;&lt; 20). The camera transform is read once,
    /// when the loop starts.
    /// </summary>
    protected virtual IEnumerator IEnum_checkInteractable()
    {
        var camTr = ctrl.localInput.currentCam.camTr;

        while (true)
        {
            if (holdingPickup)
            {
                print("installable이 있다...");
            }
            else
            {
                if (Physics.SphereCast(camTr.position, 0.1f, camTr.forward, out hit, 2f, 1 << 20))
                    interactable = hit.collider.GetComponent<Interactable>();
                else
                    interactable = null;


                if (interactable)
                {
                    // Highlights change only when the target changes. The new target is lit before
                    // the previous one is unlit.
                    if (lastInteractable != interactable)
                    {
                        r.interactBtn.SetActive(true);
                        interactable.Toggle(true);
                        if (lastInteractable != null)
                            lastInteractable.Toggle(false);

                        lastInteractable = interactable;
                    }
                }
                else
                {
                    if (lastInteractable != null)
                    {
                        lastInteractable.Toggle(false);
                        lastInteractable = null;
                    }

                    if (r.interactBtn.activeSelf)
                    {
                        r.interactBtn.SetActive(false);
                    }
                }

            }

            yield return new WaitForSeconds(0.3f);
        }
    }

    public virtual void OnCanAttackChanged(bool isOn)
    {
        for (int i = 0; i < r.attackBtnImgs.Length; i++)
        {
            r.attackBtnImgs[i].raycastTarget = isOn;
            // When attacks are off, the buttons stop receiving touches and turn nearly transparent
            // black (alpha 0.1). When attacks are back on, they return to the colors captured in
            // Awake.
            r.attackBtnImgs[i].color = !isOn ? new Color(0, 0, 0, 0.1f) : attackBtnImgColors[i];
        }
    }






    #region Damage Effect
    Coroutine routine_dmg;

    /// <summary>
    /// Restarts the fade from full strength and fills the hp bar at once instead of waiting for the
    /// next throttled refresh.
    /// </summary>
    public virtual void ApplyDmgEffect()
    {
        if (routine_dmg != null)
        {
            StopCoroutine(routine_dmg);
        }

        routine_dmg = StartCoroutine("IEnum_applyDmgEffect");

        r.img_hpBar.fillAmount = ctrl.hp.c / ctrl.hp.m;
    }

    protected virtual IEnumerator IEnum_applyDmgEffect()
    {
        r.cr_dmg.gameObject.SetActive(true);

        float t = 1f;

        while (t > 0)
        {
            // Alpha falls from 1 at 2.5 per second, so the flash lasts about 0.4 s. The last value
            // set can dip slightly below zero.
            t -= Time.deltaTime * 2.5f;
            r.cr_dmg.SetAlpha(t);
            yield return null;
        }

        r.cr_dmg.gameObject.SetActive(false);
    }
    #endregion

    #region Buff Effect
    Coroutine routine_buff;

    public virtual void ApplyBuffEffect(Color _color, float _duration = 1f)
    {
        StopBuffEffect();

        // A coroutine cannot start on an inactive object, so while hidden the effect is skipped
        // and not queued.
        if (gameObject.activeSelf)
            routine_buff = StartCoroutine(IEnum_applyBuffEffect(_color, _duration));
    }

    public virtual void StopBuffEffect()
    {
        // The overlay is hidden only when a buff routine handle exists.
        if (routine_buff != null)
        {
            StopCoroutine(routine_buff);
            routine_buff = null;
            r.cr_buff.gameObject.SetActive(false);
        }
    }

    protected virtual IEnumerator IEnum_applyBuffEffect(Color _color, float _duration)
    {
        r.cr_buff.SetColor(_color);
        r.cr_buff.gameObject.SetActive(true);

        float t = 0;
        // `t` runs from 0 to 1 over `_duration` seconds. With a duration of 2, `durationI` is 0.5
        // and the loop ends after about 2 s. Each frame's alpha is the curve's value at `t` scaled
        // by the color's own alpha.
        float durationI = 1f / _duration;
        float alphaFactor = _color.a;

        while (t < 1)
        {
            t += Time.deltaTime * durationI;
            r.cr_buff.SetAlpha(ACurveManager.ins.zoohz.Evaluate(t) * alphaFactor);
            yield return null;
        }

        r.cr_buff.gameObject.SetActive(false);
    }
    #endregion

    #region UI
    public virtual void Toggle_btn0_0(bool isOn)
    {
        if (!isEnable)
            return;

        // If a lock-on target exists, it is passed to slot 0's first action, and the returned slot
        // item is kept in `si`.
        if (LockOnMark.lockedOnActor)
        {
            si = ctrl.ToggleBtnSlotItem(0, isOn, LockOnMark.lockedOnActor, 0);
        }
        else
            si = ctrl.ToggleBtnSlotItem(0, isOn, null, 0);
    }

    public virtual void Toggle_btn0_1(bool _isOn)
    {
        if (!isEnable)
            return;

        // Slot 0's second action passes no target, and its result is not stored.
        ctrl.ToggleBtnSlotItem(0, _isOn, null, 1);
    }

    public virtual void Toggle_btn1_0(bool isOn)
    {
        if (!isEnable)
            return;

        if (LockOnMark.lockedOnActor)
        {
            si = ctrl.ToggleBtnSlotItem(1, isOn, LockOnMark.lockedOnActor, 0);
        }
        else
            si = ctrl.ToggleBtnSlotItem(1, isOn, null, 0);
    }



    public virtual void Toggle_accel(bool isOn)
    {
        if (!isEnable)
            return;

        ctrl.ToggleAccel(isOn);
    }

    public virtual void Toggle_decel(bool isOn)
    {
        if (!isEnable)
            return;

        ctrl.ToggleDecel(isOn);
    }


    public virtual void Toggle_boost(bool isOn)
    {
        if (!isEnable)
            return;

        ctrl.ToggleBoost(isOn);
    }

    public virtual void Toggle_sprint(bool _isOn)
    {
        if (!isEnable)
            return;

        ctrl.ToggleSprint(_isOn);
    }

    public virtual void Toggle_crouch(bool _isOn)
    {
        if (!isEnable)
            return;

        ctrl.ToggleCrouch(_isOn);
    }

    public virtual void Toggle_brake(bool isOn)
    {
    }

    public virtual void OnClick_interact()
    {
        if (!isEnable)
            return;

        // After the interaction, the highlight, `lastInteractable` and the button are cleared, so
        // the next loop pass treats any hit as a new target and shows the button again.
        interactable.OnInteract(GameManager.ins.localCtrl);
        lastInteractable.Toggle(false);
        lastInteractable = null;
        r.interactBtn.SetActive(false);
    }

    /// <summary>
    /// Treats the controller as a Ride and sends the ride-out RPC to all clients through the
    /// rider's view, passing the ride's view id.
    /// </summary>
    public virtual void OnClick_getOut()
    {
        if (!isEnable)
            return;

        ((Ride)ctrl).rider.pView.RPC("Rpc_rideOut", PhotonTargets.All, ctrl.pView.viewID);
    }

    public virtual void Evade()
    {
        if (!isEnable)
            return;

        ctrl.Evade();
    }

    public virtual void Dash()
    {
        if (!isEnable)
            return;

        ctrl.Dash();
    }

    public virtual void Jump()
    {
        if (!isEnable)
            return;

        ctrl.Jump();
    }

    public virtual void Reload()
    {
        if (!isEnable)
            return;

        ctrl.Reload();
    }

    #endregion
}
