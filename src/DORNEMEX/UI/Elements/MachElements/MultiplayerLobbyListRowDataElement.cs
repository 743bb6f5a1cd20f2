/*
 * Holds one lobby's display data and hands it to the list view through the generic getters of
 * AMachListDataElement, each getter returning one field unchanged. The full constructor fills
 * every field. The padding constructor only passes the enabled, selectable and visible flags to
 * the base, and leaves the fields at their initialisers, so a padding row yields empty strings,
 * null sprites, zeros and false.
 */
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One lobby of the lobby browser: its league logo and class badge, titles, player counts,
    /// host and the tags the row shows. A blank row only pads the list.
    /// </summary>
    public class MultiplayerLobbyListRowDataElement : AMachListDataElement
    {
        /// <summary>
        /// GetId returns this field. A padding row keeps the empty string, so any two padding rows
        /// report the same id.
        /// </summary>
        private string m_id = "";
        /// <summary>
        /// Sprites have no initialiser, so a padding row returns null from GetImage and GetImage2.
        /// </summary>
        private Sprite m_league_logo;
        private Sprite m_class_badge;
        private string m_lobby_type = "";
        private bool m_is_regular_lobby;
        private bool m_is_class_locked;
        private string m_status = "";
        private string m_category = "";
        private string m_track = "";
        private string m_race_length = "";
        /// <summary>
        /// The int and bool fields default to 0 and false. A padding row therefore reports no
        /// players, no wear and every flag off.
        /// </summary>
        private int m_wear_factor;
        private int m_cur_players;
        private int m_max_players;
        private string m_host_name = "";
        private bool m_host_is_verified;
        private bool m_chat_is_on;
        private bool m_ai_is_on;
        private bool m_is_sim_physics;
        private bool m_allows_custom_setups;
        private bool m_has_damage;
        private bool m_driving_aids_dont_match;
        private bool m_flags_are_all_the_same;
        private bool m_is_stage_race;

        /// <summary>
        /// This constructor calls the base parameterless constructor, so the row's enabled,
        /// selectable and visible flags are whatever that constructor sets. The id is the last
        /// argument here, though GetId is the first getter.
        /// </summary>
        public MultiplayerLobbyListRowDataElement(Sprite league_logo, Sprite class_badge, string lobby_type,
            bool is_regular_lobby, bool is_class_locked, string status, string category, string track,
            string race_length, int wear_factor, int cur_players, int max_players, string host_name,
            bool host_is_verified, bool chat_is_on, bool ai_is_on, bool is_sim_physics, bool allows_custom_setups,
            bool has_damage, bool driving_aids_dont_match, bool flags_are_all_the_same, bool is_stage_race, string id)
        {
            m_league_logo = league_logo;
            m_class_badge = class_badge;
            m_lobby_type = lobby_type;
            m_is_regular_lobby = is_regular_lobby;
            m_is_class_locked = is_class_locked;
            m_status = status;
            m_category = category;
            m_track = track;
            m_race_length = race_length;
            m_wear_factor = wear_factor;
            m_cur_players = cur_players;
            m_max_players = max_players;
            m_host_name = host_name;
            m_host_is_verified = host_is_verified;
            m_chat_is_on = chat_is_on;
            m_ai_is_on = ai_is_on;
            m_is_sim_physics = is_sim_physics;
            m_allows_custom_setups = allows_custom_setups;
            m_has_damage = has_damage;
            m_driving_aids_dont_match = driving_aids_dont_match;
            m_flags_are_all_the_same = flags_are_all_the_same;
            m_is_stage_race = is_stage_race;
            m_id = id;
        }

        /// <summary>
        /// The padding row sets no lobby data at all. Only the three base flags differ from one
        /// padding row to another.
        /// </summary>
        public MultiplayerLobbyListRowDataElement(bool is_enabled, bool is_selectable, bool is_visible)
            : base(is_enabled, is_selectable, is_visible)
        {
        }

        public override string GetId() { return m_id; }
        public override Sprite GetImage() { return m_league_logo; }
        public override Sprite GetImage2() { return m_class_badge; }
        public override string GetTitle() { return m_lobby_type; }
        public override string GetSubHeading() { return m_status; }
        public override string GetLabel() { return m_category; }
        public override string GetLabel2() { return m_track; }
        public override string GetLabel3() { return m_race_length; }
        public override string GetLabel4() { return m_host_name; }
        /// <summary>
        /// The wear factor takes the first int slot. The player counts go to slots 3 and 4, and
        /// GetInt2 is left to the base class.
        /// </summary>
        public override int GetInt() { return m_wear_factor; }
        public override int GetInt3() { return m_cur_players; }
        public override int GetInt4() { return m_max_players; }
        public override bool GetBool() { return m_host_is_verified; }
        public override bool GetBool2() { return m_chat_is_on; }
        public override bool GetBool3() { return m_ai_is_on; }
        public override bool GetBool4() { return m_is_sim_physics; }
        public override bool GetBool5() { return m_allows_custom_setups; }
        /// <summary>
        /// The bool slots don't follow the field or constructor order. Slot 6 is the same-flags
        /// setting, 7 the stage race and 8 the driving-aids mismatch. Slots 9 to 11 are the
        /// regular-lobby, class-lock and damage flags. Any change must keep this mapping, since
        /// callers read the slot, not the name.
        /// </summary>
        public override bool GetBool6() { return m_flags_are_all_the_same; }
        public override bool GetBool7() { return m_is_stage_race; }
        public override bool GetBool8() { return m_driving_aids_dont_match; }
        public override bool GetBool9() { return m_is_regular_lobby; }
        public override bool GetBool10() { return m_is_class_locked; }
        public override bool GetBool11() { return m_has_damage; }
    }
}
