/*
 * Shows a birth-date picker made of three sub-controls in one vertical list: Month, Day and Year.
 * The values start from AgeGate's default birthday. Other code drives the screen only through the
 * messages registered in mach_init: moving the selection, reading payloads by id, and asking for
 * the day list to be rebuilt. Reading the month adds one to its zero-based list index, so the
 * returned month, day and year can be passed straight to DateTime. Options_AgeVerificationReturn
 * carries the chosen date and the accept or cancel result back to the caller.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using UnityEngine;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Options_AgeVerification
{
    public class Options_AgeVerification : AMachScreen
    {
        /// <summary>
        /// A single list whose Month, Day and Year sub-controls each hold an int payload, looked up
        /// through the ids below.
        /// </summary>
        [SerializeField]
        MachBasicVerticalListController m_race_settings_controller;

        /// <summary>
        /// These ids tie the sub-elements built in init_settings_controller to the later
        /// GetPayloadById and SetSubControlNumberOfChoices calls, so they must match in both
        /// places.
        /// </summary>
        const string MONTH_ID = "Month";
        const string DAY_ID = "Day";
        const string YEAR_ID = "Year";

        [SerializeField]
        Animator m_anim = null;

        const string ANIM_TRANSITION_ON = "TransitionOn";
        const string ANIM_TRANSITION_OFF = "TransitionOff";

        void select_up() { m_race_settings_controller.SelectUp(); }
        void select_down() { m_race_settings_controller.SelectDown(); }

        /// <summary>
        /// Wraps the controller's coroutine so it can be registered as a message action that
        /// callers wait on.
        /// </summary>
        IEnumerator select_left()
        {
            yield return m_race_settings_controller.SelectLeft();
        }
        IEnumerator select_right()
        {
            yield return m_race_settings_controller.SelectRight();
        }

        int get_payload_by_id( string id )
        {
            return m_race_settings_controller.GetPayloadById<int>( id );
        }

        /// <summary>
        /// The month payload is an index into monthStrings, where January is 0, so adding one gives
        /// the 1 to 12 month DateTime expects. For example, selecting March gives payload 2 and
        /// this returns 3.
        /// </summary>
        int get_month()
        {
            return m_race_settings_controller.GetPayloadById<int>( MONTH_ID ) + 1;
        }

        /// <summary>
        /// Returned unadjusted, unlike the month, because the day list is built from the values 1
        /// to 31 rather than from an index.
        /// </summary>
        int get_day()
        {
            return m_race_settings_controller.GetPayloadById<int>( DAY_ID );
        }

        int get_year()
        {
            return m_race_settings_controller.GetPayloadById<int>( YEAR_ID );
        }

        /// <summary>
        /// Trims or extends the Day sub-control to fit the currently selected year and month.
        /// February gives 29 choices in 2024 and 28 in 2023. Because it reads the current
        /// selections, it has to be sent again after either of them changes.
        /// </summary>
        IEnumerator set_day_list()
        {
            int num_days = DateTime.DaysInMonth( get_year(), get_month() );
            m_race_settings_controller.SetSubControlNumberOfChoices( DAY_ID, num_days );
            yield break;
        }

        void init_settings_controller()
        {
            string[] monthStrings = new string[] {
                "January", "February", "March", "April", "May", "June", "July", "August", "September", "October", "November", "December" };

            List<MachVListSubDataElement> settings = new List<MachVListSubDataElement>();

            // The default birthday sets the starting selection of all three lists. The month uses
            // its zero-based index, while day and year use their own values.
            DateTime birthday = AgeGate.GetDefaultBirthday();
            settings.Add( MachDataElementUtil.MakeVListSubDataElement( MONTH_ID, MachDataElementUtil.CreateControlNodes( monthStrings ), ( birthday.Month - 1 ).ToString() ) );
            // The day list starts with 31 entries whatever the default month is, until SetDayList
            // narrows it.
            settings.Add( MachDataElementUtil.MakeVListSubDataElement( DAY_ID, MachDataElementUtil.CreateControlNodes( 1, 31, 1 ), birthday.Day.ToString() ) );
            // The year list runs from 125 years before the default birthday's year up to that year
            // itself.
            settings.Add( MachDataElementUtil.MakeVListSubDataElement( YEAR_ID, MachDataElementUtil.CreateControlNodes( birthday.Year - 125, birthday.Year, 1 ), birthday.Year.ToString() ) );

            // Focus starts on the first element added, which is Month.
            string first_focus_id = ( (IMachMenuButtonDisplayable)settings[0] ).GetId();
            m_race_settings_controller.Initialize( settings, first_focus_id, m_anim_system );
        }

        protected override void mach_init()
        {
            init_settings_controller();

            // Up and down are immediate actions. Left, right and SetDayList are coroutine actions
            // that the sender waits on.
            m_msg_handler_registry.RegisterImmediateAction( "SelectUp", ( () =>
            {
                select_up();
            } ) );
            m_msg_handler_registry.RegisterImmediateAction( "SelectDown", ( () =>
            {
                select_down();
            } ) );
            m_msg_handler_registry.RegisterAction( "SelectLeft", ( () =>
            {
                return select_left();
            } ) );
            m_msg_handler_registry.RegisterAction( "SelectRight", ( () =>
            {
                return select_right();
            } ) );
            m_msg_handler_registry.RegisterRequest<string, int>( "GetPayloadById", ( str => get_payload_by_id( str ) ) );
            m_msg_handler_registry.RegisterRequest<int>( "GetMonth", ( () => get_month() ) );
            m_msg_handler_registry.RegisterRequest<int>( "GetDay", ( () => get_day() ) );
            m_msg_handler_registry.RegisterRequest<int>( "GetYear", ( () => get_year() ) );
            m_msg_handler_registry.RegisterAction( "SetDayList", ( () =>
            {
                return set_day_list();
            } ) );
        }

        // Animation
        protected override IEnumerator mach_transition_on()
        {
            // The base transition runs to completion before this screen's own animator clip plays.
            // The same order is used for transitioning off.
            yield return base.mach_transition_on();

            DORNEMEXAnimator animator = new DORNEMEXAnimator( m_anim, ANIM_TRANSITION_ON, false );
            yield return m_anim_system.PlayTransition( animator, false );
        }

        // Animation
        protected override IEnumerator mach_transition_off()
        {
            yield return base.mach_transition_off();

            DORNEMEXAnimator animator = new DORNEMEXAnimator( m_anim, ANIM_TRANSITION_OFF, false );
            yield return m_anim_system.PlayTransition( animator, false );
        }
    }

    public class Options_AgeVerificationReturn : HandlerReturn
    {
        public enum ReturnValue
        {
            ACCEPT,
            CANCEL,
            NONE
        }

        /// <summary>
        /// The question handler builds a DateTime from month, day and year, so together they must
        /// form a valid calendar date, with month between 1 and 12.
        /// </summary>
        public ReturnValue selection;
        public int month;
        public int day;
        public int year;

        public Options_AgeVerificationReturn( HandlerAction action_to_exit ) : base( action_to_exit )
        {

        }
    }
}
