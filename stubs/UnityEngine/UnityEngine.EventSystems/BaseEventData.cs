// Stand-in for the engine's BaseEventData: the data handed to a UI event handler.
namespace UnityEngine.EventSystems
{
    public class BaseEventData
    {
    }
}
