/*
 * When enabled, asks physics whether the default player of this viewport will pit, then shows the
 * pit-and-skip panel or the skip panel, with the waiting panel hidden.
 */
using UnityEngine;

/// <summary>
/// displays the "Pit and Skip" or "Skip" canvases as required.
/// </summary>
public class CautionSkipController : ACautionController, IVisualRequiringViewport
{
    [SerializeField] private GameObject m_pit_and_skip;
    [SerializeField] private GameObject m_skip;
    [SerializeField] private GameObject m_waiting;
    [SerializeField] private CanvasGroup m_skip_canvas;

    private bool m_player_will_pit;

    private int m_viewport_idx;

    /// <summary>
    /// Set this before OnEnable runs, since the player lookup depends on it.
    /// </summary>
    void IVisualRequiringViewport.SetViewportIndex(int viewport_idx)
    {
        m_viewport_idx = viewport_idx;
    }

    private void OnEnable()
    {
        m_waiting.SetActive(false);
        int default_player = Overlay.OverlayHelper.GetDefaultPlayerForViewport(m_viewport_idx);
        m_player_will_pit = PhysDLL.YF_PlayerCarWillPit(default_player);
        m_pit_and_skip.SetActive(m_player_will_pit);
        m_skip.SetActive(!m_player_will_pit);
    }
}
