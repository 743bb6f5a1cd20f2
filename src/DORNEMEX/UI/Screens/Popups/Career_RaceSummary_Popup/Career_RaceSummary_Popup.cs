/*
 * Shows the summary popup after a career race: track name, finishing place, incentive progress,
 * money and fans counted upward, and, when enabled, the car's wear. A handler drives it by message
 * name. Immediate actions registered in mach_init fill labels and widgets synchronously, and
 * coroutine actions play the present animations and the counters. Each Set call must come before
 * its matching present or count call, because the counters start from the values the Set calls
 * wrote and update_chassis reads m_total_wear_to_parts, which only set_chassis computes. Each
 * counter builds a list of sound, text-update and wait blocks and plays it as one sequence through
 * the animation system.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using System.Collections;
using System.Collections.Generic;

using DORNEMEX.UI.MachUI;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.Utility;
using DORNEMEX.AudioSystem;

namespace DORNEMEX.UI.Screens.Popups.Career_RaceSummary_Popup
{
    /// <summary>
    /// Holds a starting total and the amount gained in one race. set_money and set_fans show the
    /// pair as it is, and the count coroutines run from start + 1 up to start + earned.
    /// </summary>
    public struct UpdateBasicsParams
    {
        public int start;
        public int earned;

        public UpdateBasicsParams(int _start, int _earned)
        {
            start = _start;
            earned = _earned;
        }
    }

    /// <summary>
    /// raceCount is one-based, and update_incentive subtracts one from it to pick the image slot.
    /// success is passed along with that slot.
    /// </summary>
    public struct UpdateIncentiveParams
    {
        public int raceCount;
        public bool success;

        public UpdateIncentiveParams(int race_count, bool _success)
        {
            raceCount = race_count;
            success = _success;
        }
    }

    /// <summary>
    /// Holds the car snapshots from before and after the race, the performance totals and the
    /// installed parts. set_chassis derives every wear figure from the difference between the two
    /// snapshots.
    /// </summary>
    public struct UpdateChassisParams
    {
        public ChassisDisplay chassisBeforeRace;
        public ChassisDisplay chassisAfterRace;
        public int chassisTotalInstalledPerformance;
        public int chassisMaxInstalledPerformance;
        public int chassisMaxPossiblePerformance;
        public CarPartDisplay[] carParts;

        public UpdateChassisParams(
            ChassisDisplay chassis_before,
            ChassisDisplay chassis_after,
            int total_perf,
            int max_perf,
            int max_possible_perf,
            CarPartDisplay[] car_parts)
        {
            chassisBeforeRace = chassis_before;
            chassisAfterRace = chassis_after;
            chassisTotalInstalledPerformance = total_perf;
            chassisMaxInstalledPerformance = max_perf;
            chassisMaxPossiblePerformance = max_possible_perf;
            carParts = car_parts;
        }
    }

    public class Career_RaceSummary_Popup : AMachScreen
    {
        /// <summary>
        /// Pairs a label with the exact string to write, so a sequence action queued now can set
        /// the label later.
        /// </summary>
        class UpdateTextParams
        {
            public TextMeshProUGUI txt;
            public string txtVal;

            public UpdateTextParams(TextMeshProUGUI t, string txt_val)
            {
                txt = t;
                txtVal = txt_val;
            }
        }

        //-----------------------------------------------------------------------
        #region members
        
        //display
        [SerializeField] TextMeshProUGUI m_track_name;
        [SerializeField] TextMeshProUGUI m_finish_text;

        //incentive
        [SerializeField] DORNEMEX.UI.Elements.OrderedImageDisplay m_incentive_display;

        //money/fans
        [SerializeField] TextMeshProUGUI m_money_earned;
        [SerializeField] TextMeshProUGUI m_money_total;
        [SerializeField] TextMeshProUGUI m_fans_gained;
        [SerializeField] TextMeshProUGUI m_fans_total;

        //car damage
        [SerializeField] GameObject m_car_damage_display;
        [SerializeField] DORNEMEX.UI.Elements.MachElements.CarPerformanceFillRing m_car_wear;
        [SerializeField] WearDisplay m_engine_wear;
        [SerializeField] WearDisplay m_chassis_wear;
        [SerializeField] WearDisplay m_suspension_wear;
        [SerializeField] WearDisplay m_tire_wear;
        [SerializeField] WearDisplay m_wing_wear;
        [SerializeField] TextMeshProUGUI m_damage_state_text;

        //buttons
        [SerializeField] ButtonPrompt m_accept_button;

        //animator
        [SerializeField] Animator m_anim;

        /// <summary>
        /// Sum of the drops in each part's current value. set_chassis writes it and update_chassis
        /// reads it to decide whether any degradation animation runs. Wings count only when
        /// show_wings is true.
        /// </summary>
        private int m_total_wear_to_parts;

        //animation parameters
        const string ANIM_TRANSITION_ON = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";
        /// <summary>
        /// This value and the two below it are also the message names registered in mach_init, and
        /// the handler sends them as literal strings, so changing one here also changes the name
        /// the handler must send.
        /// </summary>
        const string ANIM_POSITION_PRESENT = "PresentPosition";
        const string ANIM_INCENTIVE_PRESENT = "PresentIncentive";
        const string ANIM_MONEY_FANS_PRESENT = "PresentMoneyAndFans";
        const string ANIM_DAMAGE_PRESENT = "PresentDamage";
        const string ANIM_DAMAGE_TEXT_PRESENT = "PresentDamageText";
        const string ANIM_DAMAGE_TEXT_UNPRESENT = "UnpresentDamageText";
        const string ANIM_DAMAGE_START_TEXT_PRESENT = "PresentChassisStartText";
        const string ANIM_DAMAGE_START_TEXT_UNPRESENT = "UnpresentChassisStartText";

        const bool IS_NOT_SKIPPABLE = false;
        const bool IS_SKIPPABLE = true;
        const bool IS_NOT_LOOPING = false;

        /// <summary>
        /// Zero-length pause between counter steps; each step still gets its own wait block in the
        /// sequence.
        /// </summary>
        const float COUNT_WAIT_TIME = 0f;

        #endregion

        //-----------------------------------------------------------------------
        #region mach_implementation
        protected override void mach_init()
        {
            // Immediate actions run synchronously and only set state. These names must match the
            // strings the handler passes to DoImmediateAction.
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayButtons", display_buttons);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetTitle", set_track_title);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetFinish", set_finish);
            m_msg_handler_registry.RegisterImmediateAction<IncentiveResultDisplay>("SetIncentive", set_incentive);
            m_msg_handler_registry.RegisterImmediateAction<UpdateBasicsParams>("SetMoney", set_money);
            m_msg_handler_registry.RegisterImmediateAction<UpdateBasicsParams>("SetFans", set_fans);
            m_msg_handler_registry.RegisterImmediateAction<UpdateChassisParams>("SetChassis", set_chassis);
            m_msg_handler_registry.RegisterImmediateAction<bool>("DisplayDamageReturnState", show_chassis_display);
            m_msg_handler_registry.RegisterImmediateAction<ReturnDamageState>("SetDamageReturnState", set_race_damage_state);

            // These are coroutine actions, and the handler yields on each one in turn from
            // mach_update.
            m_msg_handler_registry.RegisterAction(ANIM_POSITION_PRESENT, present_position);
            m_msg_handler_registry.RegisterAction(ANIM_INCENTIVE_PRESENT, present_incentive);
            m_msg_handler_registry.RegisterAction(ANIM_MONEY_FANS_PRESENT, present_money_and_fans);
            m_msg_handler_registry.RegisterAction("PresentDamageDisplay", present_damage_display); 

            m_msg_handler_registry.RegisterAction<UpdateIncentiveParams>("UpdateIncentive", update_incentive);
            m_msg_handler_registry.RegisterAction<UpdateBasicsParams>("CountMoney", update_money);
            m_msg_handler_registry.RegisterAction<UpdateBasicsParams>("CountFans", update_fans);
            m_msg_handler_registry.RegisterAction<ChassisDisplay>("UpdateChassis", update_chassis);
        }

        protected override IEnumerator mach_transition_on()
        {
            // The on and off transitions are played as not skippable, while the present animations
            // below are played as skippable.
            var transition_anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(transition_anim, IS_NOT_SKIPPABLE);
        }

        protected override IEnumerator mach_transition_off()
        {
            var transition_anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(transition_anim, IS_NOT_SKIPPABLE);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region action_handlers
        private void display_buttons(bool show)
        {
            m_accept_button.gameObject.SetActive(show);
        }

        private void set_track_title(string track_name)
        {
            m_track_name.text = track_name;
        }

        private void set_finish(int finish_pos)
        {
            // finish_pos is zero-based, so a value of 0 is formatted as ordinal 1.
            m_finish_text.text = StringUtil.MakeOrdinalString(finish_pos + 1);
        }

        private IEnumerator present_position()
        {
            DORNEMEXAudio.PlayUISound(UISound.Present);

            var present_anim = new DORNEMEXAnimator(m_anim, ANIM_POSITION_PRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(present_anim, IS_SKIPPABLE);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region incentives
        private IEnumerator present_incentive()
        {
            DORNEMEXAudio.PlayUISound(UISound.Present);

            var present_anim = new DORNEMEXAnimator(m_anim, ANIM_INCENTIVE_PRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(present_anim, IS_SKIPPABLE);
        }

        private void set_incentive(IncentiveResultDisplay ird)
        {
            // Only the first goal is read, so goals needs at least one entry. The label is that
            // goal's race count, a space, then its description.
            string incentiveDescription = ird.goals[0].initialGoal.numberOfRaces + " " + ird.goals[0].initialGoal.goalDescription;
            m_incentive_display.SetData(incentiveDescription, ird.numberOfRaces, ird.initialNumberOfRacesCompleted, ird.goals[0].initialGoal.performanceHistory);
        }        

        private IEnumerator update_incentive(UpdateIncentiveParams updateParams)
        {
            // raceCount is one-based, so a count of 3 updates image index 2.
            yield return m_incentive_display.Anim_UpdateImage(updateParams.raceCount - 1, updateParams.success);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region finish
        private IEnumerator present_money_and_fans()
        {
            DORNEMEXAudio.PlayUISound(UISound.Present);

            var present_anim = new DORNEMEXAnimator(m_anim, ANIM_MONEY_FANS_PRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(present_anim, IS_SKIPPABLE);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region finish/money
        private void set_money(UpdateBasicsParams basicsParams)
        {
            // The total label first shows the starting amount, and update_money later counts it up
            // to start + earned.
            m_money_total.text = StringUtil.MakeCashString(basicsParams.start);
            m_money_earned.text = "+" + StringUtil.MakeCashString(basicsParams.earned);
        }

        private IEnumerator update_money(UpdateBasicsParams updateParams)
        {
            int end_amt = updateParams.start + updateParams.earned;
            List<IAnimatableSequenceBlock> money_count_anim = new List<IAnimatableSequenceBlock>();

            // The first value shown is start + 1, and each step is a fifth of the remaining gap,
            // at least 1. The step never exceeds the gap, so the counter lands exactly on end_amt.
            // For example, start 0 and earned 20 show 1, 4, 7, 9, 11, 12 and then every number up
            // to 20. With earned 0 or less the loop never runs and the sequence is empty.
            for (int count = updateParams.start + 1; count <= end_amt; count += calculate_increase(count, end_amt))
            {
                // new_string is a per-iteration local, so each queued action writes its own value
                // rather than the value the loop ends on.
                string new_string = StringUtil.MakeCashString(count);
                // Each step adds three blocks: a tick sound, the text change and a zero wait.
                money_count_anim.Add(new DORNEMEXAnimSequenceSound(UISound.Tick, false));
                money_count_anim.Add(new DORNEMEXAnimSequenceAction(() => { update_text(new UpdateTextParams(m_money_total, new_string)); }));
                money_count_anim.Add(new DORNEMEXAnimSequenceWait(COUNT_WAIT_TIME));
            }

            var update_money_anim = new DORNEMEXAnimSequence(money_count_anim, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(update_money_anim, IS_SKIPPABLE);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region finish/fans
        private void set_fans(UpdateBasicsParams fanParams)
        {
            // "N0" formats with group separators and no decimal places.
            m_fans_total.text = fanParams.start.ToString("N0");
            m_fans_gained.text = "+" + fanParams.earned.ToString("N0");
        }

        /// <summary>
        /// Fans
        /// </summary>
        private IEnumerator update_fans(UpdateBasicsParams updateParams)
        {
            int end_amt = updateParams.start + updateParams.earned;
            List<IAnimatableSequenceBlock> fan_count_anim = new List<IAnimatableSequenceBlock>();
            
            // Steps the same way as update_money; calculate_increase sets the stride.
            for (int count = updateParams.start + 1; count <= end_amt; count += calculate_increase(count, end_amt))
            {
                string new_string = count.ToString("N0");
                fan_count_anim.Add(new DORNEMEXAnimSequenceSound(UISound.Tick, false));
                fan_count_anim.Add(new DORNEMEXAnimSequenceAction(() => { update_text(new UpdateTextParams(m_fans_total, new_string)); }));
                fan_count_anim.Add(new DORNEMEXAnimSequenceWait(COUNT_WAIT_TIME));
            }

            var update_fans_anim = new DORNEMEXAnimSequence(fan_count_anim, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(update_fans_anim, IS_SKIPPABLE);
        }
        #endregion

        //-----------------------------------------------------------------------
        #region finish/damage
        private IEnumerator present_damage_display()
        {
            DORNEMEXAudio.PlayUISound(UISound.Present);

            var present_anim = new DORNEMEXAnimator(m_anim, ANIM_DAMAGE_PRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(present_anim, IS_SKIPPABLE);
        }

        private void set_race_damage_state(ReturnDamageState damageState)
        {
            // Only these four states set the label; any other value leaves the previous text and
            // colour in place.
            switch (damageState)
           {
                case ReturnDamageState.CLEAN:
                    m_damage_state_text.text = "SMOOTH DRIVING";
                    m_damage_state_text.color = MachStyleSupplier.goodStateColor;
                    break;

                case ReturnDamageState.AVERAGE:
                    m_damage_state_text.text = "MODERATE DRIVING";
                    m_damage_state_text.color = MachStyleSupplier.normalStateColor;
                    break;
                case ReturnDamageState.OK:
                    m_damage_state_text.text = "ROUGH DRIVING";
                    m_damage_state_text.color = MachStyleSupplier.poorStateColor;
                    break;
                case ReturnDamageState.ROUGH:
                    m_damage_state_text.text = "HARSH DRIVING";
                    m_damage_state_text.color = MachStyleSupplier.badStateColor;
                    break;
            }
        }

        private void show_chassis_display(bool show)
        {
            m_car_damage_display.gameObject.SetActive(show);
        }

        /// <summary>
        /// Returns performanceSkillMax of the first non-null part whose partType matches dept, or
        /// -1 when none matches.
        /// </summary>
        private int get_max_bonus_by_department(CarPartDisplay[] car_parts, TeamDepartmentType dept)
        {
            for (int i = 0; i < car_parts.Length; ++i)
            {
               if (car_parts[i] != null && car_parts[i].partType == dept)
                  return car_parts[i].performanceSkillMax;
            }
            return -1;
        }

        private void set_chassis(UpdateChassisParams chassisInfo)
        {
            // Reset because the lines below accumulate into this field; without the reset, a
            // second SetChassis would add to the earlier total.
            m_total_wear_to_parts = 0;

            // The bonus sums feed the overall ring, whose last argument is the bonus lost in the
            // race (before minus after). For example, bonuses of 10+8+6+4 before and 9+8+5+4 after
            // give 2.
            int sum_of_params_before_race =
                chassisInfo.chassisBeforeRace.engineBonusCurrent
                + chassisInfo.chassisBeforeRace.chassisBonusCurrent
                + chassisInfo.chassisBeforeRace.suspensionBonusCurrent
                + chassisInfo.chassisBeforeRace.tiresBonusCurrent;
            int sum_of_params_after_race =
                chassisInfo.chassisAfterRace.engineBonusCurrent
                + chassisInfo.chassisAfterRace.chassisBonusCurrent
                + chassisInfo.chassisAfterRace.suspensionBonusCurrent
                + chassisInfo.chassisAfterRace.tiresBonusCurrent;

            if (show_wings())
            {
                sum_of_params_before_race += chassisInfo.chassisBeforeRace.wingsBonusCurrent;
                sum_of_params_after_race += chassisInfo.chassisAfterRace.wingsBonusCurrent;
            }

            // Wear to parts uses the current values, not the bonuses. A part whose value rose
            // subtracts from the total, so the net figure can be zero or negative.
            m_total_wear_to_parts += chassisInfo.chassisBeforeRace.engineCurrent - chassisInfo.chassisAfterRace.engineCurrent;
            m_total_wear_to_parts += chassisInfo.chassisBeforeRace.chassisCurrent - chassisInfo.chassisAfterRace.chassisCurrent;
            m_total_wear_to_parts += chassisInfo.chassisBeforeRace.suspensionCurrent - chassisInfo.chassisAfterRace.suspensionCurrent;
            m_total_wear_to_parts += chassisInfo.chassisBeforeRace.tiresCurrent - chassisInfo.chassisAfterRace.tiresCurrent;
            
            if (show_wings())
            {
                m_total_wear_to_parts += chassisInfo.chassisBeforeRace.wingsCurrent - chassisInfo.chassisAfterRace.wingsCurrent;
            }

            m_car_wear.Initialize(
                chassisInfo.chassisMaxPossiblePerformance,
                chassisInfo.chassisMaxInstalledPerformance,
                chassisInfo.chassisTotalInstalledPerformance,
                sum_of_params_before_race - sum_of_params_after_race
                );

            // Each part widget gets its sprite and name, the max from the after snapshot, the
            // matching part's skill max (or -1), then the before and after current, bonus and
            // condition values.
            m_engine_wear.Initialize(
                MachStyleSupplier.carEngineSprite,
                CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(TeamDepartmentType.TDT_ENGINE),
                chassisInfo.chassisAfterRace.engineMax,
               get_max_bonus_by_department(chassisInfo.carParts, TeamDepartmentType.TDT_ENGINE),
                chassisInfo.chassisBeforeRace.engineCurrent,
                chassisInfo.chassisBeforeRace.engineBonusCurrent,
                chassisInfo.chassisAfterRace.engineCurrent,
                chassisInfo.chassisAfterRace.engineBonusCurrent,
                chassisInfo.chassisBeforeRace.engineConditionStatus,
                chassisInfo.chassisAfterRace.engineConditionStatus
                );

            m_chassis_wear.Initialize(
                MachStyleSupplier.carChassisSprite,
                CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(TeamDepartmentType.TDT_CHASSIS),
                chassisInfo.chassisAfterRace.chassisMax,
                get_max_bonus_by_department(chassisInfo.carParts, TeamDepartmentType.TDT_CHASSIS),
                chassisInfo.chassisBeforeRace.chassisCurrent,
                chassisInfo.chassisBeforeRace.chassisBonusCurrent,
                chassisInfo.chassisAfterRace.chassisCurrent,
                chassisInfo.chassisAfterRace.chassisBonusCurrent,
                chassisInfo.chassisBeforeRace.chassisConditionStatus,
                chassisInfo.chassisAfterRace.chassisConditionStatus
                );

            m_suspension_wear.Initialize(
                MachStyleSupplier.carSuspensionSprite,
                CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(TeamDepartmentType.TDT_SUSPENSION),
                chassisInfo.chassisAfterRace.suspensionMax,
                get_max_bonus_by_department(chassisInfo.carParts, TeamDepartmentType.TDT_SUSPENSION),
                chassisInfo.chassisBeforeRace.suspensionCurrent,
                chassisInfo.chassisBeforeRace.suspensionBonusCurrent,
                chassisInfo.chassisAfterRace.suspensionCurrent,
                chassisInfo.chassisAfterRace.suspensionBonusCurrent,
                chassisInfo.chassisBeforeRace.suspensionConditionStatus,
                chassisInfo.chassisAfterRace.suspensionConditionStatus
                );

            m_tire_wear.Initialize(
                MachStyleSupplier.carTireSprite,
                CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(TeamDepartmentType.TDT_TIRES),
                chassisInfo.chassisAfterRace.tiresMax,
                get_max_bonus_by_department(chassisInfo.carParts, TeamDepartmentType.TDT_TIRES),
                chassisInfo.chassisBeforeRace.tiresCurrent,
                chassisInfo.chassisBeforeRace.tiresBonusCurrent,
                chassisInfo.chassisAfterRace.tiresCurrent,
                chassisInfo.chassisAfterRace.tiresBonusCurrent,
                chassisInfo.chassisBeforeRace.tiresConditionStatus,
                chassisInfo.chassisAfterRace.tiresConditionStatus
                );

            m_wing_wear.Initialize(
                MachStyleSupplier.carWingsSprite,
                CareerProgressUtil.GetTeamDepartmentTypeFriendlyName(TeamDepartmentType.TDT_WINGS),
                chassisInfo.chassisAfterRace.wingsMax,
                get_max_bonus_by_department(chassisInfo.carParts, TeamDepartmentType.TDT_WINGS),
                chassisInfo.chassisBeforeRace.wingsCurrent,
                chassisInfo.chassisBeforeRace.wingsBonusCurrent,
                chassisInfo.chassisAfterRace.wingsCurrent,
                chassisInfo.chassisAfterRace.wingsBonusCurrent,
                chassisInfo.chassisBeforeRace.wingsConditionStatus,
                chassisInfo.chassisAfterRace.wingsConditionStatus
                );
            // The wing widget is always initialized, but it is only shown when the car has wings.
            m_wing_wear.gameObject.SetActive(show_wings());
        }

        private IEnumerator update_chassis(ChassisDisplay chassis_info)
        {
            List<IEnumerator> stat_update_list = new List<IEnumerator>();
            // WaitForSeconds runs on scaled game time, unlike the realtime waits in the handler.
            yield return new WaitForSeconds(0.1f);

            // The driving-style label is presented even when no part wore down.
            yield return animate_damage_state_text(true);

            // With no net wear, the degradation bars and the ticking sound are skipped entirely.
            if (m_total_wear_to_parts > 0)
            {
                // Every widget and car_wear_sfx get the same 1 second duration, so the ticks run
                // alongside the bars.
                stat_update_list.Add(m_car_wear.UpdateDegradation(0, 1f));
                stat_update_list.Add(m_engine_wear.UpdateDegradation(0, 1f));
                stat_update_list.Add(m_chassis_wear.UpdateDegradation(1, 1f));
                stat_update_list.Add(m_suspension_wear.UpdateDegradation(2, 1f));
                stat_update_list.Add(m_tire_wear.UpdateDegradation(3, 1f));
                if (show_wings())
                {
                    stat_update_list.Add(m_wing_wear.UpdateDegradation(4, 1f));
                }
                stat_update_list.Add(car_wear_sfx(1f));

                // Runs the whole list together and yields on the result.
                yield return ParallelCoroutine.StartCoroutine(stat_update_list);
            }
        }
        
        private IEnumerator animate_damage_state_text(bool show)
        {
            var damage_state_anim = new DORNEMEXAnimator(m_anim, show ? ANIM_DAMAGE_TEXT_PRESENT : ANIM_DAMAGE_TEXT_UNPRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(damage_state_anim, IS_NOT_SKIPPABLE);
        }

        private IEnumerator animate_damage_start_text(bool show)
        {
            var damage_state_anim = new DORNEMEXAnimator(m_anim, show ? ANIM_DAMAGE_START_TEXT_PRESENT : ANIM_DAMAGE_START_TEXT_UNPRESENT, IS_NOT_LOOPING);
            yield return m_anim_system.PlayTransition(damage_state_anim, IS_NOT_SKIPPABLE);
        }
       
        /// <summary>
        /// Plays ticks alongside a degradation animation. Every 15 ms the elapsed time is eased
        /// with SmoothStep and scaled back to seconds. A tick plays whenever that eased time passes
        /// the next 0.05 s mark, with at most one tick per wait. For a 1 second duration the marks
        /// run from 0 to about 0.95, giving at most about 20 ticks. Ticks stop once the eased time
        /// reaches anim_duration.
        /// </summary>
        public IEnumerator car_wear_sfx(float anim_duration)
        {
            float sound_trigger_value = 0f;
            float time_counter = 0f;
            float start_time = Time.time;
            while (time_counter < anim_duration)
            {
                yield return new WaitForSeconds(0.015f);
                // Elapsed time is measured from the start of the animation, whatever the frame rate.
                time_counter = Time.time - start_time;

                var x1 = DORNEMEXMath.Map(0f, anim_duration, 0f, 1f, time_counter);
                var x2 = Mathf.SmoothStep(0, 1f, x1);
                // For example, at 0.5 s of 1 s, x1 is 0.5, SmoothStep gives 0.5 and x3 is 0.5. At
                // 0.25 s, x1 is 0.25 and x3 is about 0.156, so ticks are sparse near the start and
                // the end.
                var x3 = Mathf.Lerp(0, anim_duration, x2);

                if (x3 > sound_trigger_value && x3 < anim_duration)
                {
                    DORNEMEXAudio.PlayUISound(UISound.Tick);
                    sound_trigger_value += 0.05f;
                }
            }
        }
        #endregion

        //-----------------------------------------------------------------------
        #region helper_functions

        private void AnimTrigPlayTik()
        {
            DORNEMEXAudio.PlayUISound(UISound.PositionIncrease);
        }

        /// <summary>
        /// Called from the queued sequence actions, so a label changes only when its block in the
        /// sequence is reached.
        /// </summary>
        private void update_text(UpdateTextParams text_params)
        {
            text_params.txt.text = text_params.txtVal;
        }

        private int calculate_increase(int current, int target)
        {
            int divisions = 5;
            // (target - current) / divisions is an integer division, so the quotient is rounded
            // down before CeilToInt sees it. A gap of 19 gives 3, and a gap of 4 gives 0, which is
            // raised to 1.
            int increase = Mathf.CeilToInt((float)((target - current) / divisions));
            return (increase <= 1) ? 1 : increase;
        }

        private bool show_wings()
        {
            // Read from the current league on every call, so each check in set_chassis and
            // update_chassis sees whichever league is current at that moment.
            return LeagueManager.GetCurrentLeagueInfo().chassisInfo.careerData.HasWing();
        }
        #endregion
    }
}
