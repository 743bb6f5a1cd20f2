using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements
{
    /// <summary>
    /// The Screen Fader should only ever exist on one game object at a time, but these are created in additive scenes
    /// and the additive scenes may have a delay in creation and not be in the scene when initialized.
    /// The way this all works is that continuous Pushes go into a stack and fade into the faded out color and when the
    /// stack is emptied they fade back to normal. You can't use this class if you want to push a fade animation and have it complete
    /// while you're pushing multiple ones together as it'll fade to out, stop and fade back in.
    /// </summary>
    [RequireComponent(typeof(Image))]
    public class ScreenFader : AValuelessElement
    {
        /// <summary>
        /// Since only one screen fader should exist at a time we won't worry about inserting the
        /// Instance variable to all of the scenes when made.
        /// </summary>
        private List<string> faderList = new List<string>();

        /// <summary>
        /// The alpha value of the image when faded in
        /// </summary>
        private float m_max = 1.0f;

        /// <summary>
        /// The amount of time it'll take for the image to fade in or out
        /// </summary>
        public float m_time = 1.0f;

        /// <summary>
        /// Whether the fader is enabled or not at the moment
        /// </summary>
        private bool m_enabled = true;

        private Color m_color;

        [HideInInspector]
        [SerializeField]
        private Image m_image;

        private Coroutine m_fade;

        /// <summary>
        /// Alpha is zeroed at wake so the screen starts uncovered until the first push. The image
        /// itself is left enabled.
        /// </summary>
        protected override void Element_Awake()
        {
            m_image = gameObject.GetComponent<Image>();

            m_color = m_image.color;
            m_color.a = 0.0f;
            m_image.color = m_color;

            // order is important, keep this 
            global::ApplicationState.e_returning_to_screen += clear_and_stop_fader;
            global::ApplicationState.e_screen_returned_to += start_fader;
        }

        /// <summary>
        /// UI input is disabled for the whole fade. It comes back only at the end of fade_out or in
        /// clear_and_stop_fader.
        /// </summary>
        private IEnumerator fade_in()
        {
            InputSys.Global().SetUIEnabled(false);
            

            // The fade starts from the current alpha, so a fade_in that begins partway through a
            // fade_out continues from that point.
            float startAlpha = m_image.color.a;
            float tempTime = 0.0f;
            float temp_max = m_max;
            m_image.enabled = true;

            Color myColor = m_image.color;
            myColor.a = m_max;

            while (tempTime < 1.0f)
            {

                // A zero duration jumps to the target in one frame instead of dividing by zero.
                if (!Mathf.Approximately(m_time, 0.0f))
                {
                    // Progress is normalised time. With m_time 0.5 at 60 fps each frame adds about
                    // 0.033, so the fade takes roughly 30 frames.
                    tempTime += Time.deltaTime / m_time;
                }
                else
                {
                    tempTime = 1.0f;
                }
                // Lerp clamps t, so an overshoot past 1 still lands exactly on the target alpha.
                myColor.a = Mathf.Lerp(startAlpha, temp_max, tempTime);
                m_image.color = myColor;
                yield return null;
            }
        }

        private IEnumerator fade_out()
        {
            

            float startAlpha = m_image.color.a;
            float tempTime = 0.0f;

            Color myColor = m_image.color;

            while (tempTime < 1.0f)
            {

                if (!Mathf.Approximately(m_time, 0.0f))
                {
                    tempTime += Time.deltaTime / m_time;
                }
                else
                {
                    tempTime = 1.0f;
                }

                myColor.a = Mathf.Lerp(startAlpha, 0.0f, tempTime);
                m_image.color = myColor;
                yield return null;
            }

            // The image is disabled only once it is fully transparent.
            m_image.enabled = false;

            InputSys.Global().SetUIEnabled(true);
        }

        /// <summary>
        /// Drops every pending name, snaps alpha to zero and restores input. Pushes and pops are
        /// then ignored until start_fader runs.
        /// </summary>
        private void clear_and_stop_fader()
        {
            if (this == null)
            {
                global::ApplicationState.e_returning_to_screen -= clear_and_stop_fader;
                global::ApplicationState.e_screen_returned_to -= start_fader;
                return;
            }
            if (m_fade != null)
            {
                StopCoroutine(m_fade);
                m_fade = null;
            }
            faderList.Clear();
            m_image.color = new Color(m_image.color.r, m_image.color.g, m_image.color.b, 0.0f);
            if (!InputSys.Global().IsUIEnabled())
            {
                InputSys.Global().SetUIEnabled(true);
            }
            m_enabled = false;
        }

        private void start_fader()
        {
            m_enabled = true;
        }

        /// <summary>
        /// True once fade_in has finished, because its last Lerp lands exactly on m_max.
        /// </summary>
        public bool IsFadedIn()
        {
            if (m_image.color.a >= m_max)
            {
                return true;
            }
            return false;
        }

        public bool IsFadedOut()
        {
            if (m_image.color.a <= 0.0f)
            {
                return true;
            }
            return false;
        }

        /// <summary>
        /// Only a push onto an empty list starts fade_in; later pushes just queue. A repeated name
        /// is added again, and each copy needs its own pop.
        /// </summary>
        public void PushFader(string name)
        {
            if (!m_enabled)
            {
                return;
            }

            if (faderList.Count == 0)
            {
                if (m_fade != null)
                {
                    StopCoroutine(m_fade);
                }
                m_fade = StartCoroutine(fade_in());
            }
            faderList.Add(name);
        }

        public void PopFader(string name)
        {
            if (!m_enabled)
            {
                return;
            }

            // Unknown names are ignored. Remove takes out one occurrence, so the fade out starts
            // only when the last entry goes.
            if (faderList.Contains(name))
            {
                faderList.Remove(name);
                if (faderList.Count < 1)
                {
                    if (m_fade != null)
                    {
                        StopCoroutine(m_fade);
                    }
                    m_fade = StartCoroutine(fade_out());
                }
            }
        }

        public IEnumerator PushFaderAndWait(string name)
        {
            PushFader(name);

            //wait for the animation to finish
            while (m_enabled && !IsFadedIn())
            {
                yield return null;
            }
        }
    }
}
