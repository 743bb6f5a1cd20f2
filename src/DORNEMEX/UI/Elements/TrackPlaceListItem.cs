/*
 * Holds two text fields, place and track, that other code fills in.
 */
using UnityEngine;
using TMPro;

namespace DORNEMEX.UI.Elements
{
    public class TrackPlaceListItem : MonoBehaviour
    {
        public TextMeshProUGUI place_text;

        public TextMeshProUGUI track_text;
    }
}
