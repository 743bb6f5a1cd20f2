/*
 * Shows one transaction row: the title followed by a dot leader, and the amount as a cash string
 * in either the earnings display or the expenses display, chosen by sign.
 */
using UnityEngine;
using TMPro;

using DORNEMEX.UI;
using DORNEMEX.Utility;

namespace DORNEMEX.UI.Elements.MachElements
{
public class RecentTransaction : MonoBehaviour
{
    [SerializeField] private TextMeshProUGUI m_transaction_title;
    [SerializeField] private GameObject m_earning_display;
    [SerializeField] private GameObject m_expense_display;
    [SerializeField] private TextMeshProUGUI m_earning;
    [SerializeField] private TextMeshProUGUI m_expense;
    
    private const string ELLIPSES = " . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . . ";
    
    public void SetData(string title, int value)
    {
        m_transaction_title.text = title + ELLIPSES;
        
        // Zero counts as an earning. The sign is shown by which display is active, so both paths
        // format the absolute value; for example, -250 shows 250 under expenses.
        if (value >= 0)
        {
            m_earning_display.SetActive(true);
            m_expense_display.SetActive(false);

            m_earning.text = StringUtil.MakeCashString(Mathf.Abs(value));
        }
        else
        {
            m_earning_display.SetActive(false);
            m_expense_display.SetActive(true);

            m_expense.text = StringUtil.MakeCashString(Mathf.Abs(value));
        }
    }
}
}
