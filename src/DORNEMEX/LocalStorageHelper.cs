/*
 * Stores byte blobs as files under a "_cache" folder inside the platform's temp or persistent
 * storage directory. When a write fails for lack of space, cached files are deleted oldest-first
 * and the write is retried. After each save, the cache is trimmed oldest-first to
 * LocalStoragePolicy's megabyte limit. Reads return null on any failure. AsyncIO runs one read or
 * write at a time on a worker thread and hands the result back through a coroutine that polls
 * every frame.
 */
using System;
using System.Collections;
using System.IO;
using System.Threading;

using DORNEMEX.Utility.Coroutines;

namespace DORNEMEX
{
  public static class LocalStorageHelper
  {
    private static bool not_enough_space_is_available( Exception ex )
    {
      const int ERROR_NOT_ENOUGH_SPACE = -2147024857;
      const int ERROR_DISK_FULL = -2147024784;

      return ( ex.HResult == ERROR_NOT_ENOUGH_SPACE ||
               ex.HResult == ERROR_DISK_FULL );
    }

    private static FileInfo[] get_all_fileinfos_recursively( string dir )
    {
      return new DirectoryInfo( dir ).GetFiles( "*", SearchOption.AllDirectories );
    }

    private static FileInfo[] get_all_fileinfos_recursively_sorted_ascending_by_modify_time( string dir )
    {
      FileInfo[] files = get_all_fileinfos_recursively( dir );

      // Sorting ascending by last write time puts the oldest file at index 0, which is the order
      // in which both the space-recovery loop and the size cull delete files.
      Array.Sort( files, ( FileInfo a, FileInfo b ) =>
      {
        return DateTime.Compare( a.LastWriteTime, b.LastWriteTime );
      } );

      return files;
    }

    private static long get_size_of_files( FileInfo[] files )
    {
      long total_size = 0;
      for ( int i = 0; i < files.Length; ++i )
      {
        total_size += files[ i ].Length;
      }
      return total_size;
    }

    private static string get_cache_dir( LocalStorageType st )
    {
      const string CACHE_DIR_NAME = "_cache";

      string store_dir = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator( st ).GetDir();
      string cache_dir = Path.Combine( store_dir, CACHE_DIR_NAME );
      // The folder is created on every lookup, including reads, so the directory scans below never
      // run on a missing folder.
      Directory.CreateDirectory( cache_dir );

      return cache_dir;
    }

    private static string get_full_cache_path( string filename, LocalStorageType st, bool create_dir )
    {
      string cache_dir = get_cache_dir( st );
      string full_path = Path.Combine( cache_dir, filename );
      if ( create_dir == true )
      {
        Directory.CreateDirectory( Path.GetDirectoryName( full_path ) );
      }

      return full_path;
    }

    /// <summary>
    /// Deletes one more of the oldest cached files after each out-of-space IOException, then
    /// retries the write. With three cached files, if the first write fails, index 0 is deleted,
    /// the second write succeeds and true is returned. If all cached files are deleted and writes
    /// still fail, the loop ends with no further attempt and returns false. With an empty cache,
    /// the out-of-space error is rethrown. Other IOExceptions are rethrown.
    /// </summary>
    private static bool push_to_cache( string full_path, string cache_root, byte[] bytes )
    {
      FileInfo[] all_files = get_all_fileinfos_recursively_sorted_ascending_by_modify_time( cache_root );
      int num_files = all_files.Length;

      bool success = true;
      int file_idx = 0;
      do
      {
        success = true;
        try
        {
          File.WriteAllBytes( full_path, bytes );
        }
        catch ( IOException ex )
        {
          if ( not_enough_space_is_available( ex ) )
          {
            if ( file_idx < num_files )
            {
              File.Delete( all_files[ file_idx ].FullName );
            }
            else
            {
              throw;
            }

            success = false;
          }
          else
          {
            throw;
          }
        }
        file_idx++;
      } while ( ( file_idx < num_files ) && ( success == false ) );

      return success;
    }

    private static byte[] pull_from_cache( string full_path )
    {
      try
      {
        byte[] bytes = File.ReadAllBytes( full_path );
        return bytes;
      }
      catch ( Exception )
      {
        // Any failure, including a missing file, gives null, so callers cannot tell a missing file
        // from a read error.
        return null;
      }
    }

    /// <summary>
    /// The limit arrives in megabytes and is widened to long before the multiplication, so 246
    /// becomes 257,949,696 bytes. The oldest files are deleted until the running total is at or
    /// under the limit, so a limit of 0 empties the cache.
    /// </summary>
    private static void cull_cache_to_size( LocalStorageType st, int max_size )
    {
      // convert MB -> bytes
      long max_size_bytes = (long)max_size * 1024 * 1024;

      string cache_root = get_cache_dir( st );
      FileInfo[] all_files = get_all_fileinfos_recursively_sorted_ascending_by_modify_time( cache_root );
      long total_size = get_size_of_files( all_files );

      // starting with oldest files, delete until we are under our size limit
      for ( int i = 0; i < all_files.Length && total_size > max_size_bytes; ++i )
      {
        FileInfo fi = all_files[ i ];
        long file_size = fi.Length;

        File.Delete( fi.FullName );

        total_size -= file_size;
      }
    }

