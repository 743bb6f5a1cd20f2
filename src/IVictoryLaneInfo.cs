/*
 * Gives a VictoryLaneId-keyed victory sequence pose, sky dome rotation and skyDomeTODHour, and sun
 * rotation.
 */
using UnityEngine;

public interface IVictoryLaneInfo : IIdResourceType<VictoryLaneId>
{
    Vector3 victorySequencePos { get; }
    Vector3 victorySequenceRotation { get; }
    Vector3 skyDomeRotation { get; }
    float skyDomeTODHour { get; }
    Vector3 sunRotation { get; }
}
