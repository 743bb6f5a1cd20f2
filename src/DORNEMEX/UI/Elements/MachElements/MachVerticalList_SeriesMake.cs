/*
 * Shows two images, taken from the data's GetImage and GetImage2. Each image is hidden when its
 * sprite is null. set_sprites runs on SetData and again every frame from Update, so images that
 * change later appear without another SetData. Selection, stepping and enable calls do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachVerticalList_SeriesMake : AMachVListSwitchable
    {
        [SerializeField] private Image series_graphic;
        [SerializeField] private Image make_graphic;

        protected bool m_is_selected = false;

        public override IEnumerator Increment(bool is_at_edge)
        {
            yield break;
        }
        public override IEnumerator Decrement(bool is_at_edge)
        {
            yield break;
        }
        public override void InitVisuals(bool is_at_low_edge, bool is_at_high_edge, DORNEMEXAnimationSystem anim_system)
        {
        }

        public override void SetArrowStatus(bool is_at_low_edge, bool is_at_high_edge)
        {
        }
        public override void SetEnabled(bool enable)
        {
        }

        /// <summary>
        /// Visibility comes from the data, and the sprites are assigned at once rather than waiting
        /// for the next Update.
        /// </summary>
        public override void SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            gameObject.SetActive(m_data.IsVisible());
            set_sprites();
        }
        public override void OnSelected()
        {
        }

        public override void OnDeselected()
        {

        }

        /// <summary>
        /// Each getter is called twice per run: once to test for null and once to assign. When data
        /// is present, each image's final active state depends only on whether its own sprite
        /// exists. For example, if GetImage returns a sprite and GetImage2 returns null, the first
        /// image is shown and the second is cleared and hidden. With no data, both are cleared and
        /// hidden.
        /// </summary>
        private void set_sprites()
        {
            if (m_data != null)
            {
                series_graphic.gameObject.SetActive(true);
                if (m_data.GetImage() != null)
                {
                    series_graphic.sprite = m_data.GetImage();
                    series_graphic.gameObject.SetActive(true);
                }
                else
                {
                    series_graphic.sprite = null;
                    series_graphic.gameObject.SetActive(false);
                }

                if (m_data.GetImage2() != null)
                {
                    make_graphic.sprite = m_data.GetImage2();
                    make_graphic.gameObject.SetActive(true);
                }
                else
                {
                    make_graphic.sprite = null;
                    make_graphic.gameObject.SetActive(false);
                }
            }
            else
            {
                series_graphic.sprite = null;
                make_graphic.sprite = null;
                series_graphic.gameObject.SetActive(false);
                make_graphic.gameObject.SetActive(false);
            }
        }
        private void Update()
        {
            set_sprites();
        }

    }
}
