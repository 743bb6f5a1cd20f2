/*
 * Shows a car's series, photo, upgrade status, win rate and performance ring from a bound data
 * item. The item's bool acts as a readiness flag. While it is false, the photo is tinted gray and
 * a loading indicator spins each frame in Update; once it is true, Update re-reads the sprite and
 * tint every frame. Selection is only a flag kept across rebinding, and both Update and the list
 * queries read the bound item, so SetData must come first.
 */
using System.Collections;

using UnityEngine;
using UnityEngine.UI;

using TMPro;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class CarInfoCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {

        #region Serialized Fields
        [SerializeField]
        private TextMeshProUGUI m_series_name = null;

        [SerializeField]
        private Image m_car_photo = null;

        [SerializeField]
        private CarPerformanceFillRing m_performance_ring = null;

        [SerializeField]
        private GameObject m_fully_upgraded_box = null;
        [SerializeField]
        private GameObject m_not_fully_upgraded_box = null;

        [SerializeField]
        private TextMeshProUGUI m_win_rate = null;

        [SerializeField]
        private Image m_loading_indicator = null;
        #endregion

        /// <summary>
        /// Survives SetData so that a rebound card keeps its selection state.
        /// </summary>
        private bool m_is_selected;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular()
        {
        }

        private void set_state_to_disabled()
        {
        }

        private void set_state_to_selected()
        {
            m_is_selected = true;
        }

        private void set_state_to_deselected()
        {
            if (m_data.IsEnabled() == false)
            {
                set_state_to_disabled();
            }
            m_is_selected = false;
        }


        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            if (m_data.IsEnabled())
            {
                update_picture();
                m_series_name.text = m_data.GetLabel();

                // Approximately tolerates float rounding, so a value such as 0.9999999 still
                // counts as fully upgraded and shows only the upgraded box.
                bool isFullyUpgraded = Mathf.Approximately(m_data.GetFloat2(), 1.0f);

                m_fully_upgraded_box.SetActive(isFullyUpgraded);
                m_not_fully_upgraded_box.SetActive(!isFullyUpgraded);

                m_win_rate.text = StringUtil.MakePercentageString(m_data.GetFloat());

                // The ring receives the third, second and first ints in that order, with 0 as the
                // last argument.
                m_performance_ring.Initialize(m_data.GetInt3(), m_data.GetInt2(), m_data.GetInt(), 0);

                if (m_is_selected)
                {
                    set_state_to_selected();
                }
                else
                {
                    set_state_to_deselected();
                }

            }
            else
            {
                set_state_to_disabled();
            }

            gameObject.SetActive(m_data.IsVisible());
        }

        /// <summary>
        /// Called both from SetData and every frame from Update, so the indicator and tint always
        /// follow the current bool.
        /// </summary>
        private void update_picture()
        {
            m_loading_indicator.gameObject.SetActive(!m_data.GetBool());
            m_car_photo.sprite = m_data.GetImage();
            m_car_photo.color = m_data.GetBool() ? Color.white : Color.gray;
        }

        private void Update()
        {
            // Once the item is ready, the picture is refreshed and the spin is skipped. Otherwise
            // the indicator turns clockwise at 300 degrees per second, about 5 degrees per frame
            // at 60 frames per second.
            if(m_data.GetBool())
            {
                update_picture();
                return;
            }
            m_loading_indicator.transform.Rotate(0, 0, -300f * Time.deltaTime);
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
        }

        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }


    }
}
