/*
 * Drives a set of scene-assigned popups, toasts, a countdown, a typewriter dialog, a number
 * keypad, a progress bar and an on-screen log, reached through the static ins set in Awake. Each
 * Show method activates a panel from the serialized Ui references and looks up its children by
 * name. The reused popups clear old button listeners before adding the new ones. LeanTween handles
 * the scale, fade and slide animations, and each tween is tied to the panel's GameObject, so
 * cancelling that object stops a pending hide left by an earlier call. The coroutine variants
 * yield each frame until time runs out or input ends them, then hide their panel and run the
 * caller's callback, while img_screen serves as a shared backdrop for the toast, yes/no and ok
 * popups.
 */
using System;
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
public class Jui : MonoBehaviour
{
    /// <summary>
    /// Holds the scene references set in the Inspector. Methods below find children of these by
    /// fixed names such as "popup", "txt_msg" and "btn_ok", so renaming those children in the scene
    /// breaks the lookups.
    /// </summary>
    [Serializable]
    public class Ui
    {
        public CanvasGroup cg_yesNoPopup;
        public CanvasGroup cg_slidePopup;
        public CanvasGroup cg_progress;
        public CanvasGroup cg_numberKeyPad;
        public CanvasGroup cg_dialog;
        public CanvasGroup cg_toast;
        public CanvasGroup cg_reward;
        public RectTransform rt_select;
        public RectTransform rt_levelUp;
        public Transform root_popupOk;
        public Transform root_popupInputField;
        public Text txt_sliderPopupVal;
        public Text txt_numberKeyPadNumber;
        public Text txt_gameMsg;
        public Text txt_mainMsg;
        public Text txt_console;
        public Text txt_dialogLeftT;
        public GameObject p_selectBtn;
        public GameObject consoleGo;
        public Image img_screen;
    }

    /// <summary>
    /// Clips played through this object's AudioSource. The countdown indexes number at 0, 1 and 2,
    /// so it needs at least three entries.
    /// </summary>
    [Serializable]
    public class AClip
    {
        public AudioClip error;
        public AudioClip notice;
        public AudioClip typeWriter;
        public AudioClip[] number;
        public AudioClip ready;
        public AudioClip start;
    }

    /// <summary>
    /// Chooses which clip ShowToast plays.
    /// </summary>
    public enum Type
    {
        Notice, Error
    }

    public Ui ui;
    public AClip aClip;
    /// <summary>
    /// Singleton assigned in Awake. The static Log and the list dialog go through it, so they need
    /// Awake to have run first.
    /// </summary>
    public static Jui ins;
    /// <summary>
    /// Last value reported by the slide popup's slider, for the caller to read after pressing Ok.
    /// </summary>
    public float sliderVal;
    /// <summary>
    /// When false, Log returns at once and leaves the console text unchanged.
    /// </summary>
    public bool isConsoleAvailable;
    [HideInInspector]
    public bool isJuiActivated;
    AudioSource aSource;
    Coroutine cor_cntDown;
    bool isShowingPickupPopup;
    /// <summary>
    /// Recent log lines, which Log trims to at most 11.
    /// </summary>
    List<string> consoleMsgs = new List<string>();
    /// <summary>
    /// Entries created by the select popups, destroyed before the next select popup fills its list.
    /// </summary>
    List<GameObject> selectLis = new List<GameObject>();

    void Awake()
    {
        // Needs an AudioSource on the same GameObject, because every sound below plays through it.
        aSource = GetComponent<AudioSource>();
        ins = this;
    }

