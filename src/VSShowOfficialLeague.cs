using DORNEMEX.Types;
using UnityEngine;
using UnityEngine.UI;
using DORNEMEX;

[RequireComponent(typeof(Graphic))]
public class VSShowOfficialLeague : MonoBehaviour
{
    void Awake()
    {
        // get graphics component
        Graphic graphics = transform.GetComponent<Graphic>();

        // this property changes based on if it's enabled or not.
        bool isOfficialLeague = InterfaceSingleton<LeagueManager, ILeagueManager>.Instance.GetCurrentLeagueInfo().isOfficialLeague;

        // Only the Graphic is toggled and the GameObject stays active. This is decided once in
        // Awake.
        graphics.enabled = isOfficialLeague;
    }

}
