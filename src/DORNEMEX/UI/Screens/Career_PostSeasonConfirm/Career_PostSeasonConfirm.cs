/*
 * Builds the post-season confirmation screen: a horizontal row of series cards (one per team), a
 * subtitle naming the coming season, and a vertical popup menu of action buttons. The code is
 * driven by named messages registered in mach_init. The handler fills the screen by sending
 * SetupSeriesCards, UpdateSeasonCount and SetButtons, forwards up/down and interact input, and
 * then requests GetSelected to learn which ReturnValue the chosen button carries. Each button's
 * ReturnValue is stored as its menu payload, which is how a selection is turned back into a
 * result.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.Career_PostSeasonConfirm
{
	/// <summary>
	/// Input for one series card: the team whose league, logos and sponsor logo are shown, plus a
	/// star rating out of starsMax.
	/// </summary>
	public struct SeriesDisplayParams
	{
		public SeriesDisplayParams(ITeamDisplay _team, string car_num, int _stars, int _stars_max)
		{
			team = _team;
			carNum = car_num;
			stars = _stars;
			starsMax = _stars_max;
		}
		public ITeamDisplay team;
		public string carNum;
		public int stars;
		public int starsMax;
	}

	/// <summary>
	/// Describes one menu button. The parameterless constructor yields an entry with show false,
	/// which set_buttons skips, while the two-argument constructor always marks it shown.
	/// </summary>
	public class ButtonDisplayParams
	{
		public ButtonDisplayParams()
		{
			this.buttonTitle = "";
			this.show = false;
			this.returnValue = Career_PostSeasonConfirmReturn.ReturnValue.CONFIRM;
		}
		public ButtonDisplayParams(string button_title, Career_PostSeasonConfirmReturn.ReturnValue return_value)
		{
			this.buttonTitle = button_title;
			this.show = true;
			this.returnValue = return_value;
		}
        public string buttonTitle;
        public bool show;
        public Career_PostSeasonConfirmReturn.ReturnValue returnValue;
	}

	public class Career_PostSeasonConfirmReturn : HandlerReturn
	{
		/// <summary>
		/// The outcomes a button can carry as its payload and report back through GetSelected.
		/// </summary>
		public enum ReturnValue
		{
			BACK,
			CONFIRM,
			ADD_SERIES
		}
		public Career_PostSeasonConfirmReturn.ReturnValue returnValue;
		public Career_PostSeasonConfirmReturn(HandlerAction action_to_exit) : base(action_to_exit)
		{

		}
	}

	public class Career_PostSeasonConfirm : AMachScreen
	{
		[SerializeField] TextMeshProUGUI m_sub_title_text;
		[SerializeField] NewSeasonSeriesHorizontalMenuController m_controller;
		[SerializeField] GameObject m_button_to_dupe;
		[SerializeField] PopupVerticalMenuController_N19 m_menu;
        [SerializeField] Transform m_attach_point;
        [SerializeField] PopupMenuButton m_visual_prefab;

        protected override void mach_init()
		{
			base.mach_init();

			// Data actions fill the screen and navigation actions move the menu selection.
			// OnInteract runs as a coroutine, and GetSelected is a request that returns a value
			// rather than acting.
			m_msg_handler_registry.RegisterImmediateAction<List<SeriesDisplayParams>>("SetupSeriesCards", setup_series_cards);
			m_msg_handler_registry.RegisterImmediateAction<int>("UpdateSeasonCount", update_season);
			m_msg_handler_registry.RegisterImmediateAction<List<ButtonDisplayParams>>("SetButtons", set_buttons);

			m_msg_handler_registry.RegisterImmediateAction("SelectDown", select_down);
			m_msg_handler_registry.RegisterImmediateAction("SelectUp", select_up);

            m_msg_handler_registry.RegisterAction("OnInteract", on_interact);

			m_msg_handler_registry.RegisterRequest<Career_PostSeasonConfirmReturn.ReturnValue>("GetSelected", get_selected_payload);
		}

		private void select_up()
        {
			m_menu.SelectUp();
        }

        private void select_down()
        {
			m_menu.SelectDown();
        }

		private IEnumerator on_interact()
        {
			yield return m_menu.Interact();
        }


		/// <summary>
		/// Reads back the payload that make_data_element attached to the currently selected button.
		/// </summary>
		private Career_PostSeasonConfirmReturn.ReturnValue get_selected_payload()
        {
			return m_menu.GetSelectedPayload<Career_PostSeasonConfirmReturn.ReturnValue>();
		}

		private void update_season(int season_count)
        {
			// For a season_count of 3 this reads "Here's your lineup for season 3. Ready to
			// start?".
			m_sub_title_text.text = string.Format("Here's your lineup for season {0}. Ready to start?", season_count);
		} 

		private void setup_series_cards(List<SeriesDisplayParams> series_card_infos)
		{
			// Data elements are built first so the number of card buttons matches them exactly,
			// one duplicated template per card, before the controller pairs them in Initialize.
			List<NewSeasonSeriesCardDataElement> card_elements = new List<NewSeasonSeriesCardDataElement>();
			
			for (int i = 0; i < series_card_infos.Count; ++i)
            {
                card_elements.Add(make_data_element(series_card_infos[i]));
            }
			
			//init series cards
            for (int i = 0; i < card_elements.Count; ++i)
			{
				GameObject button = GameObject.Instantiate(m_button_to_dupe);
				m_controller.AddButton(button);
			}
			
			// The first card starts selected, which requires at least one entry in
			// series_card_infos.
			string selectedId = card_elements[0].GetId();

			m_controller.Initialize(card_elements, selectedId, m_anim_system);
		}

		private NewSeasonSeriesCardDataElement make_data_element(SeriesDisplayParams sdp)
		{
            // The short name and logo come from the team's league, and the same league id becomes
            // the card's payload.
            ILeagueInfo linfo = LeagueManager.Instance.GetLeagueInfo(sdp.team.league);

			NewSeasonSeriesCardDataElement data = new NewSeasonSeriesCardDataElement(linfo.shortName, linfo.logo,
				sdp.team.teamLogo, sdp.team.sponsor.logo, sdp.stars, sdp.starsMax);

			data.SetPayload(sdp.team.league);
			return data;
		}

		void set_buttons(List<ButtonDisplayParams> displayParam)
        {
			// An empty list hides the whole menu instead of initialising it with nothing.
			int numItemsToShow = displayParam.Count;
			if (numItemsToShow <= 0)
            {
				m_menu.gameObject.SetActive(false);
				return;
            }

			var button_residents = new List<PopupMenuButton>();
			var button_elements = new List<PopupMenuDataElement_N19>();

            for (int i = 0; i < displayParam.Count; ++i)
            {
                // Hidden entries get neither a visual nor a data element, so both lists stay the
                // same length and in the same order for m_menu.Initialize.
                if (!displayParam[i].show)
                {
					continue;
                }
				button_residents.Add(instantiate_vertical_button());
				button_elements.Add(make_data_element(displayParam[i].returnValue, displayParam[i].buttonTitle));
            }
			
			// A list whose entries are all hidden is treated like an empty one.
			if (button_elements.Count <= 0)
			{
				m_menu.gameObject.SetActive(false);
				return;
			}

            string selectedId = button_elements[0].GetId();

			m_menu.Initialize(button_elements, button_residents, selectedId, m_anim_system);
		}

        private PopupMenuButton instantiate_vertical_button()
        {
			var obj = GameObject.Instantiate(m_visual_prefab);
			// SetParent keeps the world transform by default, so local position and scale are
			// reset afterwards to seat the button at the attach point at its prefab size.
			obj.transform.SetParent(m_attach_point);
			obj.transform.localPosition = Vector3.zero;
			obj.transform.localScale = Vector3.one;

			return obj;
        }

		/// <summary>
		/// The ReturnValue payload is what get_selected_payload retrieves when this button is
		/// selected.
		/// </summary>
		private PopupMenuDataElement_N19 make_data_element(Career_PostSeasonConfirmReturn.ReturnValue payload, string button_text)
        {
			var new_elem = new PopupMenuDataElement_N19(button_text);

			new_elem.SetPayload<Career_PostSeasonConfirmReturn.ReturnValue>(payload);

			return new_elem;
		}
	}
}
