/*
 * One master-map entry tying a persona id to its league and to the bundle and asset names of its
 * headshot, team logo and car number sprites. PersonaAssetWarehouse.Setup groups these entries by
 * league.
 */
using System;
using UnityEngine;

[Serializable]
public class PersonaAssetWarehouseInfo
{
    [SerializeField] PersonaId m_id;
    [SerializeField] LeagueId m_league;
    [SerializeField] string m_bundle_name;
    [SerializeField] string m_headshot_name;
    [SerializeField] string m_team_logo_name;
    [SerializeField] string m_car_number_name;

    public PersonaId id { get { return m_id; } }
    /// <summary>
    /// A null league becomes LeagueId.Invalid, so Setup never uses null as a dictionary key.
    /// </summary>
    public LeagueId league { get { return m_league ?? LeagueId.Invalid; } }
    public string bundleName { get { return m_bundle_name; } }
    public string headshotName { get { return m_headshot_name; } }
    public string teamLogoName { get { return m_team_logo_name; } }
    public string carNumberName { get { return m_car_number_name; } }
}
