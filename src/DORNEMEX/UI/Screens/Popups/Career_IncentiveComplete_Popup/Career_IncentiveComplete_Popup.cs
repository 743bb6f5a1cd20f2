/*
 * Renders the outcome of a finished sponsor goal contract: the team logo, a success or expiry
 * title and message, and an IncentiveContractDisplay with the goal's progress and payouts. The
 * handler sends one IncentiveCompleteDisplayParams through "SetDisplay". Its wasSuccessful flag
 * picks every text and is also passed on to the contract display.
 */
using DORNEMEX.GameState;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Popups.Career_IncentiveComplete_Popup
{
    public class Career_IncentiveComplete_Popup : AMachScreen
    {
        [SerializeField]
        private Image m_title_image;

        [SerializeField]
        private TextMeshProUGUI m_title_text;

        [SerializeField]
        private TextMeshProUGUI m_body_text;

        [SerializeField]
        private IncentiveContractDisplay m_incentive_display;

        [SerializeField]
        private ButtonPrompt m_a_button;

        /// <summary>
        /// Built in mach_init rather than declared as constants. They use TextMeshPro style tags
        /// and wrap the message in literal quotation marks.
        /// </summary>
        private string SUCCESS_BLURB;
        private string FAILURE_BLURB;

        private const string SUCCESS_TITLE = "Sponsor Goal Completed";
        private const string FAILURE_TITLE = "Sponsor Goal Expired";
        /// <summary>
        /// Label for the single continue prompt.
        /// </summary>
        private const string A_BUTTON = "Continue";

        protected override void mach_init()
        {
            SUCCESS_BLURB = "\"You have " +
                            "<style=\"Accent\">successfully completed</style> " +
                            "your Sponsor Goal contract!\n" +
                            "Keep up the good work!\"";

            FAILURE_BLURB = "\"You were unable to complete the " +
                            "<style=\"Accent\">goal requirement</style> " +
                            "of your chosen Sponsor Goal contract. " +
                            "You will receive no payout." +
                            "\nBetter luck next time!\"";

            m_msg_handler_registry.RegisterImmediateAction<IncentiveCompleteDisplayParams>("SetDisplay", set_display);
        }

        private void set_display(IncentiveCompleteDisplayParams display_params)
        {
            IncentiveResultDisplay incentive_result_display = display_params.incentiveResultDisplay;

            // The team logo replaces the title image's sprite.
            m_title_image.sprite = incentive_result_display.teamLogo;
            m_a_button.SetButtonPromptText(A_BUTTON);

            // Title and body follow the same flag, so they always agree.
            m_title_text.text = display_params.wasSuccessful ? SUCCESS_TITLE : FAILURE_TITLE;
            m_body_text.text = display_params.wasSuccessful ? SUCCESS_BLURB : FAILURE_BLURB;

            // Expects at least one goal, and only the first is shown. That goal's own race count
            // is passed alongside the contract's overall race count.
            var goal = display_params.incentiveResultDisplay.goals[0].currentGoal;
            m_incentive_display.SetData(
                goal.numberOfRaces,
                goal.goalDescription,
                display_params.incentiveResultDisplay.numberOfRaces,
                goal.performanceHistory,
                display_params.incentiveResultDisplay.basePayout,
                display_params.incentiveResultDisplay.bonusPayout,
                display_params.wasSuccessful
            );
        }
    }
}
