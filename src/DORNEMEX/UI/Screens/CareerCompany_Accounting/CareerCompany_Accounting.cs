/*
 * Shows the career company's money by league, its recent transactions and its cash total. The
 * handler reads per-league accounting breakdowns, recent transactions and the money value from the
 * career company, and turns them into plain structs. It sends these to the screen through the
 * named immediate actions "InitializeCarCards", "InitializeTransactions" and "SetTotalMoney". The
 * screen registers those names in its own mach_init and builds cards, transaction rows and text
 * from them, so the strings on both sides must match exactly. While the screen is up, the
 * handler's update loop turns up and down input into menu scrolling and cancel input into a back
 * return value.
 */
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.UI.ElementControllers.MachElementControllers;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Career_TabRoot;
using DORNEMEX.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DORNEMEX.UI.Screens.CareerCompany_Accounting
{
    /// <summary>
    /// Screen side of the accounting tab: it only reacts to actions sent by
    /// CareerCompany_AccountingHandler and reads no game state itself.
    /// </summary>
    public class CareerCompany_Accounting : AMachScreen
    {
        [SerializeField]
        private CareerAccountingVerticalMenuController m_controller = null;

        /// <summary>
        /// Template cloned once per series card; the clone is handed to the controller rather than
        /// parented here.
        /// </summary>
        [SerializeField]
        private GameObject m_button_to_dupe = null;

        /// <summary>
        /// Row template cloned once per transaction and parented under m_transactions_attach_point.
        /// </summary>
        [SerializeField]
        private RecentTransaction m_transaction_gameobject_to_dupe = null;
        [SerializeField]
        private RectTransform m_transactions_attach_point = null;
        [SerializeField]
        private TextMeshProUGUI m_total_money = null;
        
        /// <summary>
        /// SelectUp and SelectDown are bound straight to the controller's scroll methods, so each
        /// message scrolls by whatever step the controller uses.
        /// </summary>
        protected override void mach_init()
        {
            m_msg_handler_registry.RegisterImmediateAction<List<SeriesAccountingDetails>>("InitializeCarCards", init_controller);
            m_msg_handler_registry.RegisterImmediateAction<List<TransactionDetails>>("InitializeTransactions", init_transactions);
            m_msg_handler_registry.RegisterImmediateAction("SelectUp", m_controller.ScrollUp);
            m_msg_handler_registry.RegisterImmediateAction("SelectDown", m_controller.ScrollDown);
            m_msg_handler_registry.RegisterImmediateAction<int>("SetTotalMoney", set_total_money);
        }

        /// <summary>
        /// Builds all data elements first, then one button clone per element, so the button count
        /// always equals the element count before Initialize pairs them up.
        /// </summary>
        private void init_controller(List<SeriesAccountingDetails> series_accounting_details)
        {
            List<AccountingCardDataElement> data_elements = new List<AccountingCardDataElement>();

            foreach (SeriesAccountingDetails sad in series_accounting_details)
            {
                data_elements.Add(make_data_element(sad));
            }

            for (int i = 0; i < data_elements.Count; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(m_button_to_dupe);
                m_controller.AddButton(go, 20.0f);
            }

            // Requires at least one series, because element 0 is read unconditionally; the handler
            // sends this action only when its series list is non-empty. Since the handler sorts by
            // relevancy first, the most relevant series starts selected.
            string selected_element = data_elements[0].GetId();

            m_controller.Initialize(data_elements, selected_element, m_anim_system);
        }

        /// <summary>
        /// Copies the money fields into the card element and stores the league id as its payload;
        /// leagueSummary is not passed on, because the handler only uses it for sorting.
        /// </summary>
        private AccountingCardDataElement make_data_element(SeriesAccountingDetails sad)
        {
            AccountingCardDataElement ret = new AccountingCardDataElement(sad.leagueInfo.shortName, sad.hasTeam, sad.leagueInfo.logo, sad.earningsTotal, 
                sad.earningsRaces, sad.earningsSponsors, sad.earningsMerch, sad.expensesTotal, sad.expensesParts, sad.expensesRepairs, sad.expensesTeam);
            ret.SetPayload(sad.leagueInfo.id);
            return ret;
        }


        /// <summary>
        /// Adds one row per transaction in list order, and an empty list adds none. SetParent with
        /// false keeps the prefab's local layout values instead of preserving its world position.
        /// </summary>
        private void init_transactions(List<TransactionDetails> transactions)
        {
            for (int i = 0; i < transactions.Count; ++i)
            {
                GameObject go = UnityEngine.Object.Instantiate(m_transaction_gameobject_to_dupe.gameObject);
                go.transform.SetParent(m_transactions_attach_point.transform, false);
                go.GetComponent<RecentTransaction>().SetData(transactions[i].title, transactions[i].value);
            }
        }

        private void set_total_money(int total)
        {
            m_total_money.text = StringUtil.MakeCashString(total);
        }
    }

    /// <summary>
    /// Immutable per-league snapshot built by the handler, with totals already summed from their
    /// three parts.
    /// </summary>
    public struct SeriesAccountingDetails
    {
        public readonly ILeagueInfo leagueInfo;
        public readonly LeagueTeamSummaryData leagueSummary;

        public readonly bool hasTeam;

        public readonly int earningsTotal;
        public readonly int earningsRaces;
        public readonly int earningsSponsors;
        public readonly int earningsMerch;

        public readonly int expensesTotal;
        public readonly int expensesParts;
        public readonly int expensesRepairs;
        public readonly int expensesTeam;

        public SeriesAccountingDetails(ILeagueInfo league_info, LeagueTeamSummaryData ltsd, bool has_team, int earnings_total, int earnings_races, int earnings_sponsors, int earnings_merch,
            int expenses_total, int expenses_parts, int expenses_repairs, int expenses_team)
        {
            leagueInfo = league_info;
            leagueSummary = ltsd;
            hasTeam = has_team;
            earningsTotal = earnings_total;
            earningsRaces = earnings_races;
            earningsSponsors = earnings_sponsors;
            earningsMerch = earnings_merch;
            expensesTotal = expenses_total;
            expensesParts = expenses_parts;
            expensesRepairs = expenses_repairs;
            expensesTeam = expenses_team;
        }
    }

    public struct TransactionDetails
    {
        public string title;
        public int value;

        public TransactionDetails(string _title, int _value)
        {
            title = _title;
            value = _value;
        }
    }

    /// <summary>
    /// Drives the accounting screen: it gathers data once in mach_init and then polls input once
    /// per frame.
    /// </summary>
    public class CareerCompany_AccountingHandler : AMachScreenHandler<CareerCompany_TabRootReturn>
    {
        private bool m_popup_is_up = false;
        /// <summary>
        /// Count of series sent to the screen; a value of 0 makes the scroll input do nothing, so
        /// the menu is never asked to scroll when no cards exist.
        /// </summary>
        private int m_series_accounts = 0;

        /// <summary>
        /// Links this handler to its screen through the screen type's full name string.
        /// </summary>
        public CareerCompany_AccountingHandler() : base(typeof(CareerCompany_Accounting).ToString(), HandlerAction.HA_PRESENT)
        {

        }

        /// <summary>
        /// Sends card data, then transactions, then money, and calls base.mach_init only after all
        /// three are sent.
        /// </summary>
        protected override void mach_init()
        {
            ICareerCompany career_company = get_career_company();

            // Populate series entries.
            List<LeagueAccountingBreakdown> league_accounting_breakdowns = career_company.GetLeagueAccountingBreakdowns();

            List<SeriesAccountingDetails> series_accounting_details = new List<SeriesAccountingDetails>();

            for (int i = 0; i < league_accounting_breakdowns.Count; ++i)
            {
                LeagueAccountingBreakdown breakdown = league_accounting_breakdowns[i];

                LeagueId lea_id = breakdown.GetLeague();
                LeagueTeamSummaryData ltsd = career_company.GetLeagueTeamSummaryByLeague(lea_id);
                ILeagueInfo lea_info = InterfaceSingleton<global::LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(lea_id);

                bool has_team = ltsd.IsLeagueTeamStarted();

                int race_winnings = breakdown.GetRaceWinnings();
                int sponsor_payouts = breakdown.GetSponsorPayouts();
                int merchendising = breakdown.GetMerchandising();
                // The earnings total is the sum of its three parts, e.g. 1000 race + 500 sponsor +
                // 250 merch = 1750.
                int earingss_total = race_winnings + sponsor_payouts + merchendising;

                int parts_cost = breakdown.GetPartsCost();
                int repair_costs = breakdown.GetRepairCosts();
                int team_costs = breakdown.GetTeamCost();
                // Expenses are summed the same way, e.g. 300 parts + 200 repairs + 100 team = 600.
                int expenses_total = parts_cost + repair_costs + team_costs;

                series_accounting_details.Add(new SeriesAccountingDetails(lea_info, ltsd, has_team, earingss_total, race_winnings, sponsor_payouts,
                    merchendising, expenses_total, parts_cost, repair_costs, team_costs));
            }

            m_series_accounts = series_accounting_details.Count;
            // When no league has a breakdown, the card action is never sent, which keeps
            // init_controller from reading element 0 of an empty list.
            if (m_series_accounts > 0)
            {
                // The sort runs on the details list, so the cards appear in relevancy order rather
                // than in the order of the breakdowns.
                series_accounting_details.Sort((a, b) => { return CareerProgressUtil.SortBySeriesRelevancy(a.leagueSummary, b.leagueSummary); });
                m_screen.DoImmediateAction("InitializeCarCards", series_accounting_details);
            }

            // Populate transaction entries.
            List<TransactionDetails> transaction_details = new List<TransactionDetails>();

            List<Transaction> transactions = career_company.GetRecentTransactions();
            for(int i = 0; i < transactions.Count; ++i)
            {
                string title = create_transaction_title(transactions[i]);

                transaction_details.Add(new TransactionDetails(title, transactions[i].GetTransactionAmount()));
            }
            
            // Sent even when the list is empty; the screen then simply adds no rows.
            m_screen.DoImmediateAction("InitializeTransactions", transaction_details);

            // Total Money.
            m_screen.DoImmediateAction("SetTotalMoney", career_company.GetMoney());

            base.mach_init();
        }

        /// <summary>
        /// Checks input once per frame; up takes priority over down and down over cancel, so only
        /// one of them is acted on in a frame.
        /// </summary>
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;

            while (!should_exit)
            {
                if (m_input_state.UP)
                {
                    if (m_series_accounts > 0)
                    {
                        m_screen.DoImmediateAction("SelectUp");
                    }
                }
                else if (m_input_state.DOWN)
                {
                    if (m_series_accounts > 0)
                    {
                        m_screen.DoImmediateAction("SelectDown");
                    }
                }
                else if (m_input_state.CANCEL_BTN)
                {
                    ClearInput();
                    // Input is cleared before the return value is set, so the cancel press is not
                    // read again after the tab returns.
                    SetReturnValue(new CareerCompany_TabRootReturn(HandlerAction.HA_BACK));
                }

                yield return null;
            }
        }

        public override CareerCompany_TabRootReturn GetExitValue()
        {
            return new CareerCompany_TabRootReturn(HandlerAction.HA_EXIT);
        }

        protected override bool subscreen_popup_is_up()
        {
            return m_popup_is_up;
        }

        protected override string get_tab_name()
        {
            return "Accounting";
        }

        protected override void child_screen_activated()
        {
            base.child_screen_activated();
        }

        /// <summary>
        /// Clears any pending return value when the child screen is deactivated, before the base
        /// class runs.
        /// </summary>
        protected override void child_screen_deactivated()
        {
            SetReturnValue(null);

            base.child_screen_deactivated();
        }

        /// <summary>
        /// Builds the league's short name, a space, a category label, and the description in
        /// parentheses when one exists. For example, name "X1", category SPONSORS and description
        /// "Bonus" give "X1 Sponsor (Bonus)". A category not listed in the switch leaves only the
        /// name and its trailing space.
        /// </summary>
        private string create_transaction_title(Transaction t)
        {
            string title = InterfaceSingleton<global::LeagueManager, ILeagueManager>.Instance.GetLeagueInfo(t.GetLeagueId()).shortName + " ";

            switch (t.GetTransactionCategory())
            {
                case TransactionCategory.RACE_WINNINGS:
                    title += "Race";
                    break;
                case TransactionCategory.SPONSORS:
                    title += "Sponsor";
                    break;
                case TransactionCategory.MERCH:
                    title += "Merch";
                    break;
                case TransactionCategory.TEAM_COSTS:
                    title += "Team Cost";
                    break;
                case TransactionCategory.PARTS:
                    title += "Car Part";
                    break;
                case TransactionCategory.REPAIR:
                    title += "Repairs";
                    break;
            }

            if (!String.IsNullOrEmpty(t.GetDescription()))
            {
                title += " (" + t.GetDescription() + ")";
            }

            return title;
        }

		/// <summary>
		/// Reads the career company through GSProxy each time it is called; nothing is cached.
		/// </summary>
		private ICareerCompany get_career_company()
		{
			return GSProxy.gameState.GetCareerCompany();
		}
	}
}
