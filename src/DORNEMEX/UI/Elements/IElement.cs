using UnityEngine;

namespace DORNEMEX.UI.Elements
{
    /// <summary>
    /// A UI element that an element controller gathers from its children.
    /// </summary>
    public interface IElement
    {
        Transform GetTransform();
    }

    /// <summary>
    /// An element shown in a button prompt bar.
    /// </summary>
    public interface IButtonPromptElement : IElement
    {
    }

    /// <summary>
    /// An element whose selection the screen history can track.
    /// </summary>
    public interface IScreenHistorySelectable
    {
    }

    /// <summary>
    /// Told when a tracked element is selected or deselected.
    /// </summary>
    public interface IScreenHistorySelectionTracker
    {
        void SetCurrentSelection(IScreenHistorySelectable selectable);
        void NotifyOfDeselection(IScreenHistorySelectable selectable);
    }
}
