/*
 * ScriptableObject asset, made from the editor Create menu, holding two upgrade status sprites;
 * both stay null until assigned.
 */
using UnityEngine;
using DORNEMEX.UpgradeData;

namespace DORNEMEX.UpgradeData
{
    [CreateAssetMenu(fileName = "New Upgrade Refs.asset", menuName = "DORNEMEX/Career/Upgrade Info Refs")]
    public class UpgradeRefs : ScriptableObject
    {
        [SerializeField] private Sprite _unavailableImage = null;
        [SerializeField] private Sprite _availableImage = null;

        public Sprite unavailableImage { get { return _unavailableImage; } }
        public Sprite availableImage { get { return _availableImage; } }
    }
}
