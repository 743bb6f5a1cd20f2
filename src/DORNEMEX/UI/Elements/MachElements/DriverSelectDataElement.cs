/*
 * Holds one selectable driver row with an id, up to two labels and a locked flag, read through the
 * generic list getters; the lock state is exposed as GetBool.
 */
namespace DORNEMEX.UI.Elements.MachElements
{
    public class DriverSelectDataElement : AMachListDataElement
    {
        private string m_id;
        protected string m_label;
        protected string m_label2;
        protected bool m_is_locked;
        
        /// <summary>
        /// The label doubles as the id, the second label is empty and the row starts unlocked.
        /// </summary>
        public DriverSelectDataElement(string label)
        {
            m_id = label;
            m_label = label;
            m_label2 = "";
            m_is_locked = false;
        }

        /// <summary>
        /// Same as the single-label form, but with a separate id and a caller-given lock state.
        /// </summary>
        public DriverSelectDataElement(string id, string label, bool locked)
        {
            m_id = id;
            m_label = label;
            m_label2 = "";
            m_is_locked = locked;
        }

        public DriverSelectDataElement(string id, string label, string label2, bool locked)
        {
            m_id = id;
            m_label = label;
            m_label2 = label2;
            m_is_locked = locked;
        }

        public override string GetId()
        {
            return m_id;
        }

        public override string GetLabel()
        {
            return m_label;
        }

        public override string GetLabel2()
        {
            return m_label2;
        }

        public override bool GetBool()
        {
            return m_is_locked;
        }
    }
}
