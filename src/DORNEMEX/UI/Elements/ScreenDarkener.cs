/*
 * Fades a canvas group in and out based on a list of named requests. The first push fades the
 * group to full alpha, and the pop that empties the list fades it to zero. Both fades interpolate
 * from the current alpha over m_time seconds, or jump straight to the target when m_time is about
 * zero.
 */
namespace DORNEMEX.UI.Elements
{
    using System.Collections.Generic;
    using System.Collections;
    using UnityEngine;

    public class ScreenDarkener : AValuelessElement
    {
        List<string> darkenerList = new List<string>();
        private float m_max = 1f;
        public float m_time = 1f;
        private IEnumerator fade_in(bool instantOn)
        {
            float startAlpha = m_canvas_group.alpha;
            float tempTime = 0f;
            if(instantOn)
            {
                m_canvas_group.alpha = m_max;
                // Setting the progress to 1 skips the loop, so instantOn goes straight to full
                // alpha.
                tempTime = 1f;
            }
            while(tempTime < 1f)
            {
                if(!Mathf.Approximately(m_time, 0))
                {
                    // Example: an m_time of 0.5 at 60 frames a second adds about 0.033 per frame
                    // and finishes in about 30 frames.
                    tempTime += Time.deltaTime / m_time;
                }
                else
                {
                    tempTime = 1f;
                }
                m_canvas_group.alpha = Mathf.Lerp(startAlpha, m_max, tempTime);
                yield return null;
            }

            m_canvas_group.alpha = m_max;
        }
        private IEnumerator fade_out()
        {
            float startAlpha = m_canvas_group.alpha;
            float tempTime = 0f;
            while(tempTime < 1f)
            {
                if(!Mathf.Approximately(m_time, 0))
                {
                    tempTime += Time.deltaTime / m_time;
                }
                else
                {
                    tempTime = 1f;
                }
                m_canvas_group.alpha = Mathf.Lerp(startAlpha, 0f, tempTime);
                yield return null;
            }
            m_canvas_group.alpha = 0;
        }
        /// <summary>
        /// Duplicate names are allowed, and each push needs its own pop. A push onto a non-empty
        /// list only records the name.
        /// </summary>
        public void PushDarkener(string name, bool instantOn = false)
        {
            if(darkenerList.Count == 0)
            {
                StartCoroutine(fade_in(instantOn));
            }
            darkenerList.Add(name);
        }
        public void PopDarkener(string name)
        {
            // Unknown names are ignored, and Remove drops only one matching entry.
            if(darkenerList.Contains(name))
            {
                darkenerList.Remove(name);
                if(darkenerList.Count < 1)
                {
                    StartCoroutine(fade_out());
                }
            }
        }
        [SerializeField]
        private CanvasGroup m_canvas_group;

        public float CurrentDarkenedValue()
        {
            return m_canvas_group.alpha;
        }

        public int CurrentStackCount()
        {
            return darkenerList.Count;
        }

        public bool HasCallInList(string name)
        {
            return darkenerList.Contains(name);
        }
    }
}
