namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// The data side of a row whose value is stepped through a list of choices.
    /// </summary>
    public interface IMachVListControllable
    {
        bool Increment();
        bool Decrement();
        bool IsAtHighEdge();
        bool IsAtLowEdge();
        void SetSelectedById(string id);
        void SetTitle(string title);
        int GetCurrentNumberOfChoices();
        void SetNumberOfChoices(int max_choices);
        void SaveSnapshot();
        bool ChangedFromSnapshot();
    }
}
