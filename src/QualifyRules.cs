/*
 * An editor-creatable asset that configures qualifying: single-car or group format, a
 * practice-time sort flag, and a list of rounds. Each round converts itself into a
 * PhysType.QualifyRoundDef.
 */
using System;
using UnityEngine;
using System.Collections.Generic;
using DORNEMEX;

[CreateAssetMenu(menuName="DORNEMEX/Rules/Qualify Rules", fileName="New Qualify Rules.asset")]
public class QualifyRules : ScriptableObject
{
    [Serializable]
    public class Round
    {
        public int top_n;
        public int lap_count;
        public int timelimit_minutes;

        /// <summary>
        /// Each call returns a new QualifyRoundDef with the three values copied as they are,
        /// without any range checks.
        /// </summary>
        public PhysType.QualifyRoundDef Export()
        {
            PhysType.QualifyRoundDef new_round = new PhysType.QualifyRoundDef();

            new_round.top_n = top_n;
            new_round.lap_count = lap_count;
            new_round.timelimit_minutes = timelimit_minutes;

            return new_round;
        }
    }

    public enum QualifyType
    {
        SingleCar,
        Group
    };

    public bool sort_by_practice_time;
    public QualifyType qualify_type;
    public List<Round> rounds;
}