    //====================================================================
    // GameMsg
    //====================================================================
    public void ShowGameMsg(string msg, Color c)
    {
        GameObject go = ui.txt_gameMsg.gameObject;
        // Cancels the fade and delayed hide from a previous message so they cannot dim or hide
        // this one.
        LeanTween.cancel(go);
        go.SetActive(true);
        ui.txt_gameMsg.color = c;
        ui.txt_gameMsg.text = msg;

        // Alpha runs from 1 to 0 over 0.5 s after a 1.5 s wait, so it ends at 2 s, the same moment
        // the delayed call below deactivates the text.
        LeanTween.value(go, t =>
        {
            ui.txt_gameMsg.color = new Color(c.r, c.g, c.b, t);
        }, 1, 0, .5f).setDelay(1.5f);

        LeanTween.delayedCall(go, 2, () => go.SetActive(false));
    }
    //====================================================================
    // Console Log
    //====================================================================
    public static void Log(string msg)
    {
        if (!ins.isConsoleAvailable) return;
        // Example: with 11 lines stored, the oldest is removed and the new one added, so the count
        // stays at 11. With 10 lines stored, the count grows to 11.
        if (ins.consoleMsgs.Count > 10)
        {
            ins.consoleMsgs.RemoveAt(0);
        }
        ins.consoleMsgs.Add(msg);

        // Rebuilds the whole text on each call, joining lines with newlines and adding no leading
        // newline.
        string re = string.Empty;
        for (int i = 0; i < ins.consoleMsgs.Count; i++)
        {
            if (i == 0)
                re += ins.consoleMsgs[i];
            else
                re += "\n" + ins.consoleMsgs[i];
        }
        ins.ui.txt_console.text = re;
    }

