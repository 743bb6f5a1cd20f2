/*
 * Lets a selectable driver take a VSSelectDriver focus state.
 */
namespace DORNEMEX
{
    public interface IVSSelectableDriver
    {
        void SetFocus(global::VSSelectDriver.FocusType s);
    }
}
