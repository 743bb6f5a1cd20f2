/*
 * Unity component holding inspector references for one decal set: manufacturer and league assets,
 * sprite renderers for secondary rectangles (some as left/right pairs), and number sprites. It has
 * no behaviour of its own.
 */
using UnityEngine;

class DecalSet : MonoBehaviour {
	[SerializeField]
	public ManufacturerIdAsset m_manufacturer;

	[SerializeField]
	public LeagueIdAsset m_league;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_1;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_2;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_3l;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_3r;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_4l;

	[SerializeField]
	public SpriteRenderer m_secondary_rect_4r;

	[SerializeField]
	public SpriteRenderer[] m_number_sprites;
}
