// Stand-in for the engine's PlayableAsset: an asset that a director can play, with its length.
namespace UnityEngine.Playables
{
    public abstract class PlayableAsset : ScriptableObject
    {
        public virtual double duration => 0.0;
    }
}
