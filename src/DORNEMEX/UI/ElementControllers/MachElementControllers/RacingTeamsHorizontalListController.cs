using DORNEMEX.UI.Elements.MachElements;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    /// <summary>
    /// Scrolling horizontal list of series info cards that can start or stop the animation on every
    /// current display card.
    /// </summary>
    public class RacingTeamsHorizontalListController : BasicScrollingHorizontalMenuController<SeriesInfoCardDataElement, SeriesInfoCard>
    {
        /// <summary>
        /// Iterates whatever m_display_btns currently holds, so it must run after the list has been
        /// initialised.
        /// </summary>
        public void StopAnimations ()
        {
            for (int i = 0; i < m_display_btns.Count; i++)
            {
                m_display_btns[i].StopAnimating();
            }
        }

        public void StartAnimations()
        {
            for (int i = 0; i < m_display_btns.Count; i++)
            {
                m_display_btns[i].StartAnimating();
            }
        }
    }
}