    //====================================================================
    // Count Down
    //====================================================================
    public void ShowCountDown(string _msg, float _delay, Action _onComplete)
    {
        // Total runtime is _delay plus four seconds: one second each for 3, 2 and 1, and one for
        // "Start".
        cor_cntDown = StartCoroutine(IEnum_showCountDown(_msg, _delay, _onComplete));
    }
    IEnumerator IEnum_showCountDown(string _msg, float _delay, Action _onComplete)
    {
        // Stops tweens left on the text by an earlier run so the scale animation starts cleanly.
        LeanTween.cancel(ui.txt_mainMsg.gameObject);
        ui.txt_mainMsg.text = _msg;
        ui.txt_mainMsg.gameObject.SetActive(true);
        yield return new WaitForSeconds(_delay);
        RectTransform txtTr = ui.txt_mainMsg.rectTransform;
        for (int i = 3; i > 0; i--)
        {
            ui.txt_mainMsg.text = i.ToString();
            txtTr.localScale = Vector3.one * .5f;
            LeanTween.scale(txtTr.gameObject, Vector3.one, .3f).setEase(LeanTweenType.easeOutQuint);
            // i runs 3, 2, 1, so number[2], number[1] and number[0] play in that order.
            aSource.PlayOneShot(aClip.number[i - 1]);

            yield return new WaitForSeconds(1);
        }
        ui.txt_mainMsg.text = "Start";
        aSource.PlayOneShot(aClip.start);

        txtTr.localScale = Vector3.one * .5f;
        // "Start" grows to 1.3 scale instead of 1, which sets it apart from the digits.
        LeanTween.scale(txtTr.gameObject, Vector3.one * 1.3f, .3f).setEase(LeanTweenType.easeOutQuint);
        yield return new WaitForSeconds(1);
        ui.txt_mainMsg.gameObject.SetActive(false);

        if (_onComplete != null)
            _onComplete();
    }
    //====================================================================
    // Toast
    //====================================================================
    public void ShowToast(Jui.Type type, string s, float duration = 1.5f, bool showScreen = true)
    {
        // Cancels the pending hide of an earlier toast, which would otherwise close this toast
        // early.
        LeanTween.cancel(ui.cg_toast.gameObject);
        switch (type)
        {
            case Type.Error: aSource.PlayOneShot(aClip.error); break;
            case Type.Notice: aSource.PlayOneShot(aClip.notice); break;
        }
        // Passing false for showScreen also hides a backdrop left over from before.
        ui.img_screen.gameObject.SetActive(showScreen);
        ui.cg_toast.gameObject.SetActive(true);
        // The message goes into the first child Text under the toast.
        ui.cg_toast.gameObject.GetComponentInChildren<Text>().text = s;
        Transform tr = ui.cg_toast.transform;
        tr.localScale = Vector3.one * .6f;
        LeanTween.scale(ui.cg_toast.gameObject, Vector3.one, .5f).setEase(LeanTweenType.easeOutElastic);

        // After duration seconds both the backdrop and the toast are hidden, whatever showScreen
        // was.
        LeanTween.delayedCall(ui.cg_toast.gameObject, duration, () =>
        {
            ui.img_screen.gameObject.SetActive(false);
            ui.cg_toast.gameObject.SetActive(false);
        });
    }
    public void HideToast()
    {
        // Cancelling first keeps the delayed hide from firing later on a toast shown afterwards.
        LeanTween.cancel(ui.cg_toast.gameObject);
        ui.img_screen.gameObject.SetActive(false);
        ui.cg_toast.gameObject.SetActive(false);
    }
    //====================================================================
    // Select
    //====================================================================
    public void Show_selectPopup(List<GameObject> prefabs, float _width = 600)
    {
        // This overload adds no closing listener, so input through UiControl stays off until
        // HideSelectPopup or the prefabs turn it back on.
        if (UiControl.ins) UiControl.ins.isEnable = false;
        foreach (GameObject go in selectLis)
            Destroy(go);
        selectLis.Clear();
        ui.rt_select.gameObject.SetActive(true);
        RectTransform popupRt = ui.rt_select.FindChild("popup").GetComponent<RectTransform>();
        // Only the width comes from _width; the height stays as laid out in the scene.
        popupRt.sizeDelta = new Vector2(_width, popupRt.sizeDelta.y);
        Transform ctRt = popupRt.FindChild("sr").FindChild("content");
        for (int i = 0; i < prefabs.Count; i++)
        {
            // Each attached entry is tracked in selectLis so the next select popup can destroy it.
            var tr = JMethod.AttachTo(prefabs[i], ctRt, Vector2.zero);
            selectLis.Add(tr.gameObject);
        }
    }
    public GameObject Show_selectPopup(string _title, List<string> msgs, List<bool> isEnableds, List<UnityEngine.Events.UnityAction> acts, float _width = 600, bool isDuplicate = false)
    {
        if (UiControl.ins) UiControl.ins.isEnable = false;
        JMethod.DestroyAndClear(selectLis);
        RectTransform popupRt = null;
        // With isDuplicate, a fresh copy of rt_select is placed under the same parent at the same
        // position, so it can stack over an open select popup. Otherwise the shared popup is
        // reused.
        if (isDuplicate)
        {
            popupRt = Instantiate(ui.rt_select);
            popupRt.SetParent(ui.rt_select.parent);
            popupRt.anchoredPosition = ui.rt_select.anchoredPosition;
        }
        else
        {
            popupRt = ui.rt_select;
        }

        popupRt.gameObject.SetActive(true);
        RectTransform popupWindow = popupRt.FindChild("popup").GetComponent<RectTransform>();
        popupWindow.FindChild("txt_title").GetComponent<Text>().text = _title;
        popupWindow.sizeDelta = new Vector2(_width, popupWindow.sizeDelta.y);
        Transform ctRt = popupWindow.FindChild("sr").FindChild("content");
        // acts must hold at least msgs.Count entries, because acts[i] is read for each message.
        for (int i = 0; i < msgs.Count; i++)
        {
            GameObject go = Instantiate(ui.p_selectBtn);
            Transform tr = JMethod.AttachTo(go, ctRt, Vector2.zero);
            tr.FindChild("txt_msg").GetComponent<Text>().text = msgs[i];
            Button btn = tr.GetComponent<Button>();
            // This listener is added before acts[i], so the popup closes and UiControl input is
            // re-enabled before the caller's action runs. A duplicate is destroyed, while the
            // shared popup is only hidden.
            btn.onClick.AddListener(() =>
            {
                if (isDuplicate)
                    Destroy(popupRt.gameObject);
                else popupRt.gameObject.SetActive(false);
                if (UiControl.ins) UiControl.ins.isEnable = true;
            });
            btn.onClick.AddListener(acts[i]);
            selectLis.Add(go);
        }
        // Returns the clone when isDuplicate is true, otherwise rt_select's own GameObject.
        return popupRt.gameObject;
    }
    public void HideSelectPopup()
    {
        // Hides only the shared popup; duplicates are closed by their own buttons.
        ui.rt_select.gameObject.SetActive(false);
        if (UiControl.ins) UiControl.ins.isEnable = true;
    }

