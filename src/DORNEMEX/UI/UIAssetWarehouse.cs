/*
 * Holds fallback sprites set in the inspector: a default driver headshot, a generic custom team
 * logo and a generic car number icon. Static getters read them from the singleton Instance.
 */
using UnityEngine;
using DORNEMEX.Types;

namespace DORNEMEX.UI
{
public class UIAssetWarehouse : MonoSingleton<UIAssetWarehouse>
{
	// MEMBERS
	[SerializeField] Sprite defaultDriverHeadShot;
	[SerializeField] Sprite genericCustomTeamLogo;
	[SerializeField] Sprite genericCarNumberIcon;


	// METHODS
	public static Sprite GetCustomHeadshot()
	{
		return Instance.defaultDriverHeadShot;
	}

	public static Sprite GetCustomTeamLogo()
	{
		return Instance.genericCustomTeamLogo;
	}

	public static Sprite GetGenericCarNumberIcon()
	{
		return Instance.genericCarNumberIcon;
	}

}
} // End namespace
