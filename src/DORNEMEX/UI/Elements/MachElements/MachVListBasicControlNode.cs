namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One choice of a stepped row: its id, the label shown and the value it stands for.
    /// </summary>
    public class MachVListBasicControlNode
    {
        public string id;
        public string label;
        public object payload;

        public MachVListBasicControlNode(string id, string label, object payload)
        {
            this.id = id;
            this.label = label;
            this.payload = payload;
        }
    }
}
