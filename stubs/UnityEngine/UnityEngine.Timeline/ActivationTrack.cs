// Stand-in for the engine's ActivationTrack: a track whose clips would switch its bound object on.
namespace UnityEngine.Timeline
{
    public class ActivationTrack : TrackAsset
    {
    }
}
