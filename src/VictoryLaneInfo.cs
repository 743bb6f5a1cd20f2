/*
 * Defines the string-based VictoryLaneId and VictoryLaneInfo, a ScriptableObject holding a victory
 * sequence's position and rotation together with sky dome rotation, time-of-day hour and sun
 * rotation, all exposed read-only.
 */
using System;
using UnityEngine;


[System.Serializable]
public class VictoryLaneId : BaseIdType<string, VictoryLaneId>
{
    public VictoryLaneId() : base() { }
    /// <summary>
    /// Private, so ids with a value are not built outside this class.
    /// </summary>
    private VictoryLaneId(string val) : base(val) { }
}

[System.Serializable]
public class VictoryLaneInfo : UnityEngine.ScriptableObject, IVictoryLaneInfo
{
    [SerializeField] private VictoryLaneId _id;
    [SerializeField] private Vector3 _victorySequencePos;
    [SerializeField] private Vector3 _victorySequenceRotation;
    [SerializeField] private Vector3 _skyDomeRotation;
    [SerializeField] private float _skyDomeTODHour;
    [SerializeField] private Vector3 _sunRotation;

    public VictoryLaneId id { get { return this._id; } }
    public Vector3 victorySequencePos { get { return _victorySequencePos; } }
    public Vector3 victorySequenceRotation { get { return _victorySequenceRotation; } }
    public Vector3 skyDomeRotation { get { return _skyDomeRotation; } }
    public float skyDomeTODHour { get { return _skyDomeTODHour; } }
    public Vector3 sunRotation { get { return _sunRotation; } }
}
