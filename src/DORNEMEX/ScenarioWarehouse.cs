/*
 * Static entry points over a singleton hold the loaded challenge packs. LoadAllScenarios first
 * unloads whatever is loaded, then reads the pack list resource. It builds and loads one
 * ScenarioPack per listed info, in turn, and parents their scenario objects under one persistent
 * root. UnloadAllScenarios undoes this, and the index accessors read the list that both maintain.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using DORNEMEX.Types;

namespace DORNEMEX
{
    /// <summary>
    /// The challenge scenario packs. The packs are the ScenarioPackInfo assets listed in the
    /// ScenarioPackInfoList resource, in display order; their scenario files are read from the
    /// Scenarios folder of the streaming assets. A marketing build is one that ships a
    /// Marketing.scenario file there.
    /// </summary>
    public class ScenarioWarehouse : Singleton<ScenarioWarehouse>
    {
        private const string PACK_LIST_RESOURCE = "ScenarioPackInfoList";
        private const string SCENARIO_FOLDER = "Scenarios";
        private const string MARKETING_SCENARIO = "Marketing.scenario";

        /// <summary>
        /// Packs in display order, filled only by LoadAllScenarios and emptied by
        /// UnloadAllScenarios.
        /// </summary>
        private List<ScenarioPack> m_packs = new List<ScenarioPack>();
        /// <summary>
        /// Parent of every pack's scenario objects; destroying it also destroys all of its
        /// children.
        /// </summary>
        private GameObject m_scenario_root;

        private static string scenario_folder()
        {
            return Path.Combine(PlatformStreamingAssetsHelper.GetPath(PlatformStreamingAssetsHelper.Location.Common), SCENARIO_FOLDER);
        }

        private static ScenarioPackConfiguration make_config(ScenarioPackInfo info)
        {
            ScenarioPackConfiguration cfg = new ScenarioPackConfiguration();
            cfg.id = info.id;
            cfg.asset_bundle_path = scenario_folder();
            cfg.display_order = info.displayOrder;
            cfg.icon = info.icon;
            cfg.pack_name = info.packName;
            cfg.set = ScenarioSet.Standard;
            cfg.is_sponsored = info.isSponsored;
            // The path list is copied, so the configuration never shares the info asset's list; a
            // null list becomes an empty one.
            cfg.scenario_paths = info.scenarioPaths != null ? new List<string>(info.scenarioPaths) : new List<string>();
            return cfg;
        }

        public static int GetNumScenarioPacks()
        {
            return Instance.m_packs.Count;
        }

        public static IScenarioPack GetScenarioPack(int idx)
        {
            // Indexes run from 0 to GetNumScenarioPacks() - 1; any other index throws from the
            // List indexer.
            return Instance.m_packs[idx];
        }

        public static bool MarketingScenarioExists()
        {
            // The file is checked on disk on every call; nothing is cached.
            return File.Exists(Path.Combine(scenario_folder(), MARKETING_SCENARIO));
        }

        /// <summary>
        /// Loads every pack and its scenarios; the scenario objects are kept across scene loads.
        /// </summary>
        public static IEnumerator LoadAllScenarios()
        {
            ScenarioWarehouse w = Instance;
            // Unloading first means a second call replaces the packs instead of appending
            // duplicates to m_packs.
            yield return UnloadAllScenarios();

            ResourceRequest req = DORNEMEXUnityResources.LoadAsyncGameYearAgnostic(PACK_LIST_RESOURCE);
            yield return req;
            ScenarioPackInfoList list = req.asset as ScenarioPackInfoList;
            // A missing resource, or one of another type (the as cast gives null), leaves the
            // warehouse empty with no root object, because the unload above has already run.
            if (list == null || list.packs == null)
            {
                yield break;
            }

            w.m_scenario_root = new GameObject("Scenarios");
            Object.DontDestroyOnLoad(w.m_scenario_root);

            List<ScenarioPackInfo> infos = new List<ScenarioPackInfo>(list.packs);
            // Null entries are dropped before sorting because the comparer reads displayOrder.
            infos.RemoveAll(x => x == null);
            // Ascending display order: for example, orders 3, 1, 2 load as 1, 2, 3. Packs with
            // equal orders have no guaranteed relative order, because List.Sort is unstable.
            infos.Sort((a, b) => a.displayOrder - b.displayOrder);
            foreach (ScenarioPackInfo info in infos)
            {
                ScenarioPack pack = new ScenarioPack(make_config(info));
                yield return pack.LoadPackScenarios(w.m_scenario_root.transform);
                // A pack is added only after its scenarios finish loading, so during a load
                // GetNumScenarioPacks counts only packs that are fully loaded.
                w.m_packs.Add(pack);
            }
        }

        public static IEnumerator UnloadAllScenarios()
        {
            ScenarioWarehouse w = Instance;
            foreach (ScenarioPack pack in w.m_packs)
            {
                yield return pack.UnloadPackScenarios();
            }
            // The list is cleared only after the unload coroutine of every pack has run.
            w.m_packs.Clear();
            if (w.m_scenario_root != null)
            {
                Object.Destroy(w.m_scenario_root);
                w.m_scenario_root = null;
            }
        }
    }
}
