/*
 * Plain data holders passed between lobby screens and their handlers. Each type only bundles the
 * values its constructor sets and has no logic beyond defaults. ButtonDisplayInfo and
 * TrackButtonInfo are classes and so are shared by reference, while the display info structs are
 * copied when passed.
 */
using System.Collections.Generic;
using static CryptoDLL;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Multiplayer_LobbyViewer
{
    /// <summary>
    /// Title plus visibility: the titled constructor shows the button, and the parameterless one
    /// hides it with a null title.
    /// </summary>
    public class ButtonDisplayInfo
    {
        public string title;
        public bool show;

        public ButtonDisplayInfo(string _title)
        {
            title = _title;
            show = true;
        }

        public ButtonDisplayInfo()
        {
            title = null;
            show = false;
        }
    }
    
    /// <summary>
    /// A track choice with its logo; isSelected defaults to false when not passed.
    /// </summary>
    public class TrackButtonInfo
    {
        public TrackId trackId;
        public Sprite trackLogo;
        public bool isSelected;

        public TrackButtonInfo(TrackId id, Sprite logo, bool is_selected = false)
        {
            trackId = id;
            trackLogo = logo;
            isSelected = is_selected;
        } 
    }

    /// <summary>
    /// Pairs the countdown string with the font it is drawn in.
    /// </summary>
    public struct CountdownDisplayInfo
    {
        public string countdownText;
        public TMPro.TMP_FontAsset countdownFont;

        public CountdownDisplayInfo(string text, TMPro.TMP_FontAsset font)
        {
            countdownText = text;
            countdownFont = font;
        }
    }
    
    /// <summary>
    /// Event settings for a lobby: the event, the race length and wear factor types from
    /// TrackSettingsConfig, and whether damage is on.
    /// </summary>
    public struct EventSettingsDisplayInfo
    {
        public EventId eventId;
        public TrackSettingsConfig.RaceLengthType raceLength;
        public TrackSettingsConfig.WearFactorType wearFactor;
        public bool hasDamage;
        
        public EventSettingsDisplayInfo(EventId event_id,
            TrackSettingsConfig.RaceLengthType race_length,
            TrackSettingsConfig.WearFactorType wear_factor,
            bool has_damage)
        {
            eventId = event_id;
            raceLength = race_length;
            wearFactor = wear_factor;
            hasDamage = has_damage;
        }
    }

    /// <summary>
    /// Keeps a name together with its verified flag so the two travel as one value.
    /// </summary>
    public struct VerifiedNameInfo
    {
        public string name;
        public bool isVerified;

        public VerifiedNameInfo(string _name, bool is_verified)
        {
            name = _name;
            isVerified = is_verified;
        }
    }

    /// <summary>
    /// A user list update; chatActivity defaults to null when the caller passes none.
    /// </summary>
    public struct UserUpdateData
    {
        public IList<INetUser> userList;
        public ChatActivity chatActivity;

        public UserUpdateData(IList<INetUser> user_list, ChatActivity chat_activity = null)
        {
            userList = user_list;
            chatActivity = chat_activity;
        }
    }

    /// <summary>
    /// Competition standing: the player's rank within a bracket of bracketSize, plus the leader's
    /// and the player's last race times. No range checks are made, so every value is stored exactly
    /// as given.
    /// </summary>
    public struct CompetitionPositionDisplayInfo
    {
        public TournamentClass rsClass;
        public int playerRank;
        public int bracketSize;
        public float leaderRaceTime;
        public float lastRaceTime;

        public CompetitionPositionDisplayInfo(TournamentClass rs_class, 
            int player_rank, 
            int bracket_size, 
            float leader_race_time, 
            float last_race_time)
        {
            rsClass = rs_class;
            playerRank = player_rank;
            bracketSize = bracket_size;
            leaderRaceTime = leader_race_time;
            lastRaceTime = last_race_time;
        }
    }
}
