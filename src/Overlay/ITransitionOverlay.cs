/*
 * Tells whether a transition overlay is handling another overlay's activation or deactivation.
 */
namespace Overlay
{
    public interface ITransitionOverlay
    {
        bool IsManagingActivate(IOverlay o);
        bool IsManagingDeactivate(IOverlay o);
    }
}
