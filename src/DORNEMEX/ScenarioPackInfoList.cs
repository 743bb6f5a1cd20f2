using System.Collections.Generic;
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// The challenge scenario packs that ship with the game (see ScenarioWarehouse).
    /// </summary>
    [CreateAssetMenu(fileName = "ScenarioPackInfoList.asset", menuName = "DORNEMEX/Challenges/Scenario Pack Info List")]
    public class ScenarioPackInfoList : ScriptableObject
    {
        public List<ScenarioPackInfo> packs = new List<ScenarioPackInfo>();
    }
}
