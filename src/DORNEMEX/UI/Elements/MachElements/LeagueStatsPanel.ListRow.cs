/*
 * Implements one row of a league standings table as a list item. SetData copies a driver's number
 * image, name, position, points, result counts, poles, average finish and a player flag from
 * IMachMenuButtonDisplayable data into the row's fields. The row is display only; its selection
 * and interaction callbacks do nothing.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Utility;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Elements.MachElements
{
    // editor properties
    public partial class LeagueStatsPanel : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {
        [SerializeField] private GameObject m_alternating_background;
        [SerializeField] private GameObject m_player_indicator;
        [SerializeField] private Image m_driver_number;
        [SerializeField] private TextMeshProUGUI m_pos;
        [SerializeField] private TextMeshProUGUI m_driver_name;
        [SerializeField] private TextMeshProUGUI m_points;
        [SerializeField] private TextMeshProUGUI m_poles;
        [SerializeField] private TextMeshProUGUI m_top_20s;
        [SerializeField] private TextMeshProUGUI m_top_10s;
        [SerializeField] private TextMeshProUGUI m_top_5s;
        [SerializeField] private TextMeshProUGUI m_wins;
        [SerializeField] private TextMeshProUGUI m_average_finish;

        private IMachMenuButtonDisplayable m_data;

        /// <summary>
        /// Set by the caller, for example to shade every other row; SetData leaves it as it is.
        /// </summary>
        public void showAlternatingBackground( bool show)
        {
            m_alternating_background.SetActive(show);
        }


        #region IMachListable Methods

        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;

            // A disabled entry leaves every field showing what it showed before, and only
            // visibility below is updated.
            if( m_data.IsEnabled() )
            {
                // driver number
                m_driver_number.sprite = m_data.GetImage();
                // driver name
                m_driver_name.text = m_data.GetLabel(); 
                // driver position
                m_pos.text = StringUtil.MakeCountString(m_data.GetInt());
                // driver points
                m_points.text = StringUtil.MakeCountString(m_data.GetInt2());
                // driver wins
                m_wins.text = StringUtil.MakeCountString(m_data.GetInt3());
                // driver top5
                m_top_5s.text = StringUtil.MakeCountString(m_data.GetInt4());
                // driver top10
                m_top_10s.text = StringUtil.MakeCountString(m_data.GetInt5());
                // driver top20
                m_top_20s.text = StringUtil.MakeCountString(m_data.GetInt6());
                // driver poles 
                m_poles.text = StringUtil.MakeCountString( m_data.GetInt7());

                // Average finish is taken from the eighth integer getter and formatted like the
                // counts above.
                m_average_finish.text = StringUtil.MakeCountString( m_data.GetInt8() );

                // is driver the player
                m_player_indicator.SetActive(m_data.GetBool());
            }

            // Visibility is applied whether or not the entry is enabled.
            gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
           
        }

        /// <summary>
        /// Ends at once, so interacting with a row has no animation to wait for.
        /// </summary>
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
          
        }

        /// <summary>
        /// These forward to m_data, so SetData must have run first.
        /// </summary>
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

        #endregion
    }
}
