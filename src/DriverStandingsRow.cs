/*
 * One row of the season driver standings. UpdateRow copies the position, number sprite, driver
 * name, wins and points into the UI, and SetSelected colours the text and shows the highlight bar.
 * The two handler fields let another component run code when the row's notify methods are called.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class DriverStandingsRow : MonoBehaviour
{
    public TextMeshProUGUI m_position;
    public Image m_num_texture;
    public GameObject m_driver_rect;
    public TextMeshProUGUI m_driver_text;
    public TextMeshProUGUI m_wins;
    public TextMeshProUGUI m_championship_points;
    public Image m_highlight_bar;

    private bool m_selected;

    public delegate void f_StartCountSeasonStandingPointsHandler();
    public delegate void f_StartSlideSelectedIntoStandingsHandler();

    public f_StartCountSeasonStandingPointsHandler m_StartCountSeasonStandingsPointsHandler = null;
    public f_StartSlideSelectedIntoStandingsHandler m_StartSlideSelectedIntoStandingsHandler = null;

    public void UpdateRow(SeasonStandingsHelper.DriverStandingsInfo driver_standings_info,
        bool promote_highlight, bool elim_highlight)
    {
        // A zero position, wins or points count is shown as empty text instead of "0".
        m_position.text = driver_standings_info.position != 0 ? driver_standings_info.position.ToString() : "";
        // A missing number texture is hidden by setting the image alpha to 0 rather than disabling
        // it; alpha 1 shows it.
        if (driver_standings_info.numTexture == null)
        {
            m_num_texture.color = new Color(255, 255, 255, 0);
        }
        else
        {
            m_num_texture.color = new Color(255, 255, 255, 1);
        }

        var gs = DORNEMEX.GameState.GSProxy.gameState;
        var season = gs.GetSeasonProgress();
        m_num_texture.sprite = driver_standings_info.numTexture;

        m_driver_text.text = driver_standings_info.driver;
        m_wins.text = driver_standings_info.wins != 0 ? driver_standings_info.wins.ToString() : "";
        m_championship_points.text = driver_standings_info.championshipPoints != 0 ? driver_standings_info.championshipPoints.ToString() : "";
        // The highlight bar is always hidden here, so SetSelected must be called after UpdateRow
        // to show it again for the selected row.
        m_highlight_bar.gameObject.SetActive(false);
    }

    public void SetSelected(bool selected)
    {
        set_selected(selected);
    }

    private void set_selected(bool selected)
    {
        m_selected = selected;
        // The wins text is reactivated on every selection change, whether selected or not.
        m_wins.gameObject.SetActive(true);
        m_highlight_bar.gameObject.SetActive(m_selected);
        if (m_selected)
        {
            update_appearance(MachStyleSupplier.ingameOverlaysLeaderboardTextSelected);
        }
        else
        {
            update_appearance(MachStyleSupplier.ingameOverlaysLeaderboardTextDeselected);
        }
    }

    /// <summary>
    /// Applies one style colour to all four text fields; the number image and the highlight bar
    /// keep their own colours.
    /// </summary>
    private void update_appearance(Color text_color)
    {
        m_position.color = text_color;
        m_driver_text.color = text_color;
        m_wins.color = text_color;
        m_championship_points.color = text_color;
    }

    public bool GetSelected()
    {
        return m_selected;
    }

    /// <summary>
    /// Does nothing when no handler has been assigned.
    /// </summary>
    public void NotifyStartCountPoints()
    {
        if (m_StartCountSeasonStandingsPointsHandler != null)
        {
            m_StartCountSeasonStandingsPointsHandler();
        }
    }

    public void NotifyStartSlideIntoStandings()
    {
        if (m_StartSlideSelectedIntoStandingsHandler != null)
        {
            m_StartSlideSelectedIntoStandingsHandler();
        }
    }
}
