/*
 * Turns raw pointer down and up events into gesture events. UiEventTrigger starts a timing
 * coroutine on the first press: held past 0.25 s it fires a press, released sooner it fires a
 * click, and a second press inside that window switches to a 0.2 s wait that ends in
 * click-and-press or double click. The canUpdate and isDown flags are shared between the pointer
 * handlers and the coroutine. UiEventTriggerClickOrPress only tells a click from a press with one
 * 0.2 s threshold.
 */
using UnityEngine;
using UnityEngine.Events;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.EventSystems;

public class UiEventTrigger : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region General

    public UnityEvent e_onClick;
    public UnityEvent e_onDown;
    public UnityEvent e_onClickDown;
    public UnityEvent e_onDoubleClick;
    public UnityEvent e_onUp;
    public UnityEvent e_onClickDownUp;

    bool isDown;
    bool isSecondClick;

    bool isPointDown;
    bool isPointClickDown;
    bool canUpdate = true;

    public void OnPointerDown(PointerEventData eventData)
    {
        isDown = true;

        // canUpdate is false while a gesture coroutine runs, so a press at that time is not a new
        // gesture.
        if (canUpdate)
        {
            isSecondClick = false;
            StopCoroutine("IEnum_update");
            StartCoroutine("IEnum_update");
        }
        else
        {
            // A press during the first window counts as the second tap and is picked up by the
            // running coroutine.
            isSecondClick = true;
        }
    }

    IEnumerator IEnum_update()
    {
        isPointDown = false;
        // Blocks new coroutines until the gesture resolves and the flag is restored at the end.
        canUpdate = false;

        float t = 0f;


        while (true)
        {
            t += Time.deltaTime;
            // t sums frame times, so at 60 fps about 16 frames pass before the single-press
            // gesture is decided by whether the pointer is still held.
            if (t > 0.25f)
            {
                if (isDown)
                {
                    isPointDown = true;

                    print("down...");
                    e_onDown.Invoke();
                }
                else
                {
                    print("click...");
                    e_onClick.Invoke();
                }

                break;
            }

            // A second tap restarts the timer for a shorter 0.2 s window and ends the outer loop
            // once it resolves.
            if (isSecondClick)
            {
                t = 0f;
                    
                while (true)
                {
                    t += Time.deltaTime;
                    if (t > 0.2f)
                    {
                        if (isDown)
                        {
                            print("click and press");
                            isPointClickDown = true;
                            e_onClickDown.Invoke();
                        }
                        else
                        {
                            print("double click");
                            e_onDoubleClick.Invoke();
                        }

                        break;
                    }
                    yield return null;
                }

                break;
            }

            yield return null;
        }

        // Clearing both flags lets the next press start a fresh gesture.
        isSecondClick = false;
        canUpdate = true;
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;

        // isPointDown is set only after a long press, so up fires only after a press gesture.
        if (isPointDown)
        {
            e_onUp.Invoke();
        }

        if (isPointClickDown)
        {
            // Cleared first so click-down-up fires once per click-and-press.
            isPointClickDown = false;
            e_onClickDownUp.Invoke();
        }
    }
    #endregion
}

public class UiEventTriggerClickOrPress : MonoBehaviour, IPointerDownHandler, IPointerUpHandler
{
    #region General

    public UnityEvent e_onClick;
    public UnityEvent e_onDown;
    public UnityEvent e_onUp;

    float lastDownTime;
    bool isDown;

    public void OnPointerDown(PointerEventData eventData)
    {
        // Restarting by name gives each press its own fresh 0.2 s wait.
        StopCoroutine("IEnum_update");
        StartCoroutine("IEnum_update");

        lastDownTime = Time.time;
        isDown = true;
    }

    IEnumerator IEnum_update()
    {
        float t = 0f;

        while (t < 0.2f)
        {
            t += Time.deltaTime;


            yield return null;
        }

        // Down fires only if no release came during the whole wait.
        if (isDown)
        {
            print("down");
            e_onDown.Invoke();
        }
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        isDown = false;

        // Compares the hold time with the same 0.2 s threshold, so a release after 0.1 s fires
        // click and one after 0.5 s fires up.
        if ((Time.time - lastDownTime) < 0.2f)
        {
            print("click");
            e_onClick.Invoke();
        }
        else
        {
            e_onUp.Invoke();
            print("up");
        }
    }
    #endregion
}
