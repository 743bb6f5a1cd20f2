using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

[RequireComponent(typeof(Graphic))]
public class VSShowUnofficialLeague : MonoBehaviour
{
    void Awake()
    {
        // get graphics component
        Graphic graphics = transform.GetComponent<Graphic>();

        // this property changes based on if it's enabled or not.
        bool isOfficialLeague = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().isOfficialLeague;

        // Inverse of VSShowOfficialLeague, so of a paired set exactly one shows, fixed at Awake.
        graphics.enabled = !isOfficialLeague;
    }

}
