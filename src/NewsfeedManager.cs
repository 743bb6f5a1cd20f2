/*
 * Keeps the list of news items from a web service, backed by a file cache in temp storage so items
 * can be shown before the network answers. load_news_items runs at construction and again from
 * StartUpdateProcess. It reads the cache, keeping only items whose stored MD5 still matches, then
 * asks the service for the current id/version list. It drops cached items that are no longer
 * current, fetches the missing ones, sorts by Order, rewrites the cache and only then publishes
 * the new list. Post-race analytics records are also queued here, at most ten, and sent in one
 * bulk request by FlushPendingAnalytics.
 */
using System;
using System.IO;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using UnityEngine;
using DORNEMEX;
using DORNEMEX.Types;
using DORNEMEX.Utility.Coroutines;
using Newtonsoft.Json;
using WebAPI.Responses;
using WebAPI;

#region newsfeed cache stuff

[System.Serializable]
class NewsfeedCacheData
{
    public class MD5HashCalculator
    {
        /// <summary>
        /// Serializes the object to JSON with Json.NET into memory and hashes those bytes with MD5;
        /// any exception gives null. ToArray still works after the writers have closed the
        /// MemoryStream.
        /// </summary>
        public static byte[] CalcHash(object o)
        {
            MemoryStream ms = new MemoryStream();

            try
            {
                using(StreamWriter sw = new StreamWriter(ms))
                {
                    using(JsonTextWriter writer = new JsonTextWriter(sw))
                    {
                        var ser = new JsonSerializer();
                        ser.Serialize(writer, o);
                    }  
                }

                return new MD5CryptoServiceProvider().ComputeHash(ms.ToArray());
            } 
            catch(Exception)
            {
                ms.Close();
                return null;
            }
        }
    }


    [System.Serializable]
    class CachedNewsfeedItem
    {
        public NewsItem   item;
        public byte[]     item_hash;
    }


    /// <summary>
    /// Marked JsonProperty so Json.NET writes and reads this private field.
    /// </summary>
    [JsonProperty]
    CachedNewsfeedItem[] item;


    /// <summary>
    /// A null on either side counts as unequal, so an item whose hash could not be computed is
    /// never accepted, even when both hashes are null.
    /// </summary>
    static bool are_byte_arrays_equal(byte[] a, byte[] b)
    {
        if(a == null || b == null)
            return false;
        if(a.Length != b.Length)
            return false;
        for(int i = 0; i < a.Length; ++i)
        {
            if(a[i] != b[i])
                return false;
        }

        return true;
    }

    /// <summary>
    /// Hashing yields once per item to spread the work across frames, and the whole file is written
    /// at the end. Disposing the StreamWriter also closes dst. Write errors are swallowed, which
    /// can leave a partly written file.
    /// </summary>
    public static IEnumerator Serialize(Stream dst, List<NewsItem> l)
    {
        NewsfeedCacheData cd = new NewsfeedCacheData();
        cd.item = new CachedNewsfeedItem[l.Count];
        for(int i = 0; i < l.Count; ++i)
        {
            var item = l[i];

            cd.item[i] = new CachedNewsfeedItem();
            cd.item[i].item = item;
            cd.item[i].item_hash = MD5HashCalculator.CalcHash(item);

            yield return null;
        }

        var format = new JsonSerializer();

        try
        {
            using(StreamWriter sw = new StreamWriter(dst))
            {
                using(JsonTextWriter writer = new JsonTextWriter(sw))
                {
                    format.Serialize(writer, cd);
                }
            }
        }
        catch(Exception)
        {
            // none of this is considered fatal, so just bail if something goes wrong.
        }
    }

    /// <summary>
    /// Yields null once per item, then the filtered list as its last value. A parse error or a
    /// missing item array ends without yielding any list, while an empty array yields an empty
    /// list.
    /// </summary>
    public static IEnumerator<List<NewsItem>> Deserialize(Stream src)
    {
        var format = new JsonSerializer();

        NewsfeedCacheData cd;

        try
        {
            using(StreamReader sr = new StreamReader(src))
            {
                using(JsonTextReader reader = new JsonTextReader(sr))
                {
                    cd = format.Deserialize<NewsfeedCacheData>(reader);
                }
            }
        }
        catch(Exception)
        {
            yield break;
        }

        if(cd == null || cd.item == null)
            yield break;

        var dst = new List<NewsItem>();

        for(int i = 0; i < cd.item.Length; ++i)
        {
            yield return null;

            var citem = cd.item[i];

            if(citem == null)
                continue;

            var hash = MD5HashCalculator.CalcHash(citem.item);

            // An item whose recomputed hash differs from the stored one is dropped silently rather
            // than failing the whole load.
            if(!are_byte_arrays_equal(hash, citem.item_hash))
                continue;

            dst.Add(citem.item);
        }

        yield return dst;
    }
}

#endregion

// main newsfeed manager class.  takes all the items and organizes them.
class NewsfeedManager : BaseSingleton<NewsfeedManager>
{
    enum LoadDuration
    {
        AsFastAsPossible,
        TakeALongTime
    }

