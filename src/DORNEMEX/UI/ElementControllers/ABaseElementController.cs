/*
 * Gives screen element controllers empty virtual hooks for screen registration, transition-off and
 * background changes, which subclasses override as needed.
 */
using UnityEngine;

namespace DORNEMEX.UI.ElementControllers
{
public abstract class ABaseElementController : MonoBehaviour
{
	public virtual void DoPostScreenRegister()      { }

    public virtual void DoPreScreenTransitionOff()  { }
    
    public virtual void DoPostScreenTransitionOff() { }

    public virtual void SetInBackground(bool in_background) { }
}
}
