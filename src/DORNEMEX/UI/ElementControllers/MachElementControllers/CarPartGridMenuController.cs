/*
 * Sets up a grid of car-part catalog tiles from the children under m_button_attach_point and plays
 * its slide-in and slide-out transitions. Each tile gets the animation system and is initialised
 * before the list is handed to the grid setup. Four coroutines each wrap m_anim and one named
 * transition in a DORNEMEXAnimator and yield on m_anim_sys.PlayTransition, so a calling coroutine
 * can wait for each one.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.Elements.MachElements;
using DORNEMEX.UI.ElementControllers.MachElementControllers;

namespace DORNEMEX.UI.ElementControllers.MachElementControllers
{
    public class CarPartGridMenuController : MachGridController<CarPartCatalogDataElement, CarPartGridTileVisualElement>
    {

        /// <summary>
        /// Parent whose children, in hierarchy order, become the grid tiles.
        /// </summary>
        [SerializeField]
        private Transform m_button_attach_point = null;

        /// <summary>
        /// The Animator that all four transitions run on.
        /// </summary>
        [SerializeField]
        Animator m_anim = null;

        /// <summary>
        /// Transition names passed with m_anim to DORNEMEXAnimator.
        /// </summary>
        private const string ANIM_TRANSITION_ON_LEFT = "OnLeft";
        private const string ANIM_TRANSITION_OFF_LEFT = "OffLeft";
        private const string ANIM_TRANSITION_ON_RIGHT = "OnRight";
        private const string ANIM_TRANSITION_OFF_RIGHT = "OffRight";


        public void Initialize(List<CarPartCatalogDataElement> data_list, string starting_id, DORNEMEXAnimationSystem anim_sys)
        {
            // This is kind of hacky, but we HAVE to serialize these ones because otherwise there is no automatic 
            // method to get down to the presenter.
            List<CarPartGridTileVisualElement> serialized_grid_els = new List<CarPartGridTileVisualElement>();
            for (int i = 0; i < m_button_attach_point.childCount; ++i)
            {
                CarPartGridTileVisualElement serialized_el = m_button_attach_point.GetChild(i).GetComponent<CarPartGridTileVisualElement>();
                serialized_grid_els.Add(serialized_el);
                ((IMGIAnimatable)serialized_el).SetAnimSystem(anim_sys);
                serialized_el.Init();
            }
            // The grid setup receives the tiles already prepared in this loop.
            init_grid_controller(data_list, serialized_grid_els, starting_id, anim_sys);
        }

        public IEnumerator present_grid_left()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON_LEFT);
            // Yielding the transition lets a caller's coroutine wait for the slide-in from the
            // left.
            yield return m_anim_sys.PlayTransition(anim);
        }

        public IEnumerator unpresent_grid_left()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF_LEFT);
            // Same pattern, using the slide-out-to-the-left transition.
            yield return m_anim_sys.PlayTransition(anim);
        }

        public IEnumerator present_grid_right()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_ON_RIGHT);
            // Same pattern, using the slide-in-from-the-right transition.
            yield return m_anim_sys.PlayTransition(anim);
        }

        public IEnumerator unpresent_grid_right()
        {
            DORNEMEXAnimator anim = new DORNEMEXAnimator(m_anim, ANIM_TRANSITION_OFF_RIGHT);
            // Same pattern, using the slide-out-to-the-right transition.
            yield return m_anim_sys.PlayTransition(anim);
        }
    }

}
