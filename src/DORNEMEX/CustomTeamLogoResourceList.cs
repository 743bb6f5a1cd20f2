/*
 * Designer-created asset holding custom team logos keyed by CustomTeamLogoId; all of its behaviour
 * comes from IdResourceList.
 */
using UnityEngine;

namespace DORNEMEX
{
    [System.Serializable]
    [CreateAssetMenu(fileName = "New Custom Team Logo List.asset", menuName = "DORNEMEX/Career/Custom Team Logo List")]
    public class CustomTeamLogoResourceList : IdResourceList<CustomTeamLogo, ICustomTeamLogo, CustomTeamLogoId> {}
}
