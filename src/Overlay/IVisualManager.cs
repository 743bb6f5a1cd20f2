/*
 * Shows or hides one visual or a sequence of visuals with a transition type, checks whether a
 * sequence has fully reached a visibility, and reports whether anything is transitioning off.
 */
using System.Collections.Generic;
using System.Collections;

namespace Overlay
{
	public interface IVisualManager
    {
		void SetVisibility(IVisual v, Vis vis, TransitionType tt);
		void SetVisibility(IEnumerator<IVisual> v, Vis vis, TransitionType tt);
		
		bool IsCompletelyVis(IEnumerator<IVisual> v, Vis vis);
        
        bool IsAnythingTransitioningOff();
    }
}
