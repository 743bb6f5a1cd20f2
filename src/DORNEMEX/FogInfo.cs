/*
 * Asset wrapping a single FogSettings value so fog configurations can be created and shared as
 * assets.
 */
using UnityEngine;

namespace DORNEMEX
{
    [CreateAssetMenu(fileName = "New Fog Info.asset", menuName = "DORNEMEX/Events/Fog Info")]
    public class FogInfo : ScriptableObject
    {
        public FogSettings fogSettings;
    }
}
