/*
 * Counts a buff's remaining time down in 0.1 s steps, shows it rounded to whole seconds, and
 * destroys the icon once leftTime drops below zero; SetLeftTime can change the time while it runs.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UiBuffIcon : MonoBehaviour
{
    Image img_icon;
    Text txt_time;

    float leftTime;

    void Awake()
    {
        img_icon = GetComponentInChildren<Image>();
        txt_time = GetComponentInChildren<Text>();
    }

    public float GetLeftTime() { return leftTime; }
    public void SetLeftTime(float _leftTime) { leftTime = _leftTime; }

    public UiBuffIcon Init(Buff _buff, float _leftTime)
    {
        leftTime = _leftTime;

        StartCoroutine(IEnum_update(_buff));

        return this;
    }

    IEnumerator IEnum_update(Buff _buff)
    {
        // The loop ends only once leftTime is below zero, so an icon started at 1.0 lasts about
        // 1.1 s.
        while (leftTime >= 0)
        {
            leftTime -= 0.1f;
            txt_time.text = leftTime.ToString("0");

            yield return new WaitForSeconds(0.1f);
        }

        Destroy(gameObject);
    }
}
