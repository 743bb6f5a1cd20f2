namespace DORNEMEX.CarManager
{
  /// <summary>
  /// Slots of CarData.extra_buffers: one damage buffer per CarLOD, in the same order, so a CarLOD
  /// cast to int indexes its buffer. COUNT equals the number of slots.
  /// </summary>
  public enum CarBuffer
  {
    DAMAGE_LOD0,
    DAMAGE_LOD1,
    DAMAGE_LOD2,
    DAMAGE_SHADOW,

    COUNT
  };
}
