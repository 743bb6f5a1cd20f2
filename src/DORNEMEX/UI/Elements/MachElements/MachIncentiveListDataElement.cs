/*
 * Describes an incentive row: a title, an optional top title, a payout text, a race goal and a
 * first goal, each goal with a task count and a completed count, plus a normal flag. All six
 * constructors funnel into init. The two-goal forms set the flag to true unless it is passed in.
 * The three-text forms leave the first goal null, the counts at zero and the flag false. The
 * getters spread these values over the title, sub-heading, label, int and bool slots.
 */
using DORNEMEX.UI.Elements.MachElements;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachIncentiveListDataElement : AMachListDataElement
    {
        private string m_top_title;
        private string m_title;
        private string m_race_goal;
        private string m_goal_1;
        private string m_payout;
        private int m_race_tasks;
        private int m_race_completed;
        private int m_goal_1_tasks;
        private int m_goal_1_completed;
        private bool m_is_normal;

       
        /// <summary>
        /// The only place fields are written; nothing changes them after construction.
        /// </summary>
        private void init(string title, string top_title, string payout_text, string race_goal_text, string goal_1_text,        int race_tasks, int race_completed, int goal_1_tasks, int goal_1_completed, bool is_normal)
        {
            m_title = title;
            m_top_title = top_title;
            m_payout = payout_text;
            m_race_goal = race_goal_text;
            m_goal_1 = goal_1_text;
            m_race_tasks = race_tasks;
            m_race_completed = race_completed;
            m_goal_1_tasks = goal_1_tasks;
            m_goal_1_completed = goal_1_completed;
            m_is_normal = is_normal;
        }

        public MachIncentiveListDataElement(string title, string payout_text, string race_goal_text, string goal_1_text, int race_tasks, int race_completed, int goal_1_tasks, int goal_1_completed, bool is_normal)
        {
            init(title, null, payout_text, race_goal_text, goal_1_text, race_tasks, race_completed, goal_1_tasks, goal_1_completed, is_normal);
        }

        public MachIncentiveListDataElement(string title, string payout_text, string race_goal_text, string goal_1_text, int race_tasks, int race_completed, int goal_1_tasks, int goal_1_completed, bool is_normal, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(title,null,payout_text, race_goal_text, goal_1_text, race_tasks, race_completed, goal_1_tasks, goal_1_completed, is_normal);
        }

        /// <summary>
        /// Same as the flagged constructor, with is_normal true and no top title.
        /// </summary>
        public MachIncentiveListDataElement(string title, string payout_text, string race_goal_text, string goal_1_text, int race_tasks, int race_completed, int goal_1_tasks, int goal_1_completed )
        {
            init(title, null, payout_text, race_goal_text, goal_1_text, race_tasks, race_completed, goal_1_tasks, goal_1_completed, true);
        }

        /// <summary>
        /// The only constructor that sets a top title, which GetLabel5 returns; every other
        /// constructor leaves it null.
        /// </summary>
        public MachIncentiveListDataElement(string title, string top_title, string payout_text, string race_goal_text, string goal_1_text, int race_tasks, int race_completed, int goal_1_tasks, int goal_1_completed)
        {
            init(title, top_title, payout_text, race_goal_text, goal_1_text, race_tasks, race_completed, goal_1_tasks, goal_1_completed, true);
        }

        /// <summary>
        /// Builds a race-goal-only row: no first goal, all four counts 0 and is_normal false.
        /// </summary>
        public MachIncentiveListDataElement( string title, string payout_text, string race_goal_text )
        {
            init(title, null, payout_text, race_goal_text, null, 0, 0, 0, 0, false );
        }

        public MachIncentiveListDataElement(string title, string payout_text, string race_goal_text, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            init(title, null, payout_text, race_goal_text, null, 0, 0, 0, 0, false );
        }

        /// <summary>
        /// Concatenates title, payout and first goal without separators, and null fields add
        /// nothing. So title "Win", payout "500" and no first goal give "Win500". The top title,
        /// race goal and counts are not part of the id.
        /// </summary>
        public override string GetId()
        {
            return m_title + m_payout + m_goal_1;
        }

        public override string GetTitle()
        {
            return m_title;
        }

        public override string GetSubHeading()
        {
            return m_payout;
        }

        public override string GetLabel()
        {
            return m_race_goal;
        }

        public override string GetLabel2()
        {
            return m_goal_1;
        }

        public override string GetLabel5()
        {
            return m_top_title;
        }

        /// <summary>
        /// GetInt and GetInt2 hold the race goal's task and completed counts; GetInt3 and GetInt4
        /// hold the first goal's.
        /// </summary>
        public override int GetInt()
        {
            return m_race_tasks;
        }

        public override int GetInt2()
        {
            return m_race_completed;
        }

        public override int GetInt3()
        {
            return m_goal_1_tasks;
        }

        public override int GetInt4()
        {
            return m_goal_1_completed;
        }

        public override bool GetBool()
        {
            return m_is_normal;
        }
    }
}
