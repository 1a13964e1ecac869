/*
 * Animates the bar's vertical scale over half a second toward the share of startValue used up.
 * SetStartValue must be called first, and it shrinks the bar to zero.
 */
using System.Collections.Generic;
using MEC;
using TMPro;
using UnityEngine;

public class ProgressBarOnChip : MonoBehaviour
{
    public Transform ProgressSprite;
    private int startValue;
    SpriteRenderer renderer;

    public void UpdateProgressView(int currLevel)
    {
        // For example, startValue 10 and currLevel 4 give (10 - 4) / 10 = 0.6.
        float procForScale = (float)(startValue - currLevel) / startValue;
        Timing.RunCoroutine(ProgressBarSlowlyUp(procForScale).CancelWith(gameObject));
    }

    IEnumerator<float> ProgressBarSlowlyUp(float procForScale)
    {
        Vector3 startScale = ProgressSprite.localScale;
        Vector3 finishScale = new Vector3(ProgressSprite.localScale.x, procForScale, ProgressSprite.localScale.z);
        float movingTime = 0.5f;
        float timer = 0f;
        // The timer overshoots 1 on the last frame, but Vector3.Lerp clamps, so the scale ends
        // exactly at the target.
        while (timer <= 1f)
        {
            timer += Time.deltaTime / movingTime;
            ProgressSprite.localScale = Vector3.Lerp(startScale, finishScale, timer);
            yield return 0f;
        }
    }

    public void SetStartValue(int val)
    {
        startValue = val;
        UpdateProgressView(startValue);
    }
}
