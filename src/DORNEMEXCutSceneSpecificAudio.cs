/*
 * Plays the required AudioSource while a chosen cutscene type is showing or, if flagged, while
 * raceday is active, and pauses it otherwise. The check runs in Start and again every frame.
 */
using UnityEngine;
using Overlay;

[RequireComponent(typeof(AudioSource))]
public class DORNEMEXCutSceneSpecificAudio : MonoBehaviour {
    [SerializeField]
    private CutSceneOverlay.CutSceneType
        m_cutSceneType;
    [SerializeField]
    private bool m_activeAtRaceday = false;


    private AudioSource m_as;

    private static
    bool is_in_spec_cutscene(
        CutSceneOverlay.CutSceneType type)
    {
        CutSceneOverlay csoly =
            CutSceneOverlay.TryGlobal();
        // Returns false when no cutscene overlay exists.
        return ((csoly != null) &&
            (csoly.GetCutSceneType() == type));
    }

    private void update_enabled() {
        if (m_as != null) {
            bool cutscene =
                is_in_spec_cutscene(m_cutSceneType);
            bool raceday =
                (m_activeAtRaceday &&
                    RaceDayOverlay.RacedayIsActive());
            if (cutscene || raceday) {
                if (!m_as.isPlaying) {
                    m_as.Play();
                }
            } else if (m_as.isPlaying) {
                // Pausing rather than stopping lets playback resume where it left off.
                m_as.Pause();
            }
        }
        
    }

    new
    private void Start() {
        m_as = GetComponent<AudioSource>();
        update_enabled();
    }

    private void Update() {
        update_enabled();
    }
}
