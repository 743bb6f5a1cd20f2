using System.Collections;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// A visual list item that a list controller fills with data and tells of selection and
    /// interaction.
    /// </summary>
    public interface IMachListable<TData>
    {
        void SetData(TData data);
        void OnSelected();
        void OnDeselected();
        IEnumerator OnInteracted();
        bool IsEnabled();
        bool IsSelectable();
        bool IsVisible();
    }
}
