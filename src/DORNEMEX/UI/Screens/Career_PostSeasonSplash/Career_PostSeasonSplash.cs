/*
 * Shows a splash before a season: the series logo, a "<full name> Preparation" title, a "Season N"
 * line and an optional description, each set by a named message.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace DORNEMEX.UI.Screens.Career_PostSeasonSplash
{
	public class Career_PostSeasonSplash : AMachScreen
    {
        [SerializeField] Image m_series_logo;
        [SerializeField] TextMeshProUGUI m_title;
        [SerializeField] TextMeshProUGUI m_season_text;
        [SerializeField] TextMeshProUGUI m_description;

        protected override void mach_init()
        {
            // These actions only write display elements and keep no state of their own.
            m_msg_handler_registry.RegisterImmediateAction<int>("SetSeasonCount", set_season_count);
            m_msg_handler_registry.RegisterImmediateAction<ILeagueInfo>("SetLeague", set_league_displays);
            m_msg_handler_registry.RegisterImmediateAction<string>("SetDescription", set_description_text);
        }

        private void set_season_count(int count)
        {
            m_season_text.text = string.Format("Season {0}", count);
        }

        private void set_league_displays(ILeagueInfo league_info)
        {
            m_series_logo.sprite = league_info.logo;
            m_title.text = string.Format("{0} Preparation", league_info.fullName);
        }

        private void set_description_text(string text)
        {
            // Empty or null text hides the description object entirely, so no blank block is left
            // on screen.
            m_description.gameObject.SetActive(!string.IsNullOrEmpty(text));
            m_description.text = text;
        }
    }
}