    //====================================================================
    // Dialog
    //====================================================================
    public IEnumerator IEnum_showDialog(string msg, Action onComplete = null, float _typingSpeed = 10)
    {
        // Types msg one character at a time, then holds the text for a reading time, and clicks
        // can cut either phase short. txt_dialogLeftT shows the whole seconds left.
        ui.cg_dialog.gameObject.SetActive(true);
        Text txt = ui.cg_dialog.transform.FindChild("txt_msg").GetComponent<Text>();
        string dialog = string.Empty;
        float t0 = 0;
        // Starting t at 1 makes the first character appear on the first frame.
        float t = 1;
        int i = 0;

        // Example: a 20-character message at speed 10 gives t_toRead = max(2, 1.5) = 2 and totalT
        // = 20/10 + 2 + 1 = 5. Typing may therefore run up to 3 s before the loop stops it.
        float t_toRead = Mathf.Max(msg.Length * .1f, 1.5f);
        float totalT = msg.Length / _typingSpeed + t_toRead + 1; // 최대 시간
        while (i < msg.Length)
        {
            ui.txt_dialogLeftT.text = totalT.ToString("0");

            t0 += Time.deltaTime;
            // Each character needs 1/_typingSpeed seconds, so at a speed of 10 one appears every
            // 0.1 s.
            t += Time.deltaTime * _typingSpeed;
            totalT -= Time.deltaTime;

            if (t > 1)
            {
                t = 0;
                aSource.PlayOneShot(aClip.typeWriter);
                dialog += msg[i];
                txt.text = dialog;
                i++;
            }

            if (Input.GetMouseButtonDown(0))
            {
                // Clicks in the first 0.3 s are ignored. A later click shows the whole message and
                // moves on to the reading phase.
                if (t0 > .3f)
                {
                    txt.text = msg;
                    break;
                }
            }

            // Ends typing once the time left falls to the reading time, even if characters remain.
            if (totalT < t_toRead)
                break;
            yield return 0;
        }

        // The 0.3 s guard matters because the break does not yield, so the click that skipped
        // typing is still down this frame. Without the guard, that same click would also close the
        // dialog.
        float t_foDelay = .3f;
        // The reading phase lasts at most t_toRead, however the typing phase ended.
        totalT = t_toRead;
        while (true)
        {
            ui.txt_dialogLeftT.text = totalT.ToString("0");

            totalT -= Time.deltaTime;
            t_foDelay -= Time.deltaTime;
            if (t_foDelay < 0 && Input.GetMouseButtonDown(0)) break;
            if (totalT < 0) break;
            yield return 0;
        }

        ui.cg_dialog.gameObject.SetActive(false);
        // The half-second pause before onComplete happens only when a callback is given.
        if (onComplete != null)
        {
            yield return new WaitForSeconds(.5f);
            onComplete();
        }
    }
    public IEnumerator IEnum_showDialog(List<JLang.Data> dials, Action onComplete = null, float _typingSpeed = 10)
    {
        isJuiActivated = true;
        // i advances only in the callback each inner dialog calls at its end, after its 0.5 s
        // pause, so the entries play one after another.
        int i = 0;
        while (i < dials.Count)
        {
            var dial = dials[i];
            Action _onComplete = () =>
            {
                i++;
            };
            // Yielding the started coroutine makes this loop resume only after the inner dialog
            // finishes.
            yield return StartCoroutine(ins.IEnum_showDialog(JLang.ToStr(dial), _onComplete, _typingSpeed));
        }

        if (onComplete != null)
            onComplete();
        isJuiActivated = false;
    }
    //====================================================================
    // Number keyPad
    //====================================================================
    public IEnumerator IEnum_showNumberKeyPad(UnityEngine.Events.UnityAction onOk, UnityEngine.Events.UnityAction onCancle)
    {
        // This local flag is captured by the button lambdas, and the loop below polls it each
        // frame.
        bool isKeyInputFinished = false;

        ui.txt_numberKeyPadNumber.text = string.Empty;
        ui.cg_numberKeyPad.gameObject.SetActive(true);
        Button btnOk = ui.cg_numberKeyPad.transform.FindChild("pn_keys").FindChild("btn_ok").GetComponent<Button>();
        Button btnCancle = ui.cg_numberKeyPad.transform.FindChild("pn_keys").FindChild("btn_cancle").GetComponent<Button>();
        // Removes listeners left by earlier calls before adding this call's listeners.
        btnOk.onClick.RemoveAllListeners();
        btnCancle.onClick.RemoveAllListeners();

        // Caller callbacks are added first, so they run before the panel closes. On cancel,
        // onCancle also runs before the number text is cleared and still sees the typed digits.
        if (onOk != null)
            btnOk.onClick.AddListener(onOk);
        if (onCancle != null)
            btnCancle.onClick.AddListener(onCancle);

        btnOk.onClick.AddListener(() =>
        {
            isKeyInputFinished = true;
            ui.cg_numberKeyPad.gameObject.SetActive(false);
        });

        btnCancle.onClick.AddListener(() =>
        {
            ui.txt_numberKeyPadNumber.text = string.Empty;
            isKeyInputFinished = true;
            ui.cg_numberKeyPad.gameObject.SetActive(false);
        });

        while (!isKeyInputFinished)
        {
            yield return 0;
        }
    }
    public void OnClick_numberKeyPadNumber(string number)
    {
        // The length check comes before appending, so single-digit presses stop at four
        // characters.
        if (ui.txt_numberKeyPadNumber.text.Length < 4)
        {
            ui.txt_numberKeyPadNumber.text += number;
        }
    }

