// Stand-in for the engine's GroupTrack: a track that only holds child tracks.
namespace UnityEngine.Timeline
{
    public class GroupTrack : TrackAsset
    {
    }
}
