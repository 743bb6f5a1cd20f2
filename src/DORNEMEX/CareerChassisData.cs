/*
 * Career-mode chassis asset holding one inspector-set flag that reports whether the chassis has a
 * wing.
 */
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Career Chassis Data.asset", menuName = "DORNEMEX/Career Chassis Data")]
    public class CareerChassisData : ScriptableObject
    {
        [SerializeField]
        private bool m_hasWing;

        public bool HasWing()
        {
            return m_hasWing;
        }
    }
}
