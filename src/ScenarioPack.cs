/*
 * Loads a pack's scenarios from JSON files named in its configuration, creating one scenario
 * GameObject per file under a given parent and recording each as unlocked. Pack metadata is read
 * straight from the configuration. Scenarios are reached by index in load order.
 * UnloadPackScenarios destroys the created objects, and LoadPackScenarios must run before the
 * index-based methods.
 */
using UnityEngine;
using Newtonsoft.Json;

using IO = System.IO;
using System.Collections;
using System.Collections.Generic;
using DORNEMEX;

class ScenarioDefinition
{
    public bool unlocked;
    public DORNEMEXScenario scenario;
}

public class ScenarioPack : IScenarioPack, IIdResourceType<ScenarioPackId>
{
    public ScenarioPack(ScenarioPackConfiguration config)
    {
        m_scenarios = new List<ScenarioDefinition>();
        m_cfg       = config;
    }

    /// <summary>
    /// Because this is an iterator, nothing runs until the caller enumerates it, for example
    /// through StartCoroutine; all files are then read and parsed synchronously in the first step.
    /// A file whose JSON parses to null, or whose Set call fails, adds no entry, so there can be
    /// fewer indices than configured paths.
    /// </summary>
    public IEnumerator LoadPackScenarios(Transform parent_xf)
    {
        m_scenarios.Clear();
        for(int i = 0; i < m_cfg.scenario_paths.Count; i++)
        {
            // The full path is asset_bundle_path joined with the configured path plus the
            // ".scenario" extension.
            string sc_path = m_cfg.scenario_paths[i] + ".scenario";
            string final_path = m_cfg.asset_bundle_path;
            final_path = IO.Path.Combine(final_path, sc_path);
            
            if (DORNEMEX.Util.ThisPlatformDoesNotLikeForwardSlashesInPathsForFileLib())
            {
                final_path = final_path.Replace('/', '\\');
            }

            DORNEMEXScenario.SerializedData ld = JsonConvert.DeserializeObject<DORNEMEXScenario.SerializedData>(IO.File.ReadAllText(final_path));
            if(ld != null)
            {
                GameObject sc_go = new GameObject("qbaz", new System.Type[] { typeof(DORNEMEXScenario) });
                sc_go.transform.SetParent(parent_xf);
                ISerializableScenarioObject sso_cmp = sc_go.GetComponent<DORNEMEXScenario>();
                bool success = sso_cmp.Set(ld);

                if(success)
                {
                    DORNEMEXScenario new_scenario = sc_go.GetComponent<DORNEMEXScenario>();
                    ScenarioDefinition scenario_def = new ScenarioDefinition();

                    scenario_def.scenario = new_scenario;
                    scenario_def.unlocked = true;

                    m_scenarios.Add(scenario_def);
                }
            }
        }

        yield break;
    }

    public IEnumerator UnloadPackScenarios()
    {
        for(int i = 0; i < m_scenarios.Count; i++)
        {
            // Unity defers Destroy to the end of the frame, so the objects still exist until then.
            GameObject.Destroy(m_scenarios[i].scenario.gameObject);
        }

        m_scenarios.Clear();
        // Yielding the AsyncOperation makes the coroutine wait until unused assets have been
        // unloaded.
        yield return Resources.UnloadUnusedAssets();
    }

    public int displayOrder
    {
        get
        {
            return m_cfg.display_order;
        }
    }

    public Sprite packIcon
    {
        get
        {
            return m_cfg.icon;
        }
    }

    public string packName
    {
        get
        {
            return m_cfg.pack_name;
        }
    }

    public ScenarioSet scenarioSet
    {
        get
        {
            return m_cfg.set;
        }
    }

    public bool isSponsored
    {
        get
        {
            return m_cfg.is_sponsored;
        }
    }

    public ScenarioPackId id
    {
        get
        {
            return m_cfg.id;
        }
    }

    // IScenarioPack implementations
    int IScenarioPack.GetNumberOfScenarios()
    {
        return m_scenarios.Count;
    }

	DORNEMEXScenario IScenarioPack.GetScenario(int idx)
    {
        return m_scenarios[idx].scenario;
    }

    void IScenarioPack.UnlockScenario(int idx)
    {
        m_scenarios[idx].unlocked = true;
    }

    bool IScenarioPack.IsScenarioUnlocked(int idx)
    {
        return m_scenarios[idx].unlocked;
    }

    List<ScenarioDefinition> m_scenarios;
    ScenarioPackConfiguration m_cfg;
}
