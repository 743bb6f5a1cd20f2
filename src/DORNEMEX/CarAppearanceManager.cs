/*
 * Caches the car looks that have been loaded, each one marked valid or invalid, and answers which
 * looks each persona may drive from a map read out of an asset bundle. SetupManager has to run
 * before the map lookups can find anything; until then the map is null. Loading goes through
 * CarAppearanceLoader, and a look is cached only when the loader returns one. Invalidating a look
 * makes the next load destroy it and build it again. The custom, career and network custom ids are
 * resolved directly, without the map.
 */
using System.Collections;
using System.Collections.Generic;
using DORNEMEX.Types;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX
{
    /// <summary>
    /// The loaded car looks, and which looks each persona may drive. Looks are loaded through
    /// CarAppearanceLoader and kept until unloaded; the persona map comes from the same bundle as
    /// the loader's master list. SetupManager loads the master list and the map.
    /// </summary>
    public class CarAppearanceManager : Singleton<CarAppearanceManager>
    {
        /// <summary>
        /// The category under which DLCUnlockManager is asked whether a look's unlock key is
        /// unlocked.
        /// </summary>
        private const string UNLOCK_CATEGORY = "CarAppearance";
        private const string MAP_BUNDLE_NAME = "CarAppearances/MasterCarAppearanceList.rab";
        private const string MAP_ASSET_NAME = "MasterCarAppearanceMap.asset";

        private CarAppearanceLoader m_loader = new CarAppearanceLoader();
        private MasterCarAppearanceMap m_map;
        /// <summary>
        /// Loaded looks by id. m_invalid only ever holds ids that are also in m_loaded:
        /// invalidating needs a loaded id, and every unload or successful load removes the id from
        /// the set.
        /// </summary>
        private Dictionary<CarAppearanceId, ICarAppearance> m_loaded = new Dictionary<CarAppearanceId, ICarAppearance>();
        private HashSet<CarAppearanceId> m_invalid = new HashSet<CarAppearanceId>();

        /// <summary>
        /// Static views of the singleton's fields, so that the static methods all work on the state
        /// held by Instance.
        /// </summary>
        private static CarAppearanceLoader s_loader { get { return Instance.m_loader; } }
        private static MasterCarAppearanceMap s_map { get { return Instance.m_map; } }
        private static Dictionary<CarAppearanceId, ICarAppearance> s_loaded { get { return Instance.m_loaded; } }
        private static HashSet<CarAppearanceId> s_invalid { get { return Instance.m_invalid; } }

        /// <summary>
        /// Loads the master list and the persona map.
        /// </summary>
        public IEnumerator SetupManager()
        {
            yield return m_loader.SetupLoader();

            yield return AssetBundleManager.LoadBundleAsync(MAP_BUNDLE_NAME);
            var abr = AssetBundleManager.GetAssetFromBundleAsync<MasterCarAppearanceMap>(MAP_BUNDLE_NAME, MAP_ASSET_NAME);
            yield return abr;
            // If the request or the cast fails, m_map stays null, and every map lookup below then
            // returns null or an empty list.
            m_map = abr != null ? abr.asset as MasterCarAppearanceMap : null;
            // The bundle is released once the map asset has been taken from it.
            AssetBundleManager.UnloadBundle(MAP_BUNDLE_NAME);
        }

        #region loaded looks
        public static IEnumerator LoadCarAppearance(CarAppearanceId id, CarAppearanceLoader.PitCrewLoadOptions load_pit_crew_assets)
        {
            // A valid cached look is reused. An invalid one falls through and is rebuilt.
            if (GetCarAppearanceCachedState(id) == CarAppearanceCachedState.Valid)
            {
                yield break;
            }

            // Destroys any stale look and clears its invalid mark before loading. If the load then
            // fails, the id is left Unloaded instead of keeping the old look.
            UnloadCarAppearance(id);
            var co = s_loader.LoadCarAppearance(id, load_pit_crew_assets);
            yield return co.theCoroutine;
            // Only a non-null result is cached, so a failed load is attempted again on the next
            // call.
            if (co.hasReturnValue && co.returnValue != null)
            {
                s_loaded[id] = co.returnValue;
                s_invalid.Remove(id);
            }
        }

        /// <summary>
        /// The loaded look, or null when it is not loaded.
        /// </summary>
        public static ICarAppearance GetCarAppearance(CarAppearanceId id)
        {
            ICarAppearance ap;
            // The null check comes first because Dictionary lookups throw on a null key.
            return (id != null && s_loaded.TryGetValue(id, out ap)) ? ap : null;
        }

        public static CarAppearanceCachedState GetCarAppearanceCachedState(CarAppearanceId id)
        {
            if (id == null || !s_loaded.ContainsKey(id))
            {
                return CarAppearanceCachedState.Unloaded;
            }
            // A loaded id is Valid unless it has been invalidated since its last load.
            return s_invalid.Contains(id) ? CarAppearanceCachedState.Invalid : CarAppearanceCachedState.Valid;
        }

        /// <summary>
        /// Marks a loaded look as out of date (its paint kit changed), so the next load rebuilds it.
        /// </summary>
        public static void InvalidateCarAppearance(CarAppearanceId id)
        {
            // Ids that are not loaded are ignored, which keeps m_invalid within the loaded ids.
            if (id != null && s_loaded.ContainsKey(id))
            {
                s_invalid.Add(id);
            }
        }

        public static void UnloadCarAppearance(CarAppearanceId id)
        {
            ICarAppearance ap = GetCarAppearance(id);
            if (ap != null)
            {
                CarAppearanceLoader.DestroyCarAppearance(ap);
                s_loaded.Remove(id);
            }
            // The invalid mark is cleared even when nothing was loaded for the id.
            if (id != null)
            {
                s_invalid.Remove(id);
            }
        }

        public static IEnumerator UnloadAllCarAppearances()
        {
            // Every look is destroyed before the dictionary is cleared. Unused assets are unloaded
            // afterwards so that what the looks used can be released.
            foreach (ICarAppearance ap in s_loaded.Values)
            {
                CarAppearanceLoader.DestroyCarAppearance(ap);
            }
            s_loaded.Clear();
            s_invalid.Clear();
            yield return UnityEngine.Resources.UnloadUnusedAssets();
        }

        public static string GetDisplayName(CarAppearanceId id)
        {
            return s_loader != null ? s_loader.GetDisplayName(id) : null;
        }
        #endregion

        #region persona map
        private static CarAppearanceMappingContainer find_container(PersonaId persona)
        {
            if (s_map == null || s_map.map == null || persona == null)
            {
                return null;
            }
            // If the map lists the persona more than once, the first container found is used.
            return s_map.map.Find(x => x.personaId == persona);
        }

        private static CarAppearanceMappingContainer.Entry find_entry(CarAppearanceId app, out CarAppearanceMappingContainer container)
        {
            container = null;
            if (s_map == null || s_map.map == null || app == null)
            {
                return null;
            }
            // Containers are scanned in map order, and the first one holding the look is returned
            // along with its entry. When nothing matches, container stays null.
            foreach (CarAppearanceMappingContainer c in s_map.map)
            {
                CarAppearanceMappingContainer.Entry e = c.appearances.Find(x => x.appearance == app);
                if (e != null)
                {
                    container = c;
                    return e;
                }
            }
            return null;
        }

        private static bool is_locked(CarAppearanceMappingContainer.Entry e)
        {
            // A look with no unlock key, or with no entry in the map at all, counts as unlocked.
            return e != null && !string.IsNullOrEmpty(e.unlockKey)
                && !BaseSingleton<DLCUnlockManager>.Instance.IsUnlocked(UNLOCK_CATEGORY, e.unlockKey);
        }

        private static CarAppearanceId player_custom_appearance()
        {
            return CarAppearanceId.GetLocalCustomAppearanceId(LeagueManager.GetCurrentLeagueChassisInfo());
        }

        /// <summary>
        /// The persona's regular looks, the locked ones only when include_locked is set. The custom
        /// driver has the player's own look for the current chassis, the career driver the career
        /// look.
        /// </summary>
        public static List<CarAppearanceId> GetCarAppearancesForPersona(PersonaId persona, bool include_locked = true)
        {
            List<CarAppearanceId> l = new List<CarAppearanceId>();
            // The special personas skip both the map and the locked filter.
            if (persona == PersonaId.CUSTOM_PLAYER_ID)
            {
                l.Add(player_custom_appearance());
                return l;
            }
            if (persona == PersonaId.CAREER_PERSONA_ID)
            {
                l.Add(CarAppearanceId.CAREER_ID);
                return l;
            }

            CarAppearanceMappingContainer c = find_container(persona);
            if (c != null)
            {
                foreach (CarAppearanceMappingContainer.Entry e in c.appearances)
                {
                    // Event-only looks are never listed here; they are reached only through the
                    // event lookups below.
                    if (e.eventOnly == null && (include_locked || !is_locked(e)))
                    {
                        l.Add(e.appearance);
                    }
                }
            }
            return l;
        }

        /// <summary>
        /// The persona's first regular look, or null when it has none.
        /// </summary>
        public static CarAppearanceId GetDefaultCarAppearanceForPersona(PersonaId persona)
        {
            // Locked looks are included, so the default can be a locked look. For example, with
            // entries [A event-only, B locked, C], the default is B.
            List<CarAppearanceId> l = GetCarAppearancesForPersona(persona, true);
            return l.Count > 0 ? l[0] : null;
        }

        /// <summary>
        /// The persona that drives the look, or null when no persona does.
        /// </summary>
        public static PersonaId GetPersonaForCarAppearance(CarAppearanceId app)
        {
            if (app == null)
            {
                return null;
            }
            // The special ids are checked before the map, so they resolve even when no map is
            // loaded.
            if (app == CarAppearanceId.CAREER_ID)
            {
                return PersonaId.CAREER_PERSONA_ID;
            }
            if (CarAppearanceId.IsLocalCustomAppearanceId(app))
            {
                return PersonaId.CUSTOM_PLAYER_ID;
            }
            if (CarAppearanceId.IsNetCustomAppearanceId(app))
            {
                return PersonaId.MULTIPLAYER_CUSTOM_PLAYER_ID;
            }

            CarAppearanceMappingContainer c;
            // c is set only when an entry is found, so it is read only in that case.
            return find_entry(app, out c) != null ? c.personaId : null;
        }

        public static bool IsValidCarAppearanceForAnyPersona(CarAppearanceId app)
        {
            return GetPersonaForCarAppearance(app) != null;
        }

        public static bool IsCarAppearanceLocked(CarAppearanceId app)
        {
            CarAppearanceMappingContainer c;
            return is_locked(find_entry(app, out c));
        }

        /// <summary>
        /// The event's own look for the persona, or else its default.
        /// </summary>
        public static CarAppearanceId GetEventCarAppearanceForPersona(PersonaId persona, EventId event_id)
        {
            CarAppearanceMappingContainer c = find_container(persona);
            if (c != null && event_id != null)
            {
                // Takes the persona's first entry that is reserved for this event, if there is
                // one.
                CarAppearanceMappingContainer.Entry e = c.appearances.Find(x => x.eventOnly == event_id);
                if (e != null)
                {
                    return e.appearance;
                }
            }
            return GetDefaultCarAppearanceForPersona(persona);
        }

        /// <summary>
        /// The event's own look for the persona driving app, or else app itself.
        /// </summary>
        public static CarAppearanceId GetEventCarAppearanceForCarAppearance(CarAppearanceId app, EventId event_id)
        {
            // A look that no persona drives gives a null persona and no container, so app is
            // returned unchanged.
            CarAppearanceMappingContainer c = find_container(GetPersonaForCarAppearance(app));
            if (c != null && event_id != null)
            {
                CarAppearanceMappingContainer.Entry e = c.appearances.Find(x => x.eventOnly == event_id);
                if (e != null)
                {
                    return e.appearance;
                }
            }
            return app;
        }

        /// <summary>
        /// A stored look that the persona can no longer drive (not its own, or locked) is replaced
        /// by the persona's default.
        /// </summary>
        public static CarAppearanceId FixupUnavailableCarAppearance(string context, CarAppearanceId app, PersonaId persona)
        {
            // Locked looks are left out here, so a stored look that has since become locked is
            // replaced as well. For the custom driver, only the player's current custom look
            // passes.
            if (GetCarAppearancesForPersona(persona, false).Contains(app))
            {
                return app;
            }
            // This can be null when the persona has no regular looks. The warning logs both the
            // old look and the replacement.
            CarAppearanceId fixed_app = GetDefaultCarAppearanceForPersona(persona);
            DORNEMEX.Debug.Log.LogWarning("{0}: car appearance {1} is not available to {2}, using {3}", context, app, persona, fixed_app);
            return fixed_app;
        }

        /// <summary>
        /// An age-restricted look is replaced by the persona's default.
        /// </summary>
        public static CarAppearanceId FixupAgeRestrictedCarAppearance(CarAppearanceId app, PersonaId persona)
        {
            CarAppearanceMappingContainer c;
            CarAppearanceMappingContainer.Entry e = find_entry(app, out c);
            // A look without a map entry is returned unchanged, just like an entry that is not
            // age-restricted.
            if (e == null || !e.ageRestricted)
            {
                return app;
            }
            return GetDefaultCarAppearanceForPersona(persona);
        }
        #endregion
    }
}
