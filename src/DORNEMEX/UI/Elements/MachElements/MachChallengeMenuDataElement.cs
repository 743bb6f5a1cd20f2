/*
 * Describes one challenge entry with texts, a track logo, a head shot, and sponsored and completed
 * flags. Several getters derive their values from the flags rather than returning stored text: the
 * second label and the sub-heading are each either a fixed string or empty. Completion can be
 * changed after construction through SetCompletion.
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachChallengeMenuDataElement : AMachListDataElement
    {
        private string m_id;
        protected string m_label;
        private string m_title;
        private string m_challenges;
        private string m_body;
        private Sprite m_track_logo;
        private Sprite m_head_shot;
        private bool m_is_sponsored;
        private bool m_is_completed;


        /// <summary>
        /// Sets only the label; the id and the other texts stay null and both flags stay false. So
        /// GetId returns null, and GetLabel2 and GetSubHeading return empty strings.
        /// </summary>
        public MachChallengeMenuDataElement(string label)
        {
            m_label = label;
        }

        public MachChallengeMenuDataElement(string id, string label, string title, string challenges, string body, Sprite track_logo, Sprite head_shot, bool is_sponsored, bool is_completed, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            m_id = id;
            m_label = label;
            m_title = title;
            m_challenges = challenges;
            m_body = body;
            m_track_logo = track_logo;
            m_head_shot = head_shot;
            m_is_sponsored = is_sponsored;
            m_is_completed = is_completed;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override bool GetBool()
        {
            return m_is_completed;
        }

        public override string GetLabel()
        {
            return m_label;
        }

        /// <summary>
        /// Follows m_is_completed at call time, so after SetCompletion(true) this returns the
        /// completed marker text and GetBool returns true.
        /// </summary>
        public override string GetLabel2()
        {
            if ( m_is_completed )
            {
                return "COMPLETED";
            }
            else
            {
                return "";
            }
        }

        public override string GetLabel3()
        {
            return m_title;
        }

        public override string GetLabel4()
        {
            return m_body;
        }

        public override string GetLabel5()
        {
            return m_challenges;
        }

        public void SetCompletion( bool is_completed )
        {
            m_is_completed = is_completed;
        }

        /// <summary>
        /// Returns a fixed key string for sponsored challenges and an empty string otherwise; the
        /// sponsor itself is not stored.
        /// </summary>
        public override string GetSubHeading()
        {
            if ( m_is_sponsored )
            {
                return "TOYOTA_SHOWN";
            }
            else
            {
                return "";
            }
        }

        public override Sprite GetImage()
        {
            return m_track_logo;
        }

        public override Sprite GetImage2()
        {
            return m_head_shot;
        }

    }
}
