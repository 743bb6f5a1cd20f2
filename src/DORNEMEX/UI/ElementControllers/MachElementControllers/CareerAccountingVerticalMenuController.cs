/*
 * Scrolling vertical menu that shows AccountingCardDataElement data on AccountingCard elements,
 * with all behaviour inherited unchanged.
 */
using UnityEngine;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CareerAccountingVerticalMenuController : BasicScrollingVerticalMenuController<AccountingCardDataElement, AccountingCard>
    {

    }
}
