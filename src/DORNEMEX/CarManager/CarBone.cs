namespace DORNEMEX.CarManager
{
  /// <summary>
  /// Backed by byte. The order is the bone index order, and COUNT is the number of bones.
  /// </summary>
  public enum CarBone : byte
  {
    /// <summary>
    /// The actual driving component of the car.
    /// Make note, after contact with the world, this changes based on engine speed, which
    ///  is tied to wheel rotation, so don't rely on this entirely.
    /// </summary>
    ROOT,

    /// <summary>
    /// The front wheels have steering and suspension entries, while the rear wheels have only
    /// spring entries.
    /// </summary>
    DRIVESHAFT,

    /// <summary>
    /// the rear axle
    /// </summary>
    REAR_AXLE,

    /// <summary>
    /// Front Left wheel component named SM_Susp_Steering_FL
    /// </summary>
    LF_STEERING,

    /// <summary>
    /// Front Left wheel component named SM_Susp_FL
    /// </summary>
    LF_SUSP_ANCHOR,

    /// <summary>
    /// Front Left wheel component named C_Suspension_Spring_Locator_FL
    /// </summary>
    LF_SUSP_END,

    /// <summary>
    /// Front Left wheel component named SM_Susp_Spring_FL
    /// </summary>
    LF_SPRING_ANCHOR,

    /// <summary>
    /// Front Left wheel component named C_Suspension_Spring_Mount_FL
    /// </summary>
    LF_SPRING_END,

    /// <summary>
    /// Front Right wheel component named SM_Susp_Steering_FR
    /// </summary>
    RF_STEERING,

    /// <summary>
    /// Front Right wheel component named SM_Susp_FR
    /// </summary>
    RF_SUSP_ANCHOR,

    /// <summary>
    /// Front Right wheel component named C_Suspension_Spring_Locator_FR
    /// </summary>
    RF_SUSP_END,

    /// <summary>
    /// Front Right wheel component named SM_Susp_Spring_FR
    /// </summary>
    RF_SPRING_ANCHOR,

    /// <summary>
    /// Front Right wheel component named C_Suspension_Spring_Mount_FR
    /// </summary>
    RF_SPRING_END,

    /// <summary>
    /// Rear Left wheel component named SM_Susp_Spring_BL
    /// </summary>
    LR_SPRING_ANCHOR,

    /// <summary>
    /// Rear Left wheel component named C_Suspension_Spring_Mount_BL
    /// </summary>
    LR_SPRING_END,

    /// <summary>
    /// Rear Left wheel component named C_Suspension_Spring_Locator_BL
    /// </summary>
    LR_SPRING_LOCATOR,

    /// <summary>
    /// Rear Right wheel component named SM_Susp_Spring_BR
    /// </summary>
    RR_SPRING_ANCHOR,

    /// <summary>
    /// Rear Right wheel component named C_Suspension_Spring_Mount_BR
    /// </summary>
    RR_SPRING_END,

    /// <summary>
    /// Rear Right wheel component named C_Suspension_Spring_Locator_BR
    /// </summary>
    RR_SPRING_LOCATOR,

    /// <summary>
    /// COUNT equals the number of real bones and can size per-bone arrays. Add new bones before it.
    /// </summary>
    COUNT
  }
}
