/*
 * A row object is built once and then switched between a user, an AI driver and a blank slot by
 * the three UpdateData overloads. Each overload rewrites the fields that kind uses, so values from
 * the previous occupant don't show. SetPosition, SetChat and SetIsSelectable then change single
 * fields. The getters map fields onto the generic slots: position, season points, start position
 * and multiplayer index in GetInt to GetInt4, and verified, AI and chatting in GetBool to
 * GetBool3.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One row of a lobby's entry list: a joined user, an AI driver filling a slot, or a blank
    /// slot. A blank slot has no name (GetTitle is null) and is disabled. Season points, start
    /// position and multiplayer index are -1 where they don't apply.
    /// </summary>
    public class MultiplayerEntryListDriverRowDataElement : AMachListDataElement
    {
        private string m_id;
        private int m_position;
        /// <summary>
        /// -1 marks a missing number. The flags-only constructor leaves these at -1 and the name
        /// null, so such a row reads as a blank slot until an UpdateData call.
        /// </summary>
        private int m_season_points = -1;
        private Sprite m_car_number;
        private string m_name;
        private bool m_is_verified;
        private string m_best_lap;
        private int m_start_position = -1;
        private int m_mp_idx = -1;
        private bool m_is_ai;
        private bool m_is_chatting;

        public MultiplayerEntryListDriverRowDataElement(int position, int season_points, Sprite car_number, string name,
            bool is_verified, string best_lap, int start_position, int mp_idx, string id)
        {
            m_id = id;
            // The id is set here because the user overload of UpdateData never touches it.
            UpdateData(position, season_points, car_number, name, is_verified, best_lap, start_position, mp_idx);
        }

        public MultiplayerEntryListDriverRowDataElement(int position, Sprite car_number, string name, string id)
        {
            m_id = id;
            UpdateData(position, car_number, name);
        }

        public MultiplayerEntryListDriverRowDataElement(string id, bool is_enabled, bool is_selectable, bool is_visible)
            : base(is_enabled, is_selectable, is_visible)
        {
            m_id = id;
        }

        /// <summary>
        /// Makes this row a joined user's.
        /// </summary>
        public void UpdateData(int position, int season_points, Sprite car_number, string name,
            bool is_verified, string best_lap, int start_position, int mp_idx)
        {
            m_position = position;
            m_season_points = season_points;
            m_car_number = car_number;
            m_name = name;
            m_is_verified = is_verified;
            m_best_lap = best_lap;
            m_start_position = start_position;
            m_mp_idx = mp_idx;
            // m_is_chatting is not cleared here, so a slot flagged as chatting keeps that flag
            // when a user takes it; the AI and blank overloads do clear it.
            m_is_ai = false;
            m_is_enabled = true;
            m_is_selectable = true;
        }

        /// <summary>
        /// Makes this row an AI driver's. AI rows can't be selected.
        /// </summary>
        public void UpdateData(int position, Sprite car_number, string name)
        {
            m_position = position;
            // AI rows get -1 for season points, start position and multiplayer index and an empty
            // best lap. GetInt2 to GetInt4 therefore read -1 rather than the numbers of a user who
            // held the slot before.
            m_season_points = -1;
            m_car_number = car_number;
            m_name = name;
            m_is_verified = false;
            m_best_lap = "";
            m_start_position = -1;
            m_mp_idx = -1;
            m_is_ai = true;
            m_is_chatting = false;
            m_is_enabled = true;
            m_is_selectable = false;
        }

        /// <summary>
        /// Makes this row a blank slot with the given id.
        /// </summary>
        public void UpdateData(string id)
        {
            // The position is kept, so a blank slot still reports its place through GetInt; only
            // the id and the user fields change.
            m_id = id;
            m_season_points = -1;
            m_car_number = null;
            m_name = null;
            m_is_verified = false;
            m_best_lap = "";
            m_start_position = -1;
            m_mp_idx = -1;
            m_is_ai = false;
            m_is_chatting = false;
            // Disabled and unselectable, unlike user rows (both true) and AI rows (enabled,
            // unselectable).
            m_is_enabled = false;
            m_is_selectable = false;
        }

        /// <summary>
        /// The row's id moves with its position because the caller passes both together; the driver
        /// data stays as it was.
        /// </summary>
        public void SetPosition(int position, string id)
        {
            m_position = position;
            m_id = id;
        }

        public void SetChat(bool is_chatting)
        {
            m_is_chatting = is_chatting;
        }

        /// <summary>
        /// Holds only until the next UpdateData call, which sets selectability again from the row's
        /// kind.
        /// </summary>
        public void SetIsSelectable(bool is_selectable)
        {
            m_is_selectable = is_selectable;
        }

        /// <summary>
        /// Returns -1 for AI and blank rows; for a user row it is whatever index the caller gave.
        /// This is the same value GetInt4 returns.
        /// </summary>
        public int GetMultiplayerIndex()
        {
            return m_mp_idx;
        }

        public int GetSeasonPoints()
        {
            return m_season_points;
        }

        public int GetStartPosition()
        {
            return m_start_position;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override string GetTitle()
        {
            return m_name;
        }

        /// <summary>
        /// UpdateData sets the best lap to an empty string for AI and blank rows, but a row made by
        /// the flags-only constructor returns null here until then.
        /// </summary>
        public override string GetSubHeading()
        {
            return m_best_lap;
        }

        public override Sprite GetImage()
        {
            return m_car_number;
        }

        public override int GetInt()
        {
            return m_position;
        }

        public override int GetInt2()
        {
            return m_season_points;
        }

        public override int GetInt3()
        {
            return m_start_position;
        }

        public override int GetInt4()
        {
            return m_mp_idx;
        }

        public override bool GetBool()
        {
            return m_is_verified;
        }

        public override bool GetBool2()
        {
            return m_is_ai;
        }

        public override bool GetBool3()
        {
            return m_is_chatting;
        }
    }
}
