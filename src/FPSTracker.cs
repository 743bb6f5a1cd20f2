/*
 * Shows frame timing in a child TextMeshPro label and is kept across scene loads. Start picks one
 * of two endless coroutines, and because should_show_min_max returns false, FPS runs. Every half
 * second it divides the real time elapsed by the frames rendered and shows milliseconds per frame.
 * MinMaxFPS instead collects 21 per-frame times, then shows their average, minimum and maximum in
 * milliseconds.
 */
using System.Collections;
using TMPro;
using UnityEngine;

public class FPSTracker : MonoBehaviour
{
    TextMeshProUGUI m_text;
    WaitForSeconds m_wait;

    static bool should_show_min_max()
    {
        return false;
    }

    void Awake()
    {
        DontDestroyOnLoad(gameObject);
        // The WaitForSeconds is cached so each loop reuses one object.
        m_wait = new WaitForSeconds(0.5f);
    }
    void Start ()
    {
        m_text = GetComponentInChildren<TextMeshProUGUI>();

        StartCoroutine(should_show_min_max() ? MinMaxFPS() : FPS());
	}

    IEnumerator MinMaxFPS()
    {
        float min = float.MaxValue, max = float.MinValue;
        float acc = 0;
        int cnt = 0;
        while(true)
        {
            var t0 = Time.realtimeSinceStartup;
            yield return null;

            var dt = Time.realtimeSinceStartup - t0;
            acc += dt;
            cnt++;

            if(dt < min)
                min = dt;

            if(dt > max)
                max = dt;

            // cnt > 20 means the readout refreshes every 21 frames.
            if(cnt > 20)
            {
                m_text.text = string.Format("{0:F2} min={1:F2} max={2:F2}", (1000.0f * acc) / cnt, 1000.0f * min, 1000.0f * max);
                min = float.MaxValue; max = float.MinValue;
                acc = 0;
                cnt = 0;
            }
        }
    }
    
    IEnumerator FPS()
    {
        while (true)
        {
            int lastFrameCount = Time.frameCount;
            float lastTime = Time.realtimeSinceStartup;

            yield return m_wait;

            float timeSpan = Time.realtimeSinceStartup - lastTime;
            int frameCount = Time.frameCount - lastFrameCount;

            // Skips the update when no frame has passed, which avoids dividing by zero.
            if(frameCount != 0)
            { 
                // For example, 0.5 s over 30 frames gives 16.67 ms.
                float fps = (timeSpan / frameCount) * 1000.0f;
                m_text.text = fps.ToString("n2") + " ms";
            }
        }
    }

}
