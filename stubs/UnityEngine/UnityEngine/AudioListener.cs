// Stand-in for the engine's AudioListener: marks where the game listens from; nothing is heard.
namespace UnityEngine
{
    public sealed class AudioListener : Behaviour
    {
    }
}
