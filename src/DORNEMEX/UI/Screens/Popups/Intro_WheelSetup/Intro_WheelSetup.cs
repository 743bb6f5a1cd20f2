/*
 * Lets the player pick a steering-wheel rotation range from the list given by the controller
 * settings handler, starting from player 0's saved value. mach_init builds one degree label per
 * range, finds the index of the saved value and hands both to the vertical list. After that,
 * m_steering_range_idx is the only state the screen keeps. The handler moves the selection through
 * the registered Increment and Decrement actions and reads the chosen degrees back with the
 * GetSteeringRange request, so these three names must match the strings the handler sends.
 */
namespace DORNEMEX.UI.Screens.Popups.Intro_WheelSetup
{
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.UI.MachUI;
    using System;
    using System.Collections;
    using System.Collections.Generic;
    
    public class Intro_WheelSetup : AMachScreen
    {
        [UnityEngine.SerializeField]
        private MachVerticalList_Wrapper m_rotation_selector;

        /// <summary>
        /// List of steering ranges
        /// </summary>
        private List<int> m_steering_ranges;
        /// <summary>
        /// Index into m_steering_ranges and m_rotation_range. The two lists are filled in step, so
        /// the same index names both a range and its label. Increment and Decrement keep it within
        /// 0..Count-1.
        /// </summary>
        private int m_steering_range_idx;
        private List<string> m_rotation_range;

        private const string DEVICE_ROTATION_RANGE_ID = "Device Rotation Range";

        protected override void mach_init()
        {
            base.mach_init();
            m_rotation_range = new List<string>();
            m_steering_ranges = new List<int>(DORNEMEX.UI.Screens.Options_ControllerSettings.Options_ControllerSettingsHandler.GetWheelRotationRangeList());
            for (int i = 0; i < m_steering_ranges.Count; ++i)        
            {
                // For example, a range of 900 becomes the label "900°".
                m_rotation_range.Add(string.Format("{0}°", m_steering_ranges[i]));
            }

            var perPlayerSettings = DORNEMEX.GameState.GSProxy.playerState.GetPerPlayerSettingsData(0);
            m_steering_range_idx = DORNEMEX.UI.Screens.Options_ControllerSettings.Options_ControllerSettingsHandler.FindSteeringRangeIdx(perPlayerSettings.steeringRange);
            // The two flags tell the list whether the selection starts at the first or the last
            // entry; with the index at 0, the first flag is true.
            m_rotation_selector.InitVisuals(this.m_steering_range_idx <= 0, this.m_steering_range_idx >= m_steering_ranges.Count - 1, this.m_anim_system);
            // The selected entry is passed as the index in text form.
            this.m_rotation_selector.SetData(MachDataElementUtil.MakeVListSubDataElement(DEVICE_ROTATION_RANGE_ID, MachDataElementUtil.CreateControlNodes(m_rotation_range.ToArray()), this.m_steering_range_idx.ToString()));
            this.m_rotation_selector.OnSelected();

            m_msg_handler_registry.RegisterAction("Increment", Increment);
            m_msg_handler_registry.RegisterAction("Decrement", Decrement);

            m_msg_handler_registry.RegisterRequest<int>("GetSteeringRange", get_steering_range);
        }

        IEnumerator Increment()
        {
            // The select sound plays when a step up is possible. At the last entry MENU_DOWN plays
            // instead, and the loop below pulls the index back.
            DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(m_steering_range_idx < m_steering_ranges.Count - 1 ? DORNEMEX.AudioSystem.UISound.OPTIONS_MENU_SELECT : DORNEMEX.AudioSystem.UISound.MENU_DOWN);
            m_steering_range_idx++;
            // With four ranges and the index at 3, the increment gives 4 and this loop brings it
            // back to 3, so pressing right at the end keeps the selection where it is.
            while (m_steering_range_idx >= m_steering_ranges.Count) //if we go past the end...
            {
                m_steering_range_idx--;
            }
            // The list data is rebuilt with the new index before its increment animation runs.
            this.m_rotation_selector.SetData(MachDataElementUtil.MakeVListSubDataElement(DEVICE_ROTATION_RANGE_ID, MachDataElementUtil.CreateControlNodes(m_rotation_range.ToArray()), this.m_steering_range_idx.ToString()));
            bool isMax = this.m_steering_range_idx >= this.m_steering_ranges.Count - 1;
            // isMax is true once the last range is selected.
            yield return this.m_rotation_selector.Increment(isMax);
        }

        IEnumerator Decrement()
        {
            // Mirrors Increment: the select sound plays only when a step down is possible.
            DORNEMEX.AudioSystem.DORNEMEXAudio.PlayUISound(m_steering_range_idx > 0 ? DORNEMEX.AudioSystem.UISound.OPTIONS_MENU_SELECT : DORNEMEX.AudioSystem.UISound.MENU_DOWN);
            m_steering_range_idx--;
            // From index 0 the decrement gives -1, and this loop returns it to 0.
            while (m_steering_range_idx < 0) //if we go past the start...
            {
                m_steering_range_idx++;
            }
            this.m_rotation_selector.SetData(MachDataElementUtil.MakeVListSubDataElement(DEVICE_ROTATION_RANGE_ID, MachDataElementUtil.CreateControlNodes(m_rotation_range.ToArray()), this.m_steering_range_idx.ToString()));

            // Here the flag passed to the list is true once the first range is selected.
            bool isMax = this.m_steering_range_idx <= 0;
            yield return this.m_rotation_selector.Decrement(isMax);
        }

        int get_steering_range()
        {
            // Returns degrees, not the index; the handler stores this value as player 0's steering
            // range.
            return this.m_steering_ranges[m_steering_range_idx];
        }
    }
}
