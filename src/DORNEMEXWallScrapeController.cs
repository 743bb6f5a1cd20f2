using UnityEngine;

/// <summary>
/// Created per car by DORNEMEXWallScrapeClient and parented next to that car.
/// </summary>
public class DORNEMEXWallScrapeController : MonoBehaviour
{
	public Material m_skid_mat;

	public void NotifyWallScrape(Vector3 p, Vector3 n)
	{
	}
}
