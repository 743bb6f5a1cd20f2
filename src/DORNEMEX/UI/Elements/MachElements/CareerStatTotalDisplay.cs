/*
 * Shows one titled career total. An int value is formatted with MakeCountString and gets the
 * selected title colour only when nonzero; 0 keeps the plain title colour. A string value always
 * gets the selected colour.
 */
using DORNEMEX.Utility;
using UnityEngine;

namespace DORNEMEX.UI.Elements.MachElements {
    public class CareerStatTotalDisplay : MonoBehaviour {
        [SerializeField] private TMPro.TextMeshProUGUI m_title_text;
        [SerializeField] private TMPro.TextMeshProUGUI m_value_text;

        public void _set_title(string text) {
            m_title_text.text = text;
        }

        private void _set_stat(string value, bool nonzero) {
            m_value_text.text = value;
            m_value_text.color = nonzero ? MachStyleSupplier.titleColorSelected : MachStyleSupplier.titleColor;
        }

        public void SetData(string title, int value) {
            _set_title(title);
            _set_stat(StringUtil.MakeCountString(value), value != 0);

        }
        public void SetData(string title, string value) {
            _set_title(title);
            _set_stat(value, true);
        }



    }
}