    /// <summary>
    /// Always false, and log ignores its arguments, so every log call below writes nothing.
    /// </summary>
    static bool VERBOSE()
    {
        return false;
    }

    static void log(string format, params object[] args)
    {
        VERBOSE();
    }

    // this is set when we get news items from the webservice.
    static bool g_is_store_enabled;

    IWWWService                     m_web;
    /// <summary>
    /// Replaced wholesale only when a load finishes, so Items() keeps returning the previous list
    /// while an update runs.
    /// </summary>
    List<NewsItem>                  m_list;
    Queue<PostRaceAnalyticsData>   m_pending_analytics;
    bool                            m_is_updating;

    /// <summary>
    /// Returns an index only when both id and version match; the first entry with the same id
    /// decides. Example: remote [{7,2}] against a cached {7,1} returns -1.
    /// </summary>
    static int find_matching_item_in_list(NewsfeedItemVersion[] v, NewsItem item)
    {
        for (int i = 0; i < v.Length; ++i)
        {
            if (v[i].Id == item.Id)
            {
                if (v[i].Version != item.Version)
                    break;
                return i;
            }
        }
        return -1;
    }

    /// <summary>
    /// Null when no temp storage locator or no newsfeed subdirectory is available, and both callers
    /// then skip the cache.
    /// </summary>
    static string get_cache_filename()
    {
        var locator = PlatformProxy.platformFeatures.GetLocalStorage().GetLocator(LocalStorageType.TEMP);
        if (locator == null)
            return null;

        var feeds_dir = locator.GetSubdir("newsfeed");
        if (feeds_dir == null)
            return null;

        return Path.Combine(feeds_dir, "cache.dat");
    }

    /// <summary>
    /// FileMode.Create truncates an existing cache; if the file can't be opened the cache is simply
    /// not written.
    /// </summary>
    static IEnumerator save_to_cache(List<NewsItem> l)
    {
        string dst_file = get_cache_filename();
        if (dst_file == null)
            yield break;

        FileStream fs;

        try
        {
            fs = new FileStream(dst_file, FileMode.Create);
        }
        catch (System.Exception)
        {
            yield break;
        }

        yield return NewsfeedCacheData.Serialize(fs, l);

        fs.Dispose();
    }

    /// <summary>
    /// Yields the loaded list as its final value; a missing path or file yields none, and the
    /// caller then starts from an empty list.
    /// </summary>
    static IEnumerator load_from_cache()
    {
        string cache_file = get_cache_filename();
        if(cache_file == null)
            yield break;

        FileStream sr;

        try
        {
            sr = new FileStream(cache_file, FileMode.Open);
        } catch(Exception)
        {
            yield break;
        }

        var op = new DORNEMEX.Utility.Coroutines.ProductiveCoroutine<List<NewsItem>>(NewsfeedCacheData.Deserialize(sr));
        yield return op;

        sr.Dispose();
        
        if(!op.HasValue())
            yield break;

        var l = op.Value();

        log("newsfeed: load_from_cache: loaded {0} items", l.Count);
        for (int i = 0; i < l.Count; ++i)
        {
            var item = l[i];
            log("newsfeed[{0}]: {1}.{2}: {3}", i, item.Id, item.Version, item.Title);
        }

        yield return l;
    }

    /// <summary>
    /// Updates cur_items in place: it removes stale entries, adds fetched ones and sorts the
    /// result.
    /// </summary>
    static IEnumerator update_list(IWWWService ws, List<NewsItem> cur_items)
    {
        {
            var rl = new ProductiveCoroutine<IWWWResult>(ws.GetNewsfeedList());
            yield return rl;
            // If the list request fails, the function returns before touching cur_items, so the
            // cached items stay as they were.
            if (!rl.HasValue() || !(rl.Value().Data() is NewsfeedListResponse))
                yield break;

            var lr = (rl.Value().Data() as NewsfeedListResponse);
            if (lr == null)
                yield break;

            g_is_store_enabled = lr.is_store_enabled;

            if (lr.available_dlc_keys != null)
                DLCUnlockManager.Instance.SetAvailable(lr.available_dlc_keys);
            
            if (lr.version == null)
                lr.version = new NewsfeedItemVersion[] { };

            log("newsfeed: remote list contains {0} elements.", lr.version.Length);
            for (int i = 0; i < lr.version.Length; ++i)
            {
                log("lr.version[{0}]: {1}.{2}", i, lr.version[i].Id, lr.version[i].Version);
            }

            // Remote entries already cached get Version -1 so the fetch loop skips them, and
            // cached items missing from the remote list are removed. RemoveAt(i--) keeps the index
            // on the next element. Example: cache [A1, B1] with remote [A1, B2, C1] keeps A1,
            // drops B1 and fetches B2 and C1.
            for (int i = 0; i < cur_items.Count; ++i)
            {
                int idx = find_matching_item_in_list(lr.version, cur_items[i]);
                if (idx >= 0)
                {
                    log("newsfeed: item {0}.{1} already in cache.  Won't fetch", lr.version[idx].Id, lr.version[idx].Version);
                    lr.version[idx].Version = -1;
                    // don't bother updating it if we've already got it.
                }
                else
                {
                    log("newsfeed: cached item {0}.{1} is obsolete.", cur_items[i].Id, cur_items[i].Version);
                    cur_items.RemoveAt(i--);
                }
            }

            // retrieving items
            for (int i = 0; i < lr.version.Length; ++i)
            {
                NewsfeedItemVersion v = lr.version[i];
                if (v.Version < 0)
                    continue;

                var rn = new ProductiveCoroutine<IWWWResult>(ws.GetNewsfeedItem(v.Id));
                yield return rn;
                // A failed fetch is skipped; the item is then neither in the list nor in the
                // cache, so the next update requests it again.
                if (!rn.HasValue() || !(rn.Value().Data() is NewsfeedItemResponse))
                {
                    log("newsfeed: item {0}.{1} failed to retrieve.", v.Id, v.Version);
                    continue;
                }

                var reply = (rn.Value().Data() as NewsfeedItemResponse);
                cur_items.Add(reply.post);
                log("newsfeed: item {0}.{1} updated.", v.Id, v.Version);
            }
        }

        log("newsfeed: update_list complete: {0} items", cur_items.Count);

        // Sorts ascending by Order.
        cur_items.Sort((NewsItem a, NewsItem b) => a.Order - b.Order);

        for (int i = 0; i < cur_items.Count; ++i)
        {
            log("newsfeed[{0}]: {1}.{2}: {3}", i, cur_items[i].Id, cur_items[i].Version, cur_items[i].Title);
        }
    }

