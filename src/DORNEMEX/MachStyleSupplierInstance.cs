/*
 * Holds a palette of UI colors set in the Inspector, grouped into neutral, base, focus, status and
 * game-specific sets. The component has no logic of its own, so other code reads these public
 * fields directly.
 */
using UnityEngine;

namespace DORNEMEX
{
    /// <summary>
    /// The <see cref="MachStyleSupplier"/> allows for style colors to be
    /// retrieved for use in the UI system.
    /// </summary>
    public class MachStyleSupplierInstance : MonoBehaviour
    {
        /// <summary>
        /// Unity already serializes public fields. Header only adds a group label in the Inspector
        /// and does not affect the stored values.
        /// </summary>
        [Header("Neutral Colors")]
        [SerializeField]
        public Color neutralWhite;
        [SerializeField]
        public Color neutralLight;
        [SerializeField]
        public Color neutralMid;
        [SerializeField]
        public Color neutralDark;
        [SerializeField]
        public Color neutralBlack;
        [SerializeField]
        public Color neutralScrim;
        [SerializeField]
        public Color neutralClear;

        [Header("Base Colors")]
        [SerializeField]
        public Color baseAccent;
        [SerializeField]
        public Color baseLight;
        [SerializeField]
        public Color baseMid;
        [SerializeField]
        public Color baseDark;

        [Header("Focus Colors")]
        [SerializeField]
        public Color focusAccent;
        [SerializeField]
        public Color focusLight;
        [SerializeField]
        public Color focusMid;
        [SerializeField]
        public Color focusDark;

        [Header("Status Colors")]
        [SerializeField]
        public Color statusGood;
        [SerializeField]
        public Color statusNormal;
        [SerializeField]
        public Color statusPoor;
        [SerializeField]
        public Color statusBad;

        [Header("Game-Specific Colors")]
        [SerializeField]
        public Color careerShowcase;
        [SerializeField]
        public Color careerBusinessManager;
        [SerializeField]
        public Color careerFacilityManager;
        [SerializeField]
        public Color dlcAccent;
    }
}
