/*
 * Row data for one series' accounting card: a series name and logo, a has-team flag, and earnings
 * and expense figures. All values are set once through the constructor and have no setters. The
 * int slots carry the money in a fixed order. GetInt through GetInt4 hold earnings (total, races,
 * sponsors, merch), and GetInt5 through GetInt8 hold expenses (total, parts, repairs, team).
 */
using System.Collections.Generic; // List

using UnityEngine;


namespace DORNEMEX.UI.Elements.MachElements
{
    public class AccountingCardDataElement : AMachListDataElement
    {
        // #####
        // member data
        // #####
        string m_series_name;
        bool m_has_team;
        Sprite m_series_logo;
        /// <summary>
        /// Totals are stored exactly as passed in, not summed from their parts. For example,
        /// earnings_total is whatever the caller gave, whatever races, sponsors and merch add up
        /// to.
        /// </summary>
        int m_earnings_total;
        int m_earnings_races;
        int m_earnings_sponsors;
        int m_earnings_merch;
        int m_expenses_total;
        int m_expenses_parts;
        int m_expenses_repairs;
        int m_expenses_team;

        // #####
        // public methods
        // #####
        public AccountingCardDataElement(string series_name, bool has_team, Sprite series_logo, int earnings_total, int earn_races, int earnings_sponsors, int earnings_merch, int expenses, int expenses_parts, int expenses_repairs, int expenses_team)
        {
            // Every money argument is an int, so swapping two compiles without error and silently
            // moves a figure into the wrong slot. The call must keep init's parameter order.
            init(series_name, has_team, series_logo, earnings_total, earn_races, earnings_sponsors, earnings_merch, expenses, expenses_parts, expenses_repairs, expenses_team);
        }

        private void init(string series_name, bool has_team, Sprite series_logo, int earnings_total, int earnings_races, int earnings_sponsors, int earnings_merch, int expenses, int expenses_parts, int expenses_repairs, int expenses_team)
        {
            m_series_name = series_name;
            m_has_team = has_team;
            m_series_logo = series_logo;
            m_earnings_total = earnings_total;
            m_earnings_races = earnings_races;
            m_earnings_sponsors = earnings_sponsors;
            m_earnings_merch = earnings_merch;
            // The constructor argument named expenses becomes the expense total read through
            // GetInt5.
            m_expenses_total = expenses;
            m_expenses_parts = expenses_parts;
            m_expenses_repairs = expenses_repairs;
            m_expenses_team = expenses_team;
        }

        /// <summary>
        /// The series name doubles as the row id, so two cards for the same series share one id.
        /// </summary>
        public override string GetId()
        {
            return (m_series_name);
        }

        public override string GetLabel()
        {
            return (m_series_name);
        }

        public override Sprite GetImage()
        {
            return (m_series_logo);
        }

        public override bool GetBool()
        {
            return (m_has_team);
        }

        public override int GetInt()
        {
            return (m_earnings_total);
        }

        public override int GetInt2()
        {
            return (m_earnings_races);
        }

        public override int GetInt3()
        {
            return (m_earnings_sponsors);
        }

        public override int GetInt4()
        {
            return (m_earnings_merch);
        }

        public override int GetInt5()
        {
            return (m_expenses_total);
        }

        public override int GetInt6()
        {
            return (m_expenses_parts);
        }

        public override int GetInt7()
        {
            return (m_expenses_repairs);
        }

        public override int GetInt8()
        {
            return (m_expenses_team);
        }
    }
}
