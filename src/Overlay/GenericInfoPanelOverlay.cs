/*
 * Two HUD overlays for one viewport. The info panel cycles through configured left and right panel
 * sets, and the pit warning briefly shows a pit or penalty message when the viewport raises an
 * event. Both keep their own state and wrap an OverlaySet whose children all update through
 * child_update, so each child's update yields whichever overlay the parent has currently chosen.
 * Panel switches go through a short blank "empty" panel. Once the focus car's current lap counter
 * goes above zero, the info panel adds a current-lap panel and requests reactivation once. The two
 * classes subscribe in their constructors to a game-master race-mode restart event and a viewport
 * event respectively.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;

namespace Overlay
{
    /// <summary>
    /// RaceInfo cycles the left set and CarInfo cycles the right set. Each set ends with the
    /// no-panel overlay. m_cur is what the children currently show, and m_next is the panel that
    /// replaces it once the blank interval ends.
    /// </summary>
    internal class GenericInfoPanelOverlay : IOverlay
    {
        IOverlay m_empty;
        IOverlay m_os;
        IOverlay m_cur;
        IOverlay m_next;
        /// <summary>
        /// Seconds of blank panel still left before m_next is shown.
        /// </summary>
        float m_empty_t;
        IOverlay[] m_cur_set;
        int m_idx;
        IOverlay[] m_default_set;
        int m_default_idx;
        IOverlay[] m_left, m_right;
        PhysType.RaceMode m_rm;
        IOverlay m_lap_panel_visual;
        bool m_we_need_to_update_once;
        /// <summary>
        /// Set once the lap panel has been added to GetVisuals. ShouldReactivate is then asked to
        /// report true a single time.
        /// </summary>
        bool m_include_lap_panel;
        /// <summary>
        /// Guards the one-time reaction to the lap starting until the next reset.
        /// </summary>
        bool m_lap_shown;

        string m_name;
        int m_controlling_player_idx;
        const float EMPTY_TIME = 0.25f;
        string IOverlay.GetName()
        {
            return m_name;
        }
        /// <summary>
        /// Yields the visuals of the controlled set and, once m_include_lap_panel is set, the lap
        /// panel's visuals after them.
        /// </summary>
        IEnumerator<IVisual> IOverlay.GetVisuals()
        {
            IEnumerator<IVisual> e = m_os.GetVisuals();
            while (e.MoveNext())
                yield return e.Current;
            if (m_include_lap_panel)
            {
                IEnumerator<IVisual> lap_panel_element = m_lap_panel_visual.GetVisuals();
                while (lap_panel_element.MoveNext())
                    yield return lap_panel_element.Current;
            }
        }

        /// <summary>
        /// Returns to the configured default panel. It goes through the blank panel for EMPTY_TIME,
        /// and the lap-panel state is cleared so the lap check runs again.
        /// </summary>
        void reset_current_overlay()
        {
            m_cur_set = m_default_set;
            m_idx = m_default_idx;
            m_next = m_cur_set[m_idx];
            m_cur = m_empty;
            m_empty_t = EMPTY_TIME;
            m_we_need_to_update_once = false;
            m_include_lap_panel = false;
            m_lap_shown = false;
        }

        /// <summary>
        /// Reached through the RestartNewRaceModeEvent subscription made in the constructor. The
        /// incoming mode is not used; only the panel state is reset.
        /// </summary>
        void notify_new_race_mode(PhysType.RaceMode rm)
        {
            reset_current_overlay();
        }

        IOverlay IOverlay.Update(OverlayMessage k)
        {
            k = OverlayMessage.FilterForPlayer(k, m_controlling_player_idx);
            if (k.msg == Message.CarInfo || k.msg == Message.RaceInfo)
            {
                // Pressing the key for the set already shown moves to its next entry with
                // wrap-around. Switching sets starts at entry 0. For example, a left set of 3
                // names plus no-panel has length 4, and repeated RaceInfo goes 0, 1, 2, 3, 0.
                IOverlay[] ns = k.msg == Message.RaceInfo ? m_left : m_right;
                if (ns != m_cur_set)
                    m_idx = 0;
                else
                    m_idx = (m_idx + 1) % ns.Length;
                // In practice and qualify, entry 0 of the left set is skipped. Landing on 0,
                // whether by wrap-around or by switching sets, moves to 1.
                if (k.msg == Message.RaceInfo)
                    if (m_rm == PhysType.RaceMode.RM_PRACTICE || m_rm == PhysType.RaceMode.RM_QUALIFY)
                        if (m_idx == 0)
                            m_idx = (m_idx + 1) % ns.Length;
                m_cur_set = ns;
                m_next = m_cur_set[m_idx];
                // If a real panel is showing, or the blank interval is still running, the panel
                // blanks again and the timer restarts. The new choice appears only after a full
                // EMPTY_TIME.
                if (m_cur != m_empty || m_empty_t > 0f)
                {
                    m_cur = m_empty;
                    m_empty_t = EMPTY_TIME;
                }
                else
                    m_cur = m_next;
            }
            else if (m_cur == m_empty)
            {
                // The blank countdown advances only on non-panel messages while the empty panel is
                // shown, using Unity's frame delta.
                m_empty_t -= UnityEngine.Time.deltaTime;
                if (m_empty_t < 0f)
                {
                    // When the blank ends after the lap has started, the lap panel is included at
                    // the same moment as the new panel.
                    if (!m_include_lap_panel && is_actually_time_to_show_the_lap())
                    {
                        m_include_lap_panel = true;
                        m_we_need_to_update_once = true;
                    }
                    m_cur = m_next;
                }
            }

            // Runs once per reset, on the first update where the lap counter is above zero. If the
            // first left panel is showing, the display blanks and then moves to the set's last
            // entry, the no-panel overlay, and the lap panel is added when the blank ends.
            // Otherwise the lap panel is added right away.
            if (!m_lap_shown && is_actually_time_to_show_the_lap())
            {
                m_lap_shown = true;
                if (m_idx == 0 && m_cur_set == m_left)
                {
                    m_next = m_cur_set[m_cur_set.Length - 1];
                    m_cur = m_empty;
                    m_empty_t = EMPTY_TIME;
                }
                else
                {
                    m_include_lap_panel = true;
                    m_we_need_to_update_once = true;
                }
            }
            m_os.Update(k);
            return this;
        }

        /// <summary>
        /// True when the lap info computed from the controlling player's focus car reports a
        /// current lap above zero. This is queried from the game master on each call.
        /// </summary>
        bool is_actually_time_to_show_the_lap()
        {
            DORNEMEXGameMaster gm = DORNEMEXGameMaster.GetGlobal();
            PhysType.LCarStats cp = gm.GetFocusCarStats(m_controlling_player_idx);
            VSCurrentLapPanel.CurrentLapInfo clap = VSCurrentLapPanel.CalculateCurrentLapInfo(gm, cp.cur_lap);
            return clap.cur_lap > 0;
        }
        /// <summary>
        /// Shared update function for every child panel. Whichever child is updated, the result is
        /// the parent's current choice.
        /// </summary>
        IOverlay child_update(OverlayMessage k)
        {
            return m_cur;
        }

        IOverlay create_generic_panel_overlay(IVisualLibrary vl, string name)
        {
            return new GenericOverlay(vl[name], child_update);
        }

        /// <summary>
        /// Builds one overlay per configured name and appends nopanel_overlay as the final entry.
        /// An empty name list therefore gives an array holding only that entry.
        /// </summary>
        IOverlay[] create_generic_panel_overlay_array(IVisualLibrary vl, string[] name, IOverlay nopanel_overlay)
        {
            IOverlay[] ios = new IOverlay[name.Length + 1];
            for (int i = 0; i < name.Length; i++)
                ios[i] = create_generic_panel_overlay(vl, name[i]);
            ios[ios.Length - 1] = nopanel_overlay;
            return ios;
        }

        /// <summary>
        /// idx receives Array.FindIndex's result, which is -1 when no overlay has that name. The
        /// return value tells whether a match was found.
        /// </summary>
        static bool find_index(IOverlay[] a, string v, ref int idx)
        {
            idx = Array.FindIndex(a, x => x.GetName() == v);
            return idx != -1;
        }

        public GenericInfoPanelOverlay(IVisualLibrary vl, PhysType.RaceMode rm, InfoPanelConfig cfg, int viewport_idx)
        {
            m_controlling_player_idx = OverlayHelper.GetDefaultPlayerForViewport(viewport_idx);
            m_rm = rm;
            m_name = OverlayPolicy.GetInfoPanelName(rm);
            m_empty = create_generic_panel_overlay(vl, "empty");
            // Falls back to the default panel's name when the config gives no dedicated no-panel
            // name.
            IOverlay nopanel_overlay = create_generic_panel_overlay(vl, cfg.nopanel_panel != null ? cfg.nopanel_panel : cfg.default_panel);
            m_lap_panel_visual = create_generic_panel_overlay(vl, "CurrentLapPanel");
            m_we_need_to_update_once = false;
            m_include_lap_panel = false;
            m_lap_shown = false;
            m_left = create_generic_panel_overlay_array(vl, cfg.left_set, nopanel_overlay);
            m_right = create_generic_panel_overlay_array(vl, cfg.right_set, nopanel_overlay);
            // The default panel is looked up in the left set first, then the right. If it is in
            // neither, only the debug assert reacts.
            if (find_index(m_left, cfg.default_panel, ref m_default_idx))
                m_default_set = m_left;
            else if (find_index(m_right, cfg.default_panel, ref m_default_idx))
                m_default_set = m_right;
            else
                DORNEMEXDebug.Assert(false);
            reset_current_overlay();
            // reset_current_overlay has just set m_cur to the empty panel, so the set starts out
            // holding that panel.
            m_os = new OverlaySet("info-panel-ctl", null, new IOverlay[] {m_cur});
            // From here on, a race-mode restart resets this panel to its default.
            DORNEMEXGameMaster.GetGlobal().RestartNewRaceModeEvent += notify_new_race_mode;
        }

        /// <summary>
        /// Returns true at most once per lap-panel inclusion, because reading the flag also clears
        /// it.
        /// </summary>
        bool IOverlay.ShouldReactivate()
        {
            if (m_we_need_to_update_once)
            {
                m_we_need_to_update_once = false;
                return true;
            }
            return false;
        }
    }

    /// <summary>
    /// Shows one warning for a limited time in a single viewport. The timer drops by the frame
    /// delta on every update, and child_update shows the warning only while time remains.
    /// </summary>
    internal class PitWarningOverlay : IOverlay
    {
        string m_name;
        IOverlay m_os;
        IOverlay m_curr;
        IOverlay m_speed_warning;
        IOverlay m_wrong_lane_warning;
        IOverlay m_course_penalty;
        IOverlay m_empty;
        float m_visible_duration;
        int m_viewport_idx;
        const float DISPLAY_DEFAULT = 2.75f;
        string IOverlay.GetName()
        {
            return m_name;
        }

        IEnumerator<IVisual> IOverlay.GetVisuals()
        {
            return (m_os.GetVisuals());
        }
        IOverlay IOverlay.Update(OverlayMessage k)
        {
            m_visible_duration -= UnityEngine.Time.deltaTime;
            // Deactivate clears the timer, so the warning is already gone when the overlay becomes
            // active again.
            if (k.msg == Message.Deactivate)
                m_visible_duration = 0f;
            m_os.Update(k);
            return this;
        }

        IOverlay child_update(OverlayMessage k)
        {
            return m_visible_duration > 0f ? m_curr : m_empty;
        }

        /// <summary>
        /// Events aimed at other viewports are ignored. Pit speed and wrong-lane warnings last
        /// DISPLAY_DEFAULT, which is 2.75 seconds, and a course penalty lasts 10 seconds.
        /// </summary>
        void NotifyPitEntryWarning(int viewport_idx, NHostData.ViewportEvent evt)
        {
            if (viewport_idx != m_viewport_idx)
                return;
            float dur = DISPLAY_DEFAULT;
            IOverlay x;
            switch (evt)
            {
                case NHostData.ViewportEvent.BGVE_PIT_SPEED_WARNING: x = m_speed_warning; break;
                case NHostData.ViewportEvent.BGVE_WRONG_PIT_LANE:    x = m_wrong_lane_warning; break;
                case NHostData.ViewportEvent.BGVE_COURSE_PENALTY:    x = m_course_penalty;
                                                                    dur = 10;
                                                                    break;
                default: x = null; break;
            }
            // Unknown events leave the current warning and its timer as they are. A known event
            // replaces any warning in progress and restarts the timer.
            if (x != null)
            {
                m_curr = x;
                m_visible_duration = dur;
            }
        }

        public PitWarningOverlay(IVisualLibrary vl, string name, int viewport_idx)
        {
            m_viewport_idx = viewport_idx;
            m_name = name;
            m_visible_duration = 0f;
            m_course_penalty = new GenericOverlay("course-penalty-sub", vl["CoursePenaltyWarning"].GetVisuals(), child_update);
            m_speed_warning = new GenericOverlay("pit-speed-warning-sub", vl["Pitting_SpeedWarning"].GetVisuals(), child_update);
            m_wrong_lane_warning = new GenericOverlay("pit-wrong-lane-warning-sub", vl["Pitting_WrongLaneWarning"].GetVisuals(), child_update);
            m_empty = new GenericOverlay("pit-warning-empty", vl["empty"].GetVisuals(), child_update);
            m_os = new OverlaySet("pit-warning-os", null, new IOverlay[] {
                                       m_empty, m_speed_warning, m_wrong_lane_warning, m_course_penalty
                                  });
            m_curr = m_empty;
            DORNEMEXProviderManager.GetGlobal().GetEventProvider().ViewportEvent += NotifyPitEntryWarning;
        }

        bool IOverlay.ShouldReactivate()
        {
            return false;
        }
    }
}
