using UnityEngine;

/// <summary>
/// A loaded car look: the textures, colours, number and name that ICarAppearance hands out.
/// </summary>
public class CarAppearance : ICarAppearance
{
    public CarAppearanceId id { get; set; }
    public ChassisId chassis { get; set; }
    public ManufacturerId manufacturer { get; set; }
    public Texture warWagonPrimary { get; set; }
    public Texture warWagonLogo { get; set; }
    public Texture uniform { get; set; }
    public Texture helmet { get; set; }
    public Texture paintjob { get; set; }
    public Texture matmap { get; set; }
    public Texture combinedmap { get; set; }
    public Texture normalmap { get; set; }
    public Color spoilerColor { get; set; }
    public string displayName { get; set; }
    public string carNumber { get; set; }
    public Sprite car_number_sprite { get; set; }
}
