/*
 * A named visual that runs a visibility transition as an IEnumerator and clones itself for one
 * viewport out of a given viewport count.
 */
using System.Collections.Generic;
using System.Collections;

namespace Overlay
{
    public interface IVisual
    {
		string GetName();
        IEnumerator StartTransition(Vis v, TransitionType tt);
        IVisual CloneForSplitscreen(int viewport_idx, int viewport_cnt);
    }
}
