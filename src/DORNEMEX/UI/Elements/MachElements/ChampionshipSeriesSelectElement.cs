/*
 * Shows a championship series as a selectable tile with a title and logo images. SetData copies
 * the title and the image into every logo, chooses the visual state and applies visibility.
 * Selection is kept by the overlapping-button animation system, initialised in Start, so a rebind
 * reads it back from there. SetData must run before the other interface calls, because they read
 * the bound data.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements {
    public class ChampionshipSeriesSelectElement : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable {
        [SerializeField] private TMPro.TextMeshProUGUI m_title_text;
        [SerializeField] private UnityEngine.UI.Image[] m_logos;
        [SerializeField] private OverlapingButtonAnimationSystem m_overlaping_button_anim_sys;

        IMachMenuButtonDisplayable m_data = null;

        void set_state_to_regular(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        void set_state_to_disabled(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(false, instant);
        }

        void set_state_to_selected(bool instant) {
            m_overlaping_button_anim_sys.SetSelected(true, instant);
        }

        void set_state_to_deselected() {
            if (!m_data.IsEnabled())
                set_state_to_disabled(false);
            else
                set_state_to_regular(false);
        }

        private void Start() {
            m_overlaping_button_anim_sys.Init();
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) {
            m_data = data;

            // Every logo image receives the same sprite, null included; their active state is not
            // touched.
            Array.ForEach(m_logos, image => image.sprite = m_data.GetImage());
            m_title_text.text = m_data.GetTitle();

            if (m_data.IsEnabled()) {
                // A tile rebound while selected re-enters the selected state animated. Otherwise
                // it snaps to regular, and disabled data snaps to the disabled look.
                if (m_overlaping_button_anim_sys.GetSelected())
                    set_state_to_selected(false);
                else
                    set_state_to_regular(true);
            } else {
                set_state_to_disabled(true);
            }

            gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected(false);
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
            // Yielding the animation system's enumerator makes a coroutine caller wait for the
            // interaction animation to finish.
            yield return m_overlaping_button_anim_sys.OnInteracted();
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected() {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled() {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable() {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible() {
            return m_data.IsVisible();
        }
    }
}
