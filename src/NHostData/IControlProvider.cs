/*
 * Returns the IControl for a ControlType on a given controller index.
 */
namespace NHostData
{
    public interface IControlProvider
    {
        IControl GetControl(ControlType control_type, int controller_idx);
    }
}
