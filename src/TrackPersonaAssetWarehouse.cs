using DORNEMEX.Types;
using UnityEngine;

/// <summary>
/// Unity singleton with default assets that can be used for inspection
/// when the server is disconnected in editor/dev builds.
/// </summary>
public class TrackPersonaAssetWarehouse : MonoSingleton<TrackPersonaAssetWarehouse>
{
    /// <summary>
    /// These are assigned in the Inspector; an unassigned slot makes the matching getter return
    /// null.
    /// </summary>
    [SerializeField] private Sprite m_standin_persona_headshot;
    [SerializeField] private Sprite m_standin_person_team_logo;
    [SerializeField] private Sprite m_standin_persona_car_number;

    /// <summary>
    /// Each getter reads through Instance, so calls depend on the MonoSingleton having an instance.
    /// </summary>
    public static Sprite GetPersonaHeadshot()
    {
        return Instance.m_standin_persona_headshot;
    }

    public static Sprite GetPersonaTeamLogo()
    {
        return Instance.m_standin_person_team_logo;
    }

    public static Sprite GetPersonaCarNumber()
    {
        return Instance.m_standin_persona_car_number;
    }
}
