/*
 * Row for one source of challenges. It holds a title and image, a flag stored in m_isDLC and read
 * through GetBool, and completed and total challenge counts read through GetInt and GetInt2. One
 * constructor leaves the base flags at their defaults and the other passes them explicitly; both
 * fill the fields through init.
 */
using System.Collections.Generic; // List

using UnityEngine;

using DORNEMEX.UI.Screens;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class ChallengeSourceDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_challenge_title;
        Sprite m_challenge_image;
        bool m_isDLC;
        int m_challenges_completed;
        int m_challenges_total;

        // #####
        // public methods
        // #####
        public ChallengeSourceDataElement(string title, Sprite image, bool _bool, int completed, int total)
        {
            init(title, image, _bool, completed, total);
        }

        public ChallengeSourceDataElement(string title, Sprite image, bool _bool, int completed, int total, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, image, _bool, completed, total);
        }

        private void init(string title, Sprite image, bool _bool, int completed, int total)
        {
            m_challenge_title = title;
            m_challenge_image = image;
            m_isDLC = _bool;
            m_challenges_completed = completed;
            m_challenges_total = total;
        }

        public override string GetId()
        {
            // The id joins title, completed and total with dots, e.g. title X with 3 of 10 gives
            // X.3.10. The id therefore changes whenever the completed count changes.
            return (string.Format("{0}.{1}.{2}", m_challenge_title, m_challenges_completed, m_challenges_total));
        }

        public override string GetTitle()
        {
            return (m_challenge_title);
        }

        public override Sprite GetImage()
        {
            return (m_challenge_image);
        }

        public override bool GetBool()
        {
            return (m_isDLC);
        }

        public override int GetInt()
        {
            return (m_challenges_completed);
        }

        public override int GetInt2()
        {
            return (m_challenges_total);
        }
    }
}
