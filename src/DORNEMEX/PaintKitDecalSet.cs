/*
 * Serializable inspector data for car paint-kit editing: camera framings for the car, text panels
 * for car numbers, decal slots with their panel style variants, and a scene component that gathers
 * these for one manufacturer and chassis.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TMPro;
using DORNEMEX.GameState;
using DORNEMEX.Types;
using DORNEMEX.Utility;

namespace DORNEMEX
{
/// <summary>
/// Car rotation, camera position and camera rotation for one editing view.
/// </summary>
[Serializable]
public class CarCameraPositionInfo
{
    public float car_rotation;
    public Vector3 cam_position;
    public Vector3 cam_rotation;
}

/// <summary>
/// Named group of TextMeshPro panels, split into the general, forward, backward and black variants.
/// </summary>
[Serializable]
public class NumberPanelSet
{
    [SerializeField] public string name;
    [SerializeField] public TextMeshPro[] tmpros;
    [SerializeField] public TextMeshPro[] forward_tmpros;
    [SerializeField] public TextMeshPro[] backward_tmpros;
    [SerializeField] public TextMeshPro[] black_tmpros;
}

/// <summary>
/// Pairs a DECAL_STYLE with the panel object that shows it.
/// </summary>
[Serializable]
public class DecalPanelStyle
{
    public DECAL_STYLE style;
    public GameObject panel;
}

[Serializable]
public class DecalPanelsInfo
{
    public DecalPanelStyle[] panel_styles;
}

[Serializable]
public class DecalSlotInfo
{
    public string name;
    public Material square_material;
    public Material wide_material;
    public CarCameraPositionInfo cam_pos;
    public DecalPanelsInfo[] panel_infos;
    public bool hide_for_career = false; //Sometimes we reference tons of textures. For memory purpose, we forcibly don't report there there, since we don't use them
}

/// <summary>
/// Scene component collecting one car's decal slots, number panels and camera framings, set up in
/// the inspector.
/// </summary>
class PaintKitDecalSet : MonoBehaviour
{
    [Header("Make and Model")]
    [SerializeField] public ManufacturerIdAsset m_manufacturer;
    [SerializeField] private ChassisIdAsset m_chassis;
    [Header("Main Camera X rotation")]
    [SerializeField] public float m_rotater_value_x;
    [Header("Decals")]
    [SerializeField] public TextureSwapper m_decal_texture_swapper;
    [SerializeField] public DecalSlotInfo[] m_decals;
    [Header("Car Number")]
    [SerializeField] public Material m_number_sprite;
    [SerializeField] public NumberPanelSet[] m_number_panel_sets;
    [SerializeField] public CarCameraPositionInfo m_number_cam_pos;

    [Header("Tire")]
    [SerializeField] public CarCameraPositionInfo m_tire_cam_pos;

    /// <summary>
    /// Unity's object truth test makes this null when the chassis asset is unassigned or destroyed,
    /// rather than throwing.
    /// </summary>
    public ChassisId chassis { get { return m_chassis ? m_chassis.id : null; } }
    /// <summary>
    /// Returns null when no manufacturer asset is assigned, in the same way as chassis.
    /// </summary>
    public ManufacturerId manufacturer { get { return m_manufacturer ? m_manufacturer.id : null; } }
}
}