    // loads news items from network.  either as fast as it can (when starting) or deliberately slow (when user clicks Update)
    IEnumerator load_news_items(LoadDuration ld)
    {
        // Set at the start and cleared only at the end, which lets StartUpdateProcess refuse to
        // overlap loads.
        m_is_updating = true;

        float t0 = Time.time;

        // we /always/ load from the cache first.  the whole point is to prevent the newsfeed from being woefully out of date.
        // we then update from the network every time we run.
        var cache_loader = new ProductiveCoroutine<List<NewsItem>>(load_from_cache());
        yield return cache_loader;
        var l = cache_loader.HasValue() ? cache_loader.Value() : new List<NewsItem>();


        yield return update_list(m_web, l);
        yield return save_to_cache(l);

        // A deliberate update is padded to at least three seconds of Time.time. Example: a load
        // that takes 1.2 s then waits 1.8 s.
        if (ld == LoadDuration.TakeALongTime)
        {
            // make sure to wait for /3 seconds/.  because that is the recommended thing to do.
            float dt = Time.time - t0;
            if (dt < 3.0f)
            {
                // well that was fast
                yield return new WaitForSeconds(3.0f - dt);
            }
        }
        
        
        m_list = l;
        m_is_updating = false;
    }

    IEnumerator flush_pending_analytics()
    {
        if(m_pending_analytics.Count == 0)
            yield break;

        // The queue is copied and cleared before the request is sent, so records queued later go
        // into the next flush.
        var data = new BulkPostRaceAnalyticsData();

        data.races = m_pending_analytics.ToArray();
        m_pending_analytics.Clear();

        var r = m_web.SubmitPostRaceAnalytics(data);
        yield return r;
    }

    /// <summary>
    /// Starts the fast load right away, so Items() is empty until that load finishes.
    /// </summary>
    public NewsfeedManager(IWWWService websrv) : base(BaseSingleton<NewsfeedManager>.BaseSingletonFlags.NONE)
    {
        m_web = websrv;
        m_list = new List<NewsItem>();
        m_pending_analytics = new Queue<PostRaceAnalyticsData>();
        g_is_store_enabled = true;

        DORNEMEXCoroutine.StartCoroutine(load_news_items(LoadDuration.AsFastAsPossible));
    }

    public List<NewsItem> Items()
    {
        return m_list;
    }

    public bool IsUpdating()
    {
        return m_is_updating;
    }

    // starts the current update process.
    public void StartUpdateProcess()
    {
        // Calls made while a load is already running are ignored.
        if (!m_is_updating)
        {
            DORNEMEXCoroutine.StartCoroutine(load_news_items(LoadDuration.TakeALongTime));
        }
    }

    public static bool IsStoreEnabled()
    {
        return g_is_store_enabled;
    }

    /// <summary>
    /// Gives the same flag as IsStoreEnabled.
    /// </summary>
    public static bool IsPS4StoreEnabled()
    {
        return IsStoreEnabled();
    }




    // this has to go outside of the normal request pipeline, because it happens post gs-destroy and 
    // it's therefor outside of nr_process.
    public void FlushPendingAnalytics()
    {
        DORNEMEXCoroutine.StartCoroutine(flush_pending_analytics());
    }

    public void SubmitPostRaceAnalytics(PostRaceAnalyticsData d)
    {
        // Capped at ten records by dropping the oldest, so an eleventh enqueue discards the first
        // one.
        m_pending_analytics.Enqueue(d);

        // don't allow the queue to grow infinite.
        while (m_pending_analytics.Count > 10)
            m_pending_analytics.Dequeue();
    }
}
