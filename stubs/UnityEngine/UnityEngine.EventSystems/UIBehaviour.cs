// Stand-in for the engine's UIBehaviour: the base of the UI components; no event system runs behind it.
namespace UnityEngine.EventSystems
{
    public abstract class UIBehaviour : MonoBehaviour
    {
    }
}
