using System;
using UnityEngine;
using UnityEngine.Timeline;

namespace DORNEMEX {
    // base proxy track.  gets inserted in the timeline under the respective object.
    [Serializable()]
    [TrackBindingType(typeof(BaseTimelineTargetProxy))]
    public class RuntimeObjectProxyTrack : TrackAsset
    {

    }
}
