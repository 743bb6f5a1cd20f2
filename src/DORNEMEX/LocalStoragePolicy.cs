/*
 * Maps each storage type to its cache size limit in megabytes: 256 for TEMP, 256 minus 10 reserved
 * (246) for PERSISTENT, and 0 for any other type.
 */
namespace DORNEMEX
{
  public static class LocalStoragePolicy
  {
    // completely arbitrary size limits right now.
    private const int MAX_TEMP_CACHE_SIZE       = 256; // megabytes
    private const int MAX_PERSISTENT_SIZE       = 256; // megabytes
    private const int RESERVED_FROM_PERSISTENT_CACHE = 10; // megabytes

    public static int GetMaxLocalStorageCacheSize( LocalStorageType type )
    {
      switch ( type )
      {
        case LocalStorageType.TEMP: return MAX_TEMP_CACHE_SIZE;
        case LocalStorageType.PERSISTENT: return (MAX_PERSISTENT_SIZE - RESERVED_FROM_PERSISTENT_CACHE);
        default: break;
      }

      return 0;
    }
  }
}
