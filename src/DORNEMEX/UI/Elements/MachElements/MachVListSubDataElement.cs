using System.Collections.Generic;

namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// A row stepping through its choices. The snapshot records the selected index, so a screen
    /// can tell whether the player changed anything.
    /// </summary>
    public class MachVListSubDataElement : AMachVListSubDataElement
    {
        private int m_snapshot_idx = -1;

        public MachVListSubDataElement(string id, string title, List<MachVListBasicControlNode> values, string selected_id)
            : base(id, title, values, selected_id) { }

        public MachVListSubDataElement(string id, string title, int int_value, List<MachVListBasicControlNode> values, string selected_id)
            : base(id, title, int_value, values, selected_id) { }

        public MachVListSubDataElement(string id, string title, List<MachVListBasicControlNode> values, bool is_enabled, bool is_selectable, bool is_visible, string selected_id)
            : base(id, title, values, is_enabled, is_selectable, is_visible, selected_id) { }

        public override void SaveSnapshot()
        {
            m_snapshot_idx = m_selected_idx;
        }

        public override bool ChangedFromSnapshot()
        {
            return m_snapshot_idx != m_selected_idx;
        }
    }

    /// <summary>
    /// A header row between the stepped rows: it has a title and no choices.
    /// </summary>
    public class MachVListCategory : MachVListSubDataElement
    {
        public MachVListCategory(string id, string title)
            : this(id, title, true, false, true) { }

        public MachVListCategory(string id, string title, bool is_enabled, bool is_selectable, bool is_visible)
            : base(id, title, new List<MachVListBasicControlNode>(), is_enabled, is_selectable, is_visible, null) { }

        public override string GetLabel()
        {
            return "";
        }
    }

    /// <summary>
    /// An empty spacer row.
    /// </summary>
    public class MachVListBlank : MachVListSubDataElement
    {
        public MachVListBlank()
            : base("", "", new List<MachVListBasicControlNode>(), true, false, true, null)
        {
            m_is_blank_line = true;
        }

        public override string GetLabel()
        {
            return "";
        }
    }

    /// <summary>
    /// A stepped row of a toggle list.
    /// </summary>
    public class MachVListSubToggleDataElement : MachVListSubDataElement
    {
        public MachVListSubToggleDataElement(string id, string title, List<MachVListBasicControlNode> values, string selected_id)
            : base(id, title, values, selected_id) { }
    }
}
