/*
 * Fills a card with one period's earnings and expenses from a bound data item: the logo sprite,
 * the two totals, and each contribution shown as a share of its total. Win or loss, read from the
 * item's bool, decides the colours, whether the logo is grayscaled and faded, and whether the two
 * arrows show. Selection is tracked only as a flag that survives rebinding. The list queries
 * forward to the bound item, so SetData has to run first.
 */
using System.Collections;

using TMPro;

using UnityEngine;
using UnityEngine.UI;

using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
    public class AccountingCard : AMachVisual, IMachListable<IMachMenuButtonDisplayable>, IMGIAnimatable
    {

        #region Serialized Fields
        [SerializeField]
        private Image m_series_logo = null;
        [SerializeField]
        private CanvasGroup m_series_logo_cg = null;

        [Space(15)]

        [SerializeField]
        private TextMeshProUGUI m_earnings_total = null;
        [SerializeField]
        private TextMeshProUGUI m_earnings_races = null;
        [SerializeField]
        private TextMeshProUGUI m_earnings_sponsors = null;
        [SerializeField]
        private TextMeshProUGUI m_earnings_merch = null;

        [Space(15)]

        [SerializeField]
        private TextMeshProUGUI m_expenses_total = null;
        [SerializeField]
        private TextMeshProUGUI m_expenses_parts = null;
        [SerializeField]
        private TextMeshProUGUI m_expenses_repairs = null;
        [SerializeField]
        private TextMeshProUGUI m_expenses_team = null;

        [Space(15)]

        [SerializeField]
        private GameObject m_earnings_arrow = null;
        [SerializeField]
        private GameObject m_expenses_arrow = null;
        #endregion

        /// <summary>
        /// Kept across SetData calls so that a rebound card keeps its selected or deselected state.
        /// </summary>
        private bool m_is_selected;

        private IMachMenuButtonDisplayable m_data;

        private void set_state_to_regular()
        {

        }

        private void set_state_to_disabled()
        {

        }

        private void set_state_to_selected()
        {
            m_is_selected = true;
        }

        /// <summary>
        /// Disabled data also passes through the disabled state before the selection flag is
        /// cleared.
        /// </summary>
        private void set_state_to_deselected()
        {
            if (m_data.IsEnabled() == false)
            {
                set_state_to_disabled();
            }
            m_is_selected = false;
        }

        /// <summary>
        /// Must run before any of the list queries below, since they all read the stored item.
        /// </summary>
        void IMachListable<IMachMenuButtonDisplayable>.SetData(IMachMenuButtonDisplayable data)
        {
            m_data = data;
            if (m_data.IsEnabled())
            {
                // The bool decides the whole look: on a win, earnings use the good colour and
                // expenses the bad colour; otherwise both use the disabled text colour.
                bool won = m_data.GetBool();

                Color winColor = won ? MachStyleSupplier.goodStateColor : MachStyleSupplier.mainTextColorDisabled;
                Color loseColor = won ? MachStyleSupplier.badStateColor : MachStyleSupplier.mainTextColorDisabled;

                m_series_logo.sprite = m_data.GetImage();
                // A null material falls back to the default UI material, so only a loss renders
                // the logo in grayscale at 20% opacity.
                m_series_logo.material = won ? null : MachStyleSupplier.grayscaleUIMaterial;
                m_series_logo_cg.alpha = won ? 1.0f : 0.2f;

                // Absolute values are taken so that negative amounts still print as positive cash
                // and give positive shares.
                int earningsTotal = Mathf.Abs(m_data.GetInt());
                int earningsRaceContribution = Mathf.Abs(m_data.GetInt2());
                int earningsSponsContribution = Mathf.Abs(m_data.GetInt3());
                int earningsMerchContribution = Mathf.Abs(m_data.GetInt4());

                int expensesTotal = Mathf.Abs(m_data.GetInt5());
                int expensesPartsContribution = Mathf.Abs(m_data.GetInt6());
                int expensesRepairContribution = Mathf.Abs(m_data.GetInt7());
                int expensesTeamContribution = Mathf.Abs(m_data.GetInt8());

                m_earnings_total.text = StringUtil.MakeCashString(earningsTotal);
                m_expenses_total.text = StringUtil.MakeCashString(expensesTotal);

                // Each share is the contribution divided by the total, so races of 150 out of a
                // 200 total give 0.75; a zero total shows "--" instead of dividing by zero.
                m_earnings_races.text = earningsTotal > 0 ? StringUtil.MakePercentageString((float)earningsRaceContribution / (float)earningsTotal) : "--";
                m_earnings_sponsors.text = earningsTotal > 0 ? StringUtil.MakePercentageString((float)earningsSponsContribution / (float)earningsTotal) : "--";
                m_earnings_merch.text = earningsTotal > 0 ? StringUtil.MakePercentageString((float)earningsMerchContribution / (float)earningsTotal) : "--";

                m_expenses_parts.text = expensesTotal > 0 ? StringUtil.MakePercentageString((float)expensesPartsContribution / (float)expensesTotal) : "--";
                m_expenses_repairs.text = expensesTotal > 0 ? StringUtil.MakePercentageString((float)expensesRepairContribution / (float)expensesTotal) : "--";
                m_expenses_team.text = expensesTotal > 0 ? StringUtil.MakePercentageString((float)expensesTeamContribution / (float)expensesTotal) : "--";

                // The earnings total and its three shares use one colour, and the expenses total
                // and its three shares use the other.
                m_earnings_total.color = winColor;
                m_expenses_total.color = loseColor;

                m_earnings_races.color = winColor;
                m_earnings_sponsors.color = winColor;
                m_earnings_merch.color = winColor;

                m_expenses_parts.color = loseColor;
                m_expenses_repairs.color = loseColor;
                m_expenses_team.color = loseColor;

                // Both arrows follow the win flag together, not earnings and expenses separately.
                m_earnings_arrow.SetActive(won);
                m_expenses_arrow.SetActive(won);

                if (m_is_selected)
                {
                    set_state_to_selected();
                }
                else
                {
                    set_state_to_deselected();
                }
            }
            else
            {
                set_state_to_disabled();
            }

            // Visibility is applied whether or not the data is enabled.
            gameObject.SetActive(m_data.IsVisible());
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnSelected()
        {
            set_state_to_selected();
        }

        /// <summary>
        /// Interaction has no animation; the coroutine ends on its first step.
        /// </summary>
        IEnumerator IMachListable<IMachMenuButtonDisplayable>.OnInteracted()
        {
            yield break;
        }

        void IMachListable<IMachMenuButtonDisplayable>.OnDeselected()
        {
            set_state_to_deselected();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsEnabled()
        {
            return m_data.IsEnabled();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsSelectable()
        {
            return m_data.IsSelectable();
        }

        bool IMachListable<IMachMenuButtonDisplayable>.IsVisible()
        {
            return m_data.IsVisible();
        }
    }
}
