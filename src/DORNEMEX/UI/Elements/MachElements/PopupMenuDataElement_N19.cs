namespace DORNEMEX.UI.Elements.MachElements
{
    /// <summary>
    /// One button of a popup menu: its label, which is also its id, and a payload telling the
    /// screen what the button stands for.
    /// </summary>
    public class PopupMenuDataElement_N19 : AMachListDataElement
    {
        private string m_label;

        public PopupMenuDataElement_N19(string label)
        {
            m_label = label;
        }

        public void SetIsEnabled(bool is_enabled)
        {
            m_is_enabled = is_enabled;
        }

        public override string GetId()
        {
            return m_label;
        }

        public override string GetLabel()
        {
            return m_label;
        }
    }
}
