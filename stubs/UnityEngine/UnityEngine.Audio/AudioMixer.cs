// Stand-in for the engine's AudioMixer: mixes nothing; the game names it and calls none of its members.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
    }
}
