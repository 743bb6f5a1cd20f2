/*
 * At Awake, sets the sibling Image's sprite to the current league's logo, read once from the
 * league manager singleton.
 */
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

[RequireComponent(typeof(Image))]
public class VSSeriesLogoImage : MonoBehaviour
{
    void Awake()
    {
        // get graphics component
        Image images = transform.GetComponent<Image>();

        var leagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();

        images.sprite = leagueInfo.logo;
    }
}
