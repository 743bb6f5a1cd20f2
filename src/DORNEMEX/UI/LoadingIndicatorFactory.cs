using System.Collections.Generic;
using DORNEMEX.Types;
using UnityEngine;

namespace DORNEMEX.UI
{
    /// <summary>
    /// Pairs a kind of loading indicator with the prefab that shows it.
    /// </summary>
    [System.Serializable]
    public class LoadingIndicatorDefinition
    {
        public LoadingIndicatorFactory.IndicatorType type;
        public GameObject prefab;
    }

    /// <summary>
    /// Makes the loading indicators from the prefabs the UI scene registers. Each kind is made once
    /// and kept across scene loads; a kind with no prefab gets a bare object holding the indicator
    /// component.
    /// </summary>
    public class LoadingIndicatorFactory : Singleton<LoadingIndicatorFactory>
    {
        public enum IndicatorType
        {
            GENERIC,
            BLACK,
            TRACK_LOADING,
        }

        private Dictionary<IndicatorType, GameObject> m_prefabs = new Dictionary<IndicatorType, GameObject>();
        private Dictionary<IndicatorType, Component> m_indicators = new Dictionary<IndicatorType, Component>();

        public static void AddLoadingIndicator(LoadingIndicatorDefinition definition)
        {
            Instance.m_prefabs[definition.type] = definition.prefab;
        }

        public static T CreateLoadingIndicator<T>(IndicatorType type) where T : Component
        {
            Component existing;
            if (Instance.m_indicators.TryGetValue(type, out existing) && existing != null)
            {
                return existing as T;
            }

            GameObject prefab;
            T indicator;
            if (Instance.m_prefabs.TryGetValue(type, out prefab) && prefab != null)
            {
                indicator = Object.Instantiate(prefab).GetComponent<T>();
            }
            else
            {
                indicator = new GameObject(type.ToString()).AddComponent<T>();
            }
            Object.DontDestroyOnLoad(indicator.gameObject);
            Instance.m_indicators[type] = indicator;
            return indicator;
        }
    }
}
