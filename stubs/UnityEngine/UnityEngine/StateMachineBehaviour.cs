// Stand-in for the engine's StateMachineBehaviour: a script on an animator state; the engine calls
// OnStateEnter when the state is entered.
namespace UnityEngine
{
    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex)
        {
        }
    }
}
