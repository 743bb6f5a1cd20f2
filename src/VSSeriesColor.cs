/*
 * At Awake, tints the sibling Graphic with the current league's color, read once from the league
 * manager singleton; this component does not update the color later.
 */
using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

[RequireComponent(typeof(Graphic))]
public class VSSeriesColor : MonoBehaviour
{
    void Awake()
    {
        // get graphics component
        Graphic graphics = transform.GetComponent<Graphic>();

        var leagueInfo = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo();
        
        graphics.color = leagueInfo.leagueColor;
    }

}
