/*
 * Animates a loading indicator by sliding a crawler RectTransform across a fixed-width area in a
 * repeating cycle. SetProgressValue turns a 0–1 progress value into the crawler's x position and
 * width. The UpdateBar coroutine drives that value from 0 to 1 over cycleTime, then waits
 * pauseTime and starts over. OnEnable starts the coroutine and OnDisable stops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SC_AnimatedLoadBar : MonoBehaviour
{
    //size of the parent, e.g. 226,20
    public float commonRectWidth = 100, totalRectWidth = 226;//width of the crawler, and the total area its allowed to move in 
    public RectTransform crawlerRect;


    public float cycleTime = 1.0f;
    public float pauseTime = 0.2f;
    public float startingX = 0;

    [Range(0.0f, 1.0f)]
    public float testValue;

    private float progressValue;

    /// <summary>
    /// Set the percieved progress of this bar
    /// </summary>
    /// <param name="value01"></param>
    public void SetProgressValue(float value01)
    {
        progressValue = Mathf.Clamp01(value01);
        float crawlerY = crawlerRect.anchoredPosition.y;
        float crawlerHeight = crawlerRect.sizeDelta.y;
        // Near either end the crawler is collapsed to zero width at startingX, so it is hidden
        // before it enters the area and after it leaves.
        if(progressValue < (0.001))
        {
            crawlerRect.sizeDelta = new Vector2(0, crawlerHeight);
            crawlerRect.anchoredPosition = new Vector2(startingX, crawlerY);
        }
        else if(progressValue > (0.999))
        {
            crawlerRect.sizeDelta = new Vector2(0, crawlerHeight);
            crawlerRect.anchoredPosition = new Vector2(startingX, crawlerY);
        }
        else
        {
            // The crawler's left edge travels from startingX - commonRectWidth to startingX +
            // totalRectWidth. Example with startingX 0, commonRectWidth 100, totalRectWidth 226:
            // progress 0.25 gives -100 + 0.25 * 326 = -18.5, so the left branch keeps x at 0 and
            // sets width 81.5. Progress 0.9 gives 193.4, past overflowStart 126, so the width
            // shrinks to 100 - 67.4 = 32.6.
            theoreticalX = (startingX - commonRectWidth) + (progressValue * (totalRectWidth + commonRectWidth));
            float crawlerWidth = commonRectWidth;
            float crawlerX = startingX;
            if(theoreticalX < startingX)
            {//we're left of the crawler range, meaning we're filling it up by activating it incrementally. 
                crawlerX = startingX;
                crawlerWidth = Mathf.Clamp((theoreticalX - startingX) + commonRectWidth, 0, commonRectWidth);
            }
            else
            {//on the bar, nice!
                crawlerX = theoreticalX;
                float overflowStart = startingX + (totalRectWidth - commonRectWidth);
                if (theoreticalX>overflowStart)
                {//about to overflow the bar - so we shrink the width
                    crawlerWidth = Mathf.Clamp(commonRectWidth - (theoreticalX - overflowStart), 0, commonRectWidth);
                }
            }
            crawlerRect.sizeDelta = new Vector2(crawlerWidth, crawlerHeight);
            crawlerRect.anchoredPosition = new Vector2(crawlerX, crawlerY);
        }
    }

    float theoreticalX;

    Coroutine updateRoutine;

    IEnumerator UpdateBar()
    {
        do
        {
            float startTime = Time.timeSinceLevelLoad;
            float timer = 0;
            SetProgressValue(0);
            do
            {
                yield return null;
                timer = Time.timeSinceLevelLoad - startTime;
                SetProgressValue(Mathf.Clamp01(timer / cycleTime));
            }
            while (timer <= cycleTime);
            SetProgressValue(1.0f);

            yield return new WaitForSeconds(pauseTime);
        }
        while (this.enabled);
    }

    void OnEnable()
    {
        updateRoutine = this.StartCoroutine(this.UpdateBar());
    }

    void OnDisable()
    {
        if (updateRoutine != null)
            StopCoroutine(updateRoutine);
    }
}
