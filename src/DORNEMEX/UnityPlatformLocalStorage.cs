/*
 * Supplies storage locators rooted at Unity's temporary cache path for TEMP and at its persistent
 * data path for PERSISTENT. A new locator is built on each request, and any other type gets null.
 */
using UnityEngine;

namespace DORNEMEX
{
  public class UnityPlatformLocalStorage : IPlatformLocalStorage
  {
    class TempStorage : BaseLocalStorageLocator
    {
      protected override string make_root_path()
      {
        return Application.temporaryCachePath;
      }
    }

    class PersistentStorage : BaseLocalStorageLocator
    {
      protected override string make_root_path()
      {
        return Application.persistentDataPath;
      }
    }

    LocalStorageLocator IPlatformLocalStorage.
      GetLocator( LocalStorageType type )
    {
      switch (type)
      {
        case LocalStorageType.TEMP:       return new TempStorage();
        case LocalStorageType.PERSISTENT: return new PersistentStorage();
      }
      return null;
    }
  }
}
