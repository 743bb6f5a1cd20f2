/*
 * Runs the store's input loop against the names the screen registers. Left and right move the
 * selection. Accept plays the tile's interact action, then waits on the platform's product page
 * for the selected product. Cancel sets an HA_BACK return and ends the loop.
 */
using System.Collections;
using DORNEMEX.UI.MachUI;

namespace DORNEMEX.UI.Screens.Common_Store
{
    public class Common_StoreReturn : HandlerReturn
    {
        public Common_StoreReturn(HandlerAction action_to_exit) : base(action_to_exit) { }
    }

    /// <summary>
    /// Browses the products; accepting one opens its page in the platform store, which owns the
    /// purchase, and the screen stays up until the player backs out.
    /// </summary>
    public class Common_StoreHandler : AMachScreenHandler<Common_StoreReturn>
    {
        protected override IEnumerator mach_update()
        {
            bool should_exit = false;
            while (!should_exit)
            {
                // Left and right are checked independently of each other and of accept or cancel.
                // One frame can therefore move the selection and then act on the newly selected
                // product.
                if (m_input_state.LEFT)
                {
                    m_screen.DoImmediateAction("SelectLeft");
                }
                if (m_input_state.RIGHT)
                {
                    m_screen.DoImmediateAction("SelectRight");
                }

                if (m_input_state.CANCEL_BTN)
                {
                    SetReturnValue(new Common_StoreReturn(HandlerAction.HA_BACK));
                    should_exit = true;
                }
                else if (m_input_state.ACCEPT_BTN)
                {
                    // Input is cleared before the two coroutines are awaited, so the same accept
                    // press isn't acted on again when the loop resumes.
                    ClearInput();
                    MarketplaceProduct product = m_screen.GetValue<MarketplaceProduct>("GetSelectedProduct");
                    // With no selected product, accept does nothing and the loop goes on.
                    if (product != null)
                    {
                        yield return m_screen.DoAction("OnInteract");
                        yield return PlatformProxy.platformUserFeatures.GetMarketplace().ViewProductPage(product.id);
                    }
                }
                yield return null;
            }
        }

        public override Common_StoreReturn GetExitValue()
        {
            // An exit forced from outside gives HA_EXIT, unlike the HA_BACK that the player's
            // cancel sets.
            return new Common_StoreReturn(HandlerAction.HA_EXIT);
        }

        public Common_StoreHandler() : base(typeof(Common_Store).ToString(), HandlerAction.HA_PRESENT) { }
    }
}
