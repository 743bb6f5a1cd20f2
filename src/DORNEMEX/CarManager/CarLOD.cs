namespace DORNEMEX.CarManager
{
  /// <summary>
  /// The values are indices: LOD0 to LOD2 are the mesh detail levels and SHADOW follows them. MAX
  /// equals the count.
  /// </summary>
  public enum CarLOD
  {
    /// <summary>
    /// WARNING: This is zero indexed.
    /// </summary>
    LOD0,
    LOD1,
    LOD2,
    /// <summary>
    /// LOD index for car shadow.
    /// </summary>
    SHADOW,

    /// <summary>
    /// MAX is 4, the number of LOD slots including SHADOW.
    /// </summary>
    MAX
  };
}
