namespace DORNEMEX
{
  public class PlatformType
  {
    public enum Platform
    {
      WINDOWS,
      STEAM,
      XBOXONE,
      PS4
    };

    public readonly Platform platform;

    /// <summary>
    /// Returns true if game is running on a PC
    /// </summary>
    public bool isPC { get { return (platform == Platform.WINDOWS) || (platform == Platform.STEAM); } }

    /// <summary>
    /// The base type is never enhanced. Subclasses can override this, and the vsync policies use it
    /// to choose the sync count.
    /// </summary>
    public virtual bool isEnhanced { get { return false; } }

    public PlatformType ( Platform p )
    {
      platform = p;
    }
  }
}
