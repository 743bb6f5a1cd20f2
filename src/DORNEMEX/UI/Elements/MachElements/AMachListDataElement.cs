/*
 * Base row model for list and menu screens. It offers a fixed set of generic slots (text, floats,
 * images, bools, ints, a color and several game-state objects), each with a neutral default.
 * Concrete rows override only the slots their view reads. Views such as DLCStoreListDisplayElement
 * reach these slots and the enabled, selectable and visible flags through
 * IMachMenuButtonDisplayable. The three flags start true unless a constructor passes them, and the
 * blank-line flag starts false. GetId is the only abstract member, so every row must supply an
 * identifier.
 */
using System.Collections.Generic; // List

using UnityEngine;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// Most flag setters and getters are explicit interface implementations. Code holding the
    /// concrete row type must cast to IMachMenuButtonDisplayable to reach them; IsSelectable is the
    /// exception.
    /// </summary>
    public abstract class AMachListDataElement : AMachDataElement, IMachMenuButtonDisplayable
    {
        // #####
        // member data
        // #####
        // control flags
        protected bool m_is_enabled;
        protected bool m_is_selectable;
        protected bool m_is_visible;
        /// <summary>
        /// Neither constructor sets this flag, so it stays false until SetIsBlankLine is called
        /// through the interface.
        /// </summary>
        protected bool m_is_blank_line;

        // #####
        // pure virtual methods
        // #####
        public abstract string GetId();

        // #####
        // private methods
        // #####
        private void init(bool is_enabled, bool is_selectable, bool is_visible)
        {
            m_is_enabled = is_enabled;
            m_is_selectable = is_selectable;
            m_is_visible = is_visible;
        }

        // #####
        // constructor methods
        // #####
        protected AMachListDataElement()
        {
            // Rows built without flags come out enabled, selectable and visible.
            init(true, true, true);
        }

        protected AMachListDataElement(bool is_enabled, bool is_selectable, bool is_visible)
        {
            init(is_enabled, is_selectable, is_visible);
        }

        // #####
        // public methods
        // #####            
        // #####
        // terminal setters methods
        // #####
        void IMachMenuButtonDisplayable.SetIsEnabled(bool is_enabled)
        {
            m_is_enabled = is_enabled;
        }

        void IMachMenuButtonDisplayable.SetIsSelectable(bool is_selectable)
        {
            m_is_selectable = is_selectable;
        }

        void IMachMenuButtonDisplayable.SetIsVisible(bool is_visible)
        {
            m_is_visible = is_visible;
        }

        void IMachMenuButtonDisplayable.SetIsBlankLine(bool is_blank_line)
        {
            m_is_blank_line = is_blank_line;
        }

        // #####            
        // terminal getters methods
        // #####
        bool IMachMenuButtonDisplayable.IsEnabled()
        {
            return (m_is_enabled);
        }

        /// <summary>
        /// Unlike the other flag getters, this one is public on the class, so callers can use it
        /// without an interface cast.
        /// </summary>
        public bool IsSelectable()
        {
            return (m_is_selectable);
        }

        bool IMachMenuButtonDisplayable.IsVisible()
        {
            return (m_is_visible);
        }

        bool IMachMenuButtonDisplayable.IsBlankLine()
        {
            return (m_is_blank_line);
        }

        /// <summary>
        /// Text slots default to an empty string rather than null. DLCStoreListDisplayElement's
        /// update_helper compares against "" to decide whether to show text and the price tag.
        /// </summary>
        public virtual string GetTitle()
        {
            return ("");
        }

        public virtual string GetSubHeading()
        {
            return ("");
        }

        public virtual string GetLabel()
        {
            return ("");
        }

        public virtual string GetLabel2()
        {
            return ("");
        }

        public virtual string GetLabel3()
        {
            return ("");
        }

        public virtual string GetLabel4()
        {
            return ("");
        }

        public virtual string GetLabel5()
        {
            return ("");
        }

        public virtual string GetLabel6()
        {
            return ("");
        }

        /// <summary>
        /// Float slots default to 1.0f, unlike the int slots. A row that does not override them
        /// never returns zero here.
        /// </summary>
        public virtual float GetFloat()
        {
            return (1.0f);
        }

        public virtual float GetFloat2()
        {
            return (1.0f);
        }

        public virtual float GetFloat3()
        {
            return (1.0f);
        }

        public virtual float GetFloat4()
        {
            return (1.0f);
        }

        /// <summary>
        /// Image slots default to null. DLCStoreListDisplayElement shows its erase sprites when
        /// GetImage returns null.
        /// </summary>
        public virtual Sprite GetImage()
        {
            return (null);
        }

        public virtual Sprite GetImage2()
        {
            return (null);
        }

        public virtual Sprite GetImage3()
        {
            return (null);
        }

        /// <summary>
        /// All eleven bool slots default to false, so any flag a row does not override reads as
        /// off.
        /// </summary>
        public virtual bool GetBool()
        {
            return (false);
        }

        public virtual bool GetBool2()
        {
            return (false);
        }

        public virtual bool GetBool3()
        {
            return (false);
        }

        public virtual bool GetBool4()
        {
            return (false);
        }

        public virtual bool GetBool5()
        {
            return (false);
        }

        public virtual bool GetBool6()
        {
            return (false);
        }

        public virtual bool GetBool7()
        {
            return (false);
        }

        public virtual bool GetBool8()
        {
            return (false);
        }

        public virtual bool GetBool9()
        {
            return (false);
        }

        public virtual bool GetBool10()
        {
            return (false);
        }

        public virtual bool GetBool11()
        {
            return (false);
        }

        /// <summary>
        /// Defaults to white, and none of the rows below override it.
        /// </summary>
        public virtual Color GetColor()
        {
            return (Color.white);
        }

        /// <summary>
        /// All ten int slots default to 0. Each row gives the numbered slots its own meaning, so
        /// one index carries unrelated data across row types. For example, GetInt5 is total
        /// expenses in AccountingCardDataElement but top 10 finishes in CareerStatsDataElement.
        /// </summary>
        public virtual int GetInt()
        {
            return (0);
        }

        public virtual int GetInt2()
        {
            return (0);
        }

        public virtual int GetInt3()
        {
            return (0);
        }

        public virtual int GetInt4()
        {
            return (0);
        }

        public virtual int GetInt5()
        {
            return (0);
        }

        public virtual int GetInt6()
        {
            return (0);
        }

        public virtual int GetInt7()
        {
            return (0);
        }

        public virtual int GetInt8()
        {
            return (0);
        }

        public virtual int GetInt9()
        {
            return (0);
        }

        public virtual int GetInt10()
        {
            return (0);
        }

        /// <summary>
        /// Rows without a team return the none team.
        /// </summary>
        public virtual TeamId GetTeamId()
        {
            return (TeamId.NONE_TEAM_ID);
        }

        /// <summary>
        /// These object slots return null unless overridden. Of the rows below, only the two car
        /// part rows override one of them (GetCarPartDisplay).
        /// </summary>
        public virtual ISeasonProgress GetSeasonProgress()
        {
            return (null);
        }

        public virtual ISeasonProgressViewModel GetSeasonProgressViewModel()
        {
            return (null);
        }

        public virtual ChassisWorkPlanDisplay GetWorkPlanDisplay()
        {
            return null;
        }

        public virtual CarPartDisplay GetCarPartDisplay()
        {
            return null;
        }

        public virtual PerDifficultyData[] GetPDD()
        {
            return null;
        }

        public virtual List<RecordData> GetRecordData()
        {
            return null;
        }
    }
}
