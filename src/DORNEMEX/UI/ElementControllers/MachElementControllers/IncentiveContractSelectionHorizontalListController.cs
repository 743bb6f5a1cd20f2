/*
 * Horizontal list of incentive contract buttons that also fills a fixed set of text boxes with
 * track names.
 */
using System.Collections.Generic;
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine.UI;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class IncentiveContractSelectionHorizontalListController : MachHorizontalListController<MachIncentiveListDataElement, IncentiveContractButton>
    {
        [SerializeField] private FlexibleTextBox[] m_track_displays = null;
        /// <summary>
        /// Fills the displays in order with the given names and gives each remaining display an
        /// empty string. There must be no more names than displays.
        /// </summary>
        public void SetTracks(List<string> track_names)
        {
            int i = 0;
            for (; i < track_names.Count; i++)
            {
                m_track_displays[i].SetData(track_names[i]);
            }
            for (; i < m_track_displays.Length; i++)
            {
                m_track_displays[i].SetData("");
            }
        }
    }
}
