/*
 * A valueless element that only caches its required TextMeshPro component in Awake. The base
 * class's sealed Awake calls Element_Awake, and no other setup runs.
 */
namespace DORNEMEX.UI.Elements
{
    using UnityEngine;

    using Utility;

    using DORNEMEX.Input;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.AudioSystem;

    using TMPro;

    using UnityEngine.UI;

    using UnityEngine.EventSystems;

    [RequireComponent(typeof(TextMeshProUGUI))]
    public class MachText : AValuelessElement
    {
        private TextMeshProUGUI m_text { get; set; }
        protected override void Element_Awake()
        {

            m_text = GetComponent<TextMeshProUGUI>();
        }
    }
}
