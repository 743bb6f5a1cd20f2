/*
 * Keeps an array of the T elements found on this object and its children, rebuilding it at Start,
 * on request, and after a child is added. Each rebuild also switches off Unity's automatic button
 * navigation for any element whose transform carries a Button, so selection does not move between
 * these elements on its own. Subclasses read m_elements and may override Start or AddChild.
 */
using UnityEngine.UI;


namespace DORNEMEX.UI.ElementControllers
{
    public abstract class AElementController<T> : ABaseElementController where T : UI.Elements.IElement
    {
        /// <summary>
        /// Each rescan replaces this array, so any reference to an older array goes stale after
        /// RepopulateFromChildren or AddChild.
        /// </summary>
        protected T[] m_elements;

        //================================================================================
        // Privates
        private void populate_from_children()
        {
            m_elements = GetComponentsInChildren<T>();

            for (int nn = 0; nn < m_elements.Length; ++nn)
            {
                Button _button = m_elements[nn].GetTransform().GetComponent<Button>();

                if (_button != null)
                {
                    Navigation _nav = new Navigation();
                    _nav.mode = Navigation.Mode.None;
                    _button.navigation = _nav;
                }
            }
        }

        //================================================================================
        // Unity Events
        virtual protected void Start()
        {
            populate_from_children();
        }

        //================================================================================
        // Interface (MonoBehaviour)
        protected void RepopulateFromChildren()
        {
            populate_from_children();
        }

        //================================================================================
        // Modifiers
        virtual protected void AddChild(T newChild)
        {
            newChild.GetTransform().SetParent(transform);
            // The rescan picks up the new child at its new place in the hierarchy.
            populate_from_children();
        }
    }

}
