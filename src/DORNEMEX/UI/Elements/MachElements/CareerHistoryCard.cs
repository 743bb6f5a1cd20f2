/*
 * Binds a season entry to a card: the season number becomes the name text, and a count becomes a
 * row of numbered tick objects built from a prefab. The enabled, visible and selected flags come
 * from the bound data. A list drives the card through SetData, OnSelected and OnDeselected. The
 * card keeps its own selected flag, so it survives a rebind. SetData must run before any other
 * interface call, since each of those reads the bound data.
 */
using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements {

    public class CareerHistoryCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable{
        [SerializeField] private TMPro.TextMeshProUGUI m_season_name;
        [SerializeField] private GameObject m_tick_prefab;
        [SerializeField] private RectTransform m_tick_attach_point;
        [SerializeField] private RectTransform m_timeline_attach_point;

        /// <summary>
        /// Set by OnSelected and cleared by OnDeselected; SetData reads it so a card rebound while
        /// selected stays selected.
        /// </summary>
        bool m_is_selected = false;

        IMachMenuButtonDisplayable m_data = null;

        void set_state_to_regular() {
        }

        void set_state_to_disabled() {
        }

        void set_state_to_selected() {
            m_is_selected = true;
        }

        void set_state_to_deselected() {
            if (!m_data.IsEnabled())
                set_state_to_disabled();

            m_is_selected = false;
        }

        /// <summary>
        /// Rebuilds only when the child count differs. With 5 ticks present and 3 requested, all 5
        /// are destroyed and three new ones numbered 1, 2, 3 are made. With 3 present and 3
        /// requested nothing changes, and the old ticks keep their numbers.
        /// </summary>
        void populate_ticks(int ticks) {
            if (m_tick_attach_point.childCount != ticks) {
                foreach (Transform child in m_tick_attach_point)
                    GameObject.Destroy(child.gameObject);

                for (int tick = 1; tick <= ticks; ++tick) {
                    GameObject tick_object = GameObject.Instantiate(m_tick_prefab);
                    tick_object.transform.SetParent(m_tick_attach_point.transform, false);
                    tick_object.GetComponent<Screens.CareerCompany_History.CareerHistoryCardTick>().
                            SetData(tick);
                }
            }
        }

        public RectTransform GetTimelineAttachPoint() {
            return m_timeline_attach_point;
        }

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data) {
            m_data = data;

            if (m_data.IsEnabled()) {
                //set the visuals
                m_season_name.text = m_data.GetInt() == 0 ? "Intro Season" : $"Season {m_data.GetInt()}";
                populate_ticks(m_data.GetInt2());

                if (m_is_selected)
                    set_state_to_selected();
                else
                    set_state_to_deselected();
            } else {
                // A disabled entry leaves the name and ticks as the previous binding left them.
                set_state_to_disabled();
            }

            this.gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected() {
            set_state_to_selected();
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted() {
            yield break;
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
