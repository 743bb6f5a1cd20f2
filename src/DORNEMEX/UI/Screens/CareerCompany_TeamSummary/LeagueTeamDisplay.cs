/*
 * Shows one league tile on the team summary: the league logo and its star count, a grayscale,
 * half-transparent look when the league is not owned, and a background and ribbon when it is
 * active.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX.UI.Elements;
using DORNEMEX.GameState;
using DORNEMEX.Utility;
using DORNEMEX.Types;

namespace DORNEMEX.UI.Screens.CareerCompany_TeamSummary
{
	public class LeagueTeamDisplay : MonoBehaviour
	{
		[SerializeField] private GameObject m_background;
		[SerializeField] private GameObject m_active_ribbon;
		[SerializeField] private UnityEngine.UI.Image m_league_logo;
		[SerializeField] private CanvasGroup m_league_canvas_group;
		[SerializeField] private OrderedImageDisplay m_stars;

		public void SetData(Sprite league_logo, int total_stars, bool owned, bool is_active)
		{
			m_league_logo.sprite = league_logo;

			m_stars.SetData(total_stars);

			// A null material makes the logo use the default UI material when the league is owned.
			m_league_logo.material = owned ? null : MachStyleSupplier.grayscaleUIMaterial;

			m_league_canvas_group.alpha = owned ? 1f : 0.5f;

			m_background.SetActive(is_active);
			m_active_ribbon.SetActive(is_active);
		}
	}
}
