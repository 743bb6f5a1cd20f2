/*
 * Presents a between-races schedule card showing a track, series logo, race number, season
 * progress and optionally the player's finish, with animated present and slide transitions. The
 * immediate messages registered in mach_init set content. UpdateEvent switches between an event
 * layout and an end-of-season layout. PresentResult, SlideOff and SlideOn are coroutines that
 * build animation sequences and play them through the shared animation system. UpdateEvent records
 * whether the event is a showcase, and SlideOn reads that flag to add a shine step, so UpdateEvent
 * has to run before SlideOn for the shine to match the displayed event.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.Utility;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Types;
using DORNEMEX.AudioSystem;
using DORNEMEX.UI.Screens.Championship_SeasonHome;
using DORNEMEX.GameState;
using DORNEMEX.Game;
using DORNEMEX.UI.Screens.Common_TrackSelection;
using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.Screens.Championship_SeasonScheduleUpdate
{
    public class Championship_SeasonScheduleUpdate : AMachScreen
    {
        //#### UI Styling #### //
        [SerializeField]
        private Animator m_screen_animator;
        /// <summary>
        /// Every entry receives the same track name through set_track_name.
        /// </summary>
        [SerializeField]
        private TextMeshProUGUI[] m_track_name;
        [SerializeField]
        private Image m_track_picture;
        [SerializeField]
        private GameObject m_track_box;
        /// <summary>
        /// The showcase objects are shown only for a showcase event; the non-showcase title is
        /// always set to the opposite state.
        /// </summary>
        [SerializeField]
        private GameObject[] m_showcase_objects;
        [SerializeField]
        private GameObject m_nonshowcase_title;
        [SerializeField]
        private GameObject m_showcase_sponsor_display;
        [SerializeField]
        private Image m_showcase_sponsor;
        [SerializeField]
        private Animator m_shine_animator;
        [SerializeField]
        private FillBar m_season_fillbar;
        [SerializeField]
        private Image m_series_picture;
        [SerializeField]
        private TextMeshProUGUI m_race_number;
        [SerializeField]
        private TextMeshProUGUI m_season_percentage;
        [SerializeField]
        private GameObject m_event_result;
        [SerializeField]
        private TextMeshProUGUI m_finish_pos;
        [SerializeField]
        private TextMeshProUGUI m_header_text;
        [SerializeField]
        private GameObject m_darkener;
        /// <summary>
        /// Optional; when it is null, UpdateEvent leaves the track picture's sprite unchanged.
        /// </summary>
        [SerializeField]
        private TrackSelectionPictures m_track_pictures;

        private const string darkener_name = "SEASON_UPDATE_DARKENER";
        private const bool NO_LOOP = false;
        private const bool ALLOW_SKIP = true;
        private const bool BLOCKS = true;
        /// <summary>
        /// Set only by the unfinished branch of UpdateEvent and read by slide_on; the
        /// season-complete branch leaves it at its previous value.
        /// </summary>
        private bool m_event_is_showcase;

        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<int>( "SetResult", set_result);
            m_msg_handler_registry.RegisterAction( "PresentResult", present_result);
            m_msg_handler_registry.RegisterAction( "SlideOff", slide_off);
            m_msg_handler_registry.RegisterAction( "SlideOn", slide_on);
            m_msg_handler_registry.RegisterImmediateAction<SeasonEventDisplayParams>( "UpdateEvent", UpdateEvent);
            m_msg_handler_registry.RegisterImmediateAction<bool>( "ShowDarkener", ShowDarkener);
            m_msg_handler_registry.RegisterImmediateAction<Sprite>( "SetShowcaseSponsor", set_showcase_sponsor);
        }

        void UpdateEvent( SeasonEventDisplayParams displayParams ) {
            // Unfinished season: show the given event. The else branch switches to the
            // end-of-season layout.
            if( !displayParams.isFinished ) {
                IEventInfo eventInfo = displayParams.eventInfo;
                set_track_name( eventInfo.track.trackName);

                if (m_track_pictures != null)
                {
                    m_track_picture.sprite = m_track_pictures.GetTrackImage(eventInfo.track.id, eventInfo.timeOfDay);
                }
                
                m_series_picture.sprite = displayParams.seriesLogo;
                // raceIdx is zero-based, so raceIdx 4 shows "<season name> - Race 5".
                m_race_number.text = string.Format( "{0} - Race {1}", displayParams.seasonName, displayParams.raceIdx + 1 );

                // The finish result is visible only for the event just raced, and the header text
                // follows the same upNext flag.
                m_event_result.SetActive( !displayParams.upNext );
                m_header_text.text = displayParams.upNext ? "Up Next" : "Just Raced";

                m_event_is_showcase = displayParams.isShowcase;
                System.Array.ForEach( m_showcase_objects, obj => obj.SetActive( displayParams.isShowcase ) );
                m_nonshowcase_title.SetActive( !displayParams.isShowcase );

                m_season_fillbar.SetFillBar( displayParams.raceIdx, displayParams.seasonLength, displayParams.isAnimated );
                // Example: raceIdx 4 of a 20-race season gives 0.2 for the percentage string.
                float complete_percent = (float)displayParams.raceIdx / (float)displayParams.seasonLength;
                m_season_percentage.text = string.Format( "{0} Complete", StringUtil.MakePercentageString( complete_percent ) );
            }
            else
            {
                set_track_name( "Season Complete" );
                // The track box is hidden here, and the event branch above never sets it active
                // again.
                m_track_box.SetActive( false );
                m_series_picture.sprite = displayParams.seriesLogo;
                m_race_number.text = displayParams.seasonName;
                m_event_result.SetActive( false );
                m_header_text.text = "End of Season";

                System.Array.ForEach( m_showcase_objects, tag => tag.SetActive( false ) );
                m_nonshowcase_title.SetActive( true );

                // The fill bar still uses the passed index and length, and the percentage text is
                // replaced by a fixed message.
                m_season_fillbar.SetFillBar( displayParams.raceIdx, displayParams.seasonLength, displayParams.isAnimated );
                m_season_percentage.text = "Season Completed";
            }
        }

        void set_result( int finish_pos )
        {
            // A position of 0 or less clears the text instead of showing an ordinal; the handler
            // sends a one-based place.
            if( finish_pos > 0 ) {
                m_finish_pos.text = StringUtil.MakeOrdinalString( finish_pos);
            } else {
                m_finish_pos.text = "";
            }
        }

        void set_track_name( string name) {
            System.Array.ForEach( m_track_name, t => t.text = name);
        }

        void set_showcase_sponsor( Sprite sponsor_logo) {
            // A null sprite hides the whole sponsor display rather than showing an empty image.
            if (sponsor_logo != null) {
                m_showcase_sponsor_display.SetActive( true);
                m_showcase_sponsor.sprite = sponsor_logo;
            } else {
                m_showcase_sponsor_display.SetActive( false);
            }
        }

        IEnumerator present_result() {

            // The result object is enabled before the sequence plays, so it is visible during the
            // animation.
            m_event_result.SetActive( true );
            var shine_anim = new DORNEMEXAnimator( m_screen_animator, "PresentResult" );
            // Order: wait 1 second, play a sound, run the screen animator's "PresentResult"
            // animation, then play the bigger sound.
            var anim_seq = new DORNEMEXAnimSequence( new System.Collections.Generic.List<IAnimatableSequenceBlock> {
                new DORNEMEXAnimSequenceWait( 1.0f ),
                new DORNEMEXAnimSequenceSound( UISound.Present, true ),
                new DORNEMEXAnimSequenceAnimator( shine_anim, true ),
                new DORNEMEXAnimSequenceSound( UISound.PresentBig, true )
            }, false);

            // Yields the transition returned by the animation system, so the caller's DoAction
            // waits on it.
            yield return m_anim_system.PlayTransition( anim_seq );
        }

        IEnumerator slide_off() {
            var shine_anim = new DORNEMEXAnimator( m_screen_animator, "SlideOff" );
            // Holds the card for 2 seconds before the sound and the "SlideOff" animation.
            var anim_seq = new DORNEMEXAnimSequence( new System.Collections.Generic.List<IAnimatableSequenceBlock> {
                new DORNEMEXAnimSequenceWait( 2.0f ),
                new DORNEMEXAnimSequenceSound( UISound.Unpresent, true ),
                new DORNEMEXAnimSequenceAnimator( shine_anim, true )
            }, false);

            yield return m_anim_system.PlayTransition( anim_seq );
        }

        IEnumerator slide_on() {
            var slide_anim = new DORNEMEXAnimator(m_screen_animator, "SlideOn");

            var seq_blocks = new System.Collections.Generic.List<IAnimatableSequenceBlock>();
            seq_blocks.Add(new DORNEMEXAnimSequenceSound(UISound.Present, true));
            seq_blocks.Add(new DORNEMEXAnimSequenceAnimator(slide_anim, true));
            // A showcase event adds the shine animation plus one extra second, so the trailing
            // wait totals 3 seconds instead of 2.
            if( m_event_is_showcase) {
                seq_blocks.Add(new DORNEMEXAnimSequenceAnimator(new DORNEMEXAnimator(m_shine_animator, "ShineOnce"), true));
                seq_blocks.Add(new DORNEMEXAnimSequenceWait(1.0f));
            }
            seq_blocks.Add(new DORNEMEXAnimSequenceWait(2.0f));

            var anim_seq = new DORNEMEXAnimSequence( seq_blocks, false);

            yield return m_anim_system.PlayTransition( anim_seq );
        }

        /// <summary>
        /// Shows or hides the darkener object; the handler turns it on in its mach_init.
        /// </summary>
        void ShowDarkener( bool show ) {
            m_darkener.SetActive( show );
        }
    }
}
