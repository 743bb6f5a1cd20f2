// STUNT RACING SPECIFIC.
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class TweetResponseVerticalMenuController : MachVerticalMenuController<BasicTitleSubTitleDataElement, TweetResponseTile>
    {
        [SerializeField] private Transform m_button_attach_point = null;

        /// <summary>
        /// Uses the attach point's children, in hierarchy order, as the tiles. A child without a
        /// TweetResponseTile adds a null entry.
        /// </summary>
        public void Initialize(List<BasicTitleSubTitleDataElement> data_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            List<TweetResponseTile> visual_els = new List<TweetResponseTile>();
            for(int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                TweetResponseTile btn = m_button_attach_point.GetChild(i).GetComponent<TweetResponseTile>();
                visual_els.Add(btn);
            }

            init_list_controller(data_els, visual_els, starting_id, anim_sys);
        }

        /// <summary>
        /// Overload for callers that already hold their tile list, for example tiles they created
        /// themselves, so the attach point's children are not read.
        /// </summary>
        public void Initialize(List<BasicTitleSubTitleDataElement> data_els, List<TweetResponseTile> visual_els, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            init_list_controller(data_els, visual_els, starting_id, anim_sys);
        }
    }
}
