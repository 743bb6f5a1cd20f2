using System;
using UnityEngine;

/// <summary>
/// A team logo the player can choose, with the team name that goes with it.
/// </summary>
[Serializable]
[CreateAssetMenu(fileName = "New Custom Team Logo.asset", menuName = "DORNEMEX/Career/Custom Team Logo")]
public class CustomTeamLogo : ScriptableObject, ICustomTeamLogo
{
    [SerializeField] CustomTeamLogoIdAsset _id_asset;
    [SerializeField] string _team_name;
    [SerializeField] Sprite _sprite;

    public CustomTeamLogoId id { get { return _id_asset.id; } }
    public string teamName { get { return _team_name; } }
    public Sprite sprite { get { return _sprite; } }
}