    //====================================================================
    // Progress
    //====================================================================
    public IEnumerator IEnum_showProgress(string msg, float time, bool isInverse, UnityEngine.Events.UnityAction onFinished)
    {
        ui.cg_progress.gameObject.SetActive(true);
        Text txt = ui.cg_progress.transform.FindChild("Text_msg").GetComponent<Text>();
        txt.text = msg;
        Slider slider = ui.cg_progress.GetComponentInChildren<Slider>();
        // With isInverse the slider falls from 1 to 0 over time seconds; otherwise it rises from 0
        // to 1.
        if (isInverse)
        {
            float t = time;
            // A time of zero or less skips both loops, so the panel closes and onFinished runs at
            // once.
            while (t > 0)
            {
                t -= Time.deltaTime;
                // The last frame can step past 0 or 1, and Slider clamps such a value to its
                // range.
                slider.value = t / time;
                yield return 0;
            }
        }
        else
        {
            float t = 0;
            while (t < time)
            {
                t += Time.deltaTime;
                slider.value = t / time;
                yield return 0;
            }
        }

        ui.cg_progress.gameObject.SetActive(false);
        if (onFinished != null) onFinished();
    }
    //====================================================================
    // Popup Silder
    //====================================================================
    public void ShowPopupSlide(string msg, float maxVal, UnityEngine.Events.UnityAction onOk, UnityEngine.Events.UnityAction onCancle)
    {
        ui.cg_slidePopup.gameObject.SetActive(true);
        Slider slider = ui.cg_slidePopup.transform.FindChild("Slider").GetComponent<Slider>();
        slider.maxValue = maxVal;
        // The slider starts at the maximum. The chosen value is then read from sliderVal, which
        // OnSliderValueChanged updates.
        slider.value = maxVal;
        Button btnOk = ui.cg_slidePopup.transform.FindChild("Button_ok").GetComponent<Button>();
        Button btnCancle = ui.cg_slidePopup.transform.FindChild("Button_cancle").GetComponent<Button>();

        btnOk.onClick.RemoveAllListeners();
        btnCancle.onClick.RemoveAllListeners();

        if (onOk != null)
            btnOk.onClick.AddListener(onOk);

        if (onCancle != null)
            btnCancle.onClick.AddListener(onCancle);

        // These closing listeners come after the caller's, so the callback runs while the popup is
        // still active and can read sliderVal.
        btnOk.onClick.AddListener(() => ui.cg_slidePopup.gameObject.SetActive(false));
        btnCancle.onClick.AddListener(() => ui.cg_slidePopup.gameObject.SetActive(false));
        Text txt = ui.cg_slidePopup.transform.FindChild("Text_msg").GetComponent<Text>();
        txt.text = msg;
    }
    public void OnSliderValueChanged(float val)
    {
        sliderVal = val;
        // The "0" format rounds only the displayed value; sliderVal keeps the unrounded value.
        ui.txt_sliderPopupVal.text = val.ToString("0");
    }
    //====================================================================
    // Popup YesNo
    //====================================================================
    public void ShowPopupYesNo(string msg, UnityEngine.Events.UnityAction onYes, UnityEngine.Events.UnityAction onNo = null)
    {
        // The popup starts 1000 units up and slides to 0 over 0.3 s. Estimated time keeps it
        // moving while Time.timeScale is 0.
        ui.cg_yesNoPopup.transform.localPosition = new Vector3(0, 1000, 0);
        ui.cg_yesNoPopup.gameObject.SetActive(true);
        ui.img_screen.gameObject.SetActive(true);
        // Stops a pending deactivation from an earlier HidePopupYesNo, which would otherwise
        // switch this popup off.
        LeanTween.cancel(ui.cg_yesNoPopup.gameObject);
        LeanTween.moveLocalY(ui.cg_yesNoPopup.gameObject, 0, .3f).setEase(LeanTweenType.easeOutQuint).setUseEstimatedTime(true);
        Text txt = ui.cg_yesNoPopup.transform.FindChild("txt_msg").GetComponent<Text>();
        Button btnYes = ui.cg_yesNoPopup.transform.FindChild("btn_yes").GetComponent<Button>();
        Button btnNo = ui.cg_yesNoPopup.transform.FindChild("btn_no").GetComponent<Button>();

        btnYes.onClick.RemoveAllListeners();
        btnNo.onClick.RemoveAllListeners();

        if (onYes != null) btnYes.onClick.AddListener(onYes);
        if (onNo != null) btnNo.onClick.AddListener(onNo);

        // HidePopupYesNo runs after the caller's callback.
        btnYes.onClick.AddListener(() => HidePopupYesNo());
        btnNo.onClick.AddListener(() => HidePopupYesNo());

        txt.text = msg;
    }
    public void HidePopupYesNo()
    {
        ui.img_screen.gameObject.SetActive(false);
        LeanTween.moveLocalY(ui.cg_yesNoPopup.gameObject, 1000, .3f).setEase(LeanTweenType.easeOutQuint).setUseEstimatedTime(true);
        // Deactivation waits 1 s, after the 0.3 s slide-out has finished.
        LeanTween.delayedCall(ui.cg_yesNoPopup.gameObject, 1, () => ui.cg_yesNoPopup.gameObject.SetActive(false)).setUseEstimatedTime(true);
    }
    //====================================================================
    // Popup Ok
    //====================================================================
    public void Show_popupOk(string msg, UnityEngine.Events.UnityAction actOnOk = null)
    {
        ui.root_popupOk.gameObject.SetActive(true);
        ui.img_screen.gameObject.SetActive(true);
        LeanTween.cancel(ui.root_popupOk.gameObject);
        // Pulses to 1.1 scale and back once, taking 0.07 s each way.
        LeanTween.scale(ui.root_popupOk.gameObject, Vector3.one * 1.1f, .07f).setEase(LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);
        Text txt = ui.root_popupOk.FindChild("txt_msg").GetComponent<Text>();
        Button btn = ui.root_popupOk.GetComponentInChildren<Button>();

        btn.onClick.RemoveAllListeners();
        // The caller's action runs before the popup and backdrop hide.
        btn.onClick.AddListener(() =>
        {
            if (actOnOk != null)
                actOnOk();
            ui.root_popupOk.gameObject.SetActive(false);
            ui.img_screen.gameObject.SetActive(false);
        });

        txt.text = msg;
    }
    public void ShowInputField(string title, InputField.ContentType type, int minChar, int maxChar, Action<string> actOnOk = null)
    {
        // Unlike the other popups, this one does not show img_screen.
        ui.root_popupInputField.gameObject.SetActive(true);
        LeanTween.cancel(ui.root_popupInputField.gameObject);
        LeanTween.scale(ui.root_popupInputField.gameObject, Vector3.one * 1.1f, .07f).setEase(LeanTweenType.easeInOutCirc).setLoopPingPong(1).setUseEstimatedTime(true);
        Text txtTitle = ui.root_popupInputField.FindChild("txt_title").GetComponent<Text>();
        InputField inputField = ui.root_popupInputField.FindChild("InputField").GetComponent<InputField>();
        inputField.text = string.Empty;
        // The InputField itself enforces maxChar; minChar is checked only when OK is pressed.
        inputField.characterLimit = maxChar;
        Button btn = ui.root_popupInputField.FindChild("btn_ok").GetComponent<Button>();

        txtTitle.text = title;
        btn.onClick.RemoveAllListeners();
        btn.onClick.AddListener(() =>
        {
            // Input that is too short leaves the popup open and shows an error toast, with English
            // and Korean texts passed to JLang.Get.
            if (inputField.text.Length < minChar)
            {
                Jui.ins.ShowToast(Type.Error, JLang.Get("Please type over " + minChar + " characters.", minChar + "글자 이상 입력해주세요."));
            }
            else
            {
                if (actOnOk != null)
                    actOnOk(inputField.text);
                ui.root_popupInputField.gameObject.SetActive(false);
            }
        });
    }

    //====================================================================
    // Reward
    //====================================================================
    public void ShowRewardPopup(Reward reward, Vector2 start, Vector2 end)
    {
        if (isShowingPickupPopup) return;
        StartCoroutine(IEnum_showRewardPopups(reward, start, end));
    }
    public IEnumerator IEnum_showRewardPopups(Reward reward, Vector2 start, Vector2 end)
    {
        yield return 0;
        isShowingPickupPopup = true;
        ui.cg_reward.gameObject.SetActive(true);
        ui.cg_reward.gameObject.SetActive(true);
        isShowingPickupPopup = false;
    }
    public void ShowLevelUp()
    {
        ui.rt_levelUp.gameObject.SetActive(true);
        // Pop-in and fade-out are started together, and the fade's completion callback deactivates
        // the panel.
        JAniUi.PopIn(ui.rt_levelUp, Vector2.zero, .3f, 2);
        JAniUi.FadeOut(ui.rt_levelUp, Vector2.zero, 1, 2, () => ui.rt_levelUp.gameObject.SetActive(false));
    }
}
