using System;
using UnityEngine;

/// <summary>
/// Where a car look's assets are: the bundle and the names of each texture in it, with the car's
/// chassis, make, number and colours.
/// </summary>
[Serializable]
public class CarAppearanceLoaderInfo
{
    public CarAppearanceId id;
    public string displayName;
    public ChassisId chassis;
    public ManufacturerId manufacturer;
    public string carNumber;
    public Color spoilerColor;
    public string bundleName;
    public string warWagonPrimary;
    public string warWagonLogo;
    public string pitCrewUniform;
    public string pitCrewUniformSmall;
    public string helmetName;
    public string helmetSmallName;
    public string paintjobName;
    public string matmapName;
    public string combinedmapName;
    public string normalmapName;
    public string carNumberSprite;
}