    public static bool SaveToCache( string filename, byte[] bytes, LocalStorageType st )
    {
      bool file_created = false;
      string cache_root = get_cache_dir( st );
      string full_path = get_full_cache_path( filename, st, true );

      try
      {
        file_created = push_to_cache( full_path, cache_root, bytes );
      }
      catch ( Exception )
      {
        // Any exception returns false and skips the cull.
        return false;
      }

      int max_size = LocalStoragePolicy.GetMaxLocalStorageCacheSize( st );
      cull_cache_to_size( st, max_size );

      return file_created;
    }

    public static byte[] ReadFromCache( string filename, LocalStorageType st )
    {
      string full_path = get_full_cache_path( filename, st, false );

      return pull_from_cache( full_path );
    }

    public static bool DoesFileExistInCache( string filename, LocalStorageType st )
    {
      string full_path = get_full_cache_path( filename, st, false );
      return File.Exists( full_path );
    }

    #region async
    /// <summary>
    /// Each instance handles one operation at a time. Read or Write throws
    /// InvalidOperationException while the worker thread is alive or its callback has not yet run.
    /// The invoker coroutine is started lazily and clears itself once idle.
    /// </summary>
    public class AsyncIO
    {
      private const LocalStorageType DEFAULT_STORAGE = LocalStorageType.PERSISTENT;

      private Action m_callback = null;
      private DORNEMEXCoroutine<DORNEMEXCoroutineNoReturnVal> m_callback_invoker_crt = null;
      private Thread m_thread = null;

      private const string COROUTINE_NAME = "AsyncIO Callback Invoker";
      private const string THREAD_IN_USE_ERROR = "AsyncIO: this instance is already performing a read\\write operation!";

      #region public
      public void Read( string filename, Action<byte[]> callback, LocalStorageType st = DEFAULT_STORAGE )
      {
        if ( m_thread != null && ( m_thread.IsAlive == true || m_callback != null ) )
        {
          throw new InvalidOperationException( THREAD_IN_USE_ERROR );
        }
        if ( m_callback_invoker_crt == null )
        {
          m_callback_invoker_crt = DORNEMEXCoroutine.Start( COROUTINE_NAME, callback_invoker() );
        }

        // The full path is resolved, and its folders are created, on the calling thread before the
        // worker starts.
        filename = LocalStorageHelper.get_full_cache_path( filename, st, true );

        m_thread = new Thread( () =>
          {
            byte[] data = LocalStorageHelper.pull_from_cache( filename );
            // The worker only stores the callback. The invoker coroutine runs it, so the caller's
            // callback is never invoked from this thread.
            m_callback = () => { callback( data ); };
          } );

        m_thread.Start();
      }

      public void Write( string filename, byte[] data, Action<bool> callback, LocalStorageType st = DEFAULT_STORAGE )
      {
        if ( m_thread != null && ( m_thread.IsAlive == true || m_callback != null ) )
        {
          throw new InvalidOperationException( THREAD_IN_USE_ERROR );
        }
        if ( m_callback_invoker_crt == null )
        {
          m_callback_invoker_crt = DORNEMEXCoroutine.Start( COROUTINE_NAME, callback_invoker() );
        }

        string cache_root = LocalStorageHelper.get_cache_dir( st );
        filename = LocalStorageHelper.get_full_cache_path( filename, st, true );
        
        m_thread = new Thread( () =>
        {
          bool success;
          try
          {
            success = LocalStorageHelper.push_to_cache( filename, cache_root, data );
          }
          catch ( Exception )
          {
            // Every exception becomes false, so the callback always receives a result.
            success = false;
          }
          m_callback = () => {
            callback( success );
            // The cull runs after the callback, whether or not the write succeeded.
            LocalStorageHelper.cull_cache_to_size( st, LocalStoragePolicy.GetMaxLocalStorageCacheSize( st ) );
          };
        } );

        m_thread.Start();
      }
      #endregion
      #region internal
      private IEnumerator callback_invoker()
      {
        do
        {
          // Yielding before the first check ensures that m_thread, which is assigned after this
          // routine is started, is set by the time it is read.
          yield return null;

          if ( m_callback != null )
          {
            Action pending = m_callback;
            // Clearing the callback before invoking it lets that callback start another Read or
            // Write on this instance once the old thread has exited. The loop then keeps polling
            // the new thread.
            m_callback = null;
            pending();
          }

        } while ( m_thread.IsAlive == true || m_callback != null );

        m_thread = null;
        m_callback_invoker_crt = null;
      }
      #endregion
    }
    #endregion
  }
}
