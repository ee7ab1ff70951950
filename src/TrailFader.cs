/*
 * Animates a LineRenderer's alpha, and optionally its width, from 0 to 1 and back to 0 in steps.
 * It can destroy the object when the fade out ends. FadeIn starts on its own when fadeIn is set
 * and chains into FadeOut. FadeOut is public and can also be started directly.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/*
    Script used to fade in and out bullet trails
*/
public class TrailFader : MonoBehaviour
{
    public float fadeTime = 1f;
    public float smoothing = 0.1f;
    
    public bool deleteOnFinish;
    public bool fadeIn;
    public bool fadeOut;
    public bool changeSize;
    
    //Variables to maintain the settings
    private float size;
    private Color lineColor;
    private LineRenderer line;

    void Start()
    {
        line = gameObject.GetComponent<LineRenderer>();
        lineColor = line.endColor;
        // The starting width is stored so FadeIn can scale it. changeSize only affects the fade
        // in.
        size = line.startWidth;

        if (fadeIn)
        {
            StartCoroutine(FadeIn());
        }
    }

    public IEnumerator FadeIn()
    {
        float t = 0;
        while(t <= 1)
        {
            // Only alpha changes; the line keeps its own colour.
            lineColor.a = t;
            line.startColor = lineColor;
            line.endColor = lineColor;
            if (changeSize)
            {
                line.startWidth = size * t;
                line.endWidth = size * t;
            }
            yield return new WaitForSeconds(smoothing);
            // With fadeTime 1 and smoothing 0.1, t rises by 0.1 every 0.1 seconds, giving 11 steps
            // over about 1.1 seconds.
            t += smoothing/fadeTime;
        }

        if (fadeOut)
        {
            StartCoroutine(FadeOut());
        }
    }

    public IEnumerator FadeOut()
    {
        float t = 1;
        while (t >= 0)
        {
            lineColor.a = t;
            line.startColor = lineColor;
            line.endColor = lineColor;
            yield return new WaitForSeconds(smoothing);
            t -= smoothing / fadeTime;
        }

        if (deleteOnFinish)
        {
            Destroy(this.gameObject);
        }
    }
}
