/*
 * Backs one row of a global leaderboard that can be created as a placeholder and then filled or
 * cleared in place. The update methods rewrite position, name, verified flag and lap time
 * together, and set the base class's enabled and selectable fields. None of them change the id or
 * visibility.
 */
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class MachMultiplayerGlobalLeaderboardRowDataElement : AMachListDataElement
    {
        private string m_id;
        private int m_position;
        private string m_user_name;
        private bool m_user_is_verified;
        private string m_lap_time;


        public MachMultiplayerGlobalLeaderboardRowDataElement(int position, string user_name, bool is_verified, string lap_time, string id)
        {
            m_position = position;
            m_user_name = user_name;
            m_user_is_verified = is_verified;
            m_lap_time = lap_time;
            m_id = id;
        }

        public MachMultiplayerGlobalLeaderboardRowDataElement(int position, string user_name, bool is_verified, string lap_time, string id, bool is_enabled, bool is_selectable, bool is_visible) : base(is_enabled, is_selectable, is_visible)
        {
            m_position = position;
            m_user_name = user_name;
            m_user_is_verified = is_verified;
            m_lap_time = lap_time;
            m_id = id;
        }

        /// <summary>
        /// Creates a placeholder row that is enabled and visible but not selectable, with a null
        /// name and lap time until UpdateData fills it.
        /// </summary>
        public MachMultiplayerGlobalLeaderboardRowDataElement(int position, string id )
        {
            m_position = position;
            m_user_name = null;
            m_user_is_verified = false;
            m_lap_time = null;
            m_id = id;
            
            m_is_enabled = true;
            m_is_selectable = false;
            m_is_visible = true;
        }

        public void UpdateData( int position,  string user_name,  bool is_verified,  string lap_time )
        {
            m_position = position;
            m_user_name = user_name;
            m_user_is_verified = is_verified;
            m_lap_time = lap_time;

            m_is_enabled = true;
            m_is_selectable = true;
        }

        /// <summary>
        /// Fills a row that has a position but no entry, showing "--" for name and lap time while
        /// staying selectable.
        /// </summary>
        public void UpdateData( int position )
        {
            m_position = position;
            m_user_name = "--";
            m_user_is_verified = false;
            m_lap_time = "--";

            m_is_enabled = true;
            m_is_selectable = true;
        }

        /// <summary>
        /// Clears the row to position -1 with null texts and makes it neither enabled nor
        /// selectable; the id stays.
        /// </summary>
        public void SetAsBlank()
        {
            m_position = -1;
            m_user_name = null;
            m_user_is_verified = false;
            m_lap_time = null;

            m_is_enabled = false;
            m_is_selectable = false;
        }

        /// <summary>
        /// Overrides only selectability; a later UpdateData call sets it back to true.
        /// </summary>
        public void SetSelectable( bool is_selectable )
        {
            m_is_selectable = is_selectable;
        }

        public override string GetId()
        {
            return m_id;
        }

        /// <summary>
        /// The user name goes out through the title slot and the lap time through the sub-heading
        /// slot.
        /// </summary>
        public override string GetTitle()
        {
            return m_user_name;
        }

        public override string GetSubHeading()
        {
            return m_lap_time;
        }

        public override int GetInt()
        {
            return m_position;
        }

        public override bool GetBool()
        {
            return m_user_is_verified;
        }
    }
}
