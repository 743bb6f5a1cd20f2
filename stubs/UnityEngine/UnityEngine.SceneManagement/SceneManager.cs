// Stand-in for the engine's scenes. A scene is a name: loading one in Single mode destroys the
// objects that are not kept with DontDestroyOnLoad, lets the host add what the named scene holds
// (StandInPlayer.PopulateScene), then raises sceneLoaded. No scene content is stored here.
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode
    {
        Single,
        Additive
    }

    public struct Scene : IEquatable<Scene>
    {
        readonly int m_Handle;

        internal Scene(int handle)
        {
            m_Handle = handle;
        }

        public int handle => m_Handle;

        SceneManager.SceneData Data => SceneManager.Lookup(m_Handle);

        public string name => Data?.name;
        public bool isLoaded => Data != null && Data.loaded;
        public bool IsValid() => Data != null;

        /// <summary>
        /// A scene that is not loaded gives an empty array here, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public GameObject[] GetRootGameObjects()
        {
            List<GameObject> roots = new List<GameObject>();
            foreach (GameObject go in Object.FindObjectsOfType<GameObject>(true))
                if (go.transform.parent == null && go.scene.handle == m_Handle)
                    roots.Add(go);
            return roots.ToArray();
        }

        public bool Equals(Scene other) => m_Handle == other.m_Handle;
        public override bool Equals(object other) => other is Scene s && Equals(s);
        public override int GetHashCode() => m_Handle;
    }

    public static class SceneManager
    {
        internal class SceneData
        {
            public int handle;
            public string name;
            public bool loaded;
        }

        internal const int DontDestroyOnLoadHandle = -1;
        static readonly List<SceneData> s_scenes = new List<SceneData>();
        static readonly SceneData s_dontDestroy = new SceneData { handle = DontDestroyOnLoadHandle, name = "DontDestroyOnLoad", loaded = true };
        static int s_nextHandle = 1;
        static SceneData s_active;
        static SceneData s_populating;

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        static SceneManager()
        {
            s_active = NewScene(StandInPlayer.FirstSceneName);
        }

        static SceneData NewScene(string name)
        {
            SceneData data = new SceneData { handle = s_nextHandle++, name = name, loaded = true };
            s_scenes.Add(data);
            return data;
        }

        internal static SceneData Lookup(int handle)
        {
            if (handle == DontDestroyOnLoadHandle)
                return s_dontDestroy;
            foreach (SceneData s in s_scenes)
                if (s.handle == handle)
                    return s;
            return null;
        }

        internal static int CreationSceneHandle => (s_populating ?? s_active)?.handle ?? 0;

        /// <summary>
        /// A child object or an unknown scene is silently skipped here, where Unity throws an
        /// ArgumentException.
        /// </summary>
        public static void MoveGameObjectToScene(GameObject go, Scene scene)
        {
            if (go.transform.parent == null && Lookup(scene.handle) != null)
                go.MoveToScene(scene.handle);
        }

        public static Scene GetSceneByName(string name)
        {
            foreach (SceneData s in s_scenes)
                if (s.name == name)
                    return new Scene(s.handle);
            return default;
        }

        public static void LoadScene(string sceneName)
        {
            LoadScene(sceneName, LoadSceneMode.Single);
        }

        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            LoadSceneAsync(sceneName, mode);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName)
        {
            return LoadSceneAsync(sceneName, LoadSceneMode.Single);
        }

        /// <summary>
        /// Any name is accepted and gets a new scene, where Unity refuses a scene that is not in
        /// the build settings.
        /// </summary>
        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
        {
            AsyncOperation op = new AsyncOperation();
            op.m_work = () => Load(sceneName, mode);
            StandInPlayer.Enqueue(op);
            return op;
        }

        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            return UnloadSceneAsync(GetSceneByName(sceneName));
        }

        public static AsyncOperation UnloadSceneAsync(Scene scene)
        {
            if (!scene.IsValid() || s_scenes.Count <= 1)
                return null;
            AsyncOperation op = new AsyncOperation();
            op.m_work = () => Unload(Lookup(scene.handle));
            StandInPlayer.Enqueue(op);
            return op;
        }

        static void Load(string name, LoadSceneMode mode)
        {
            if (mode == LoadSceneMode.Single)
                foreach (SceneData old in s_scenes.ToArray())
                    Unload(old);
            SceneData data = NewScene(name);
            Scene scene = new Scene(data.handle);
            if (mode == LoadSceneMode.Single)
                s_active = data;
            s_populating = data;
            try
            {
                StandInPlayer.PopulateScene?.Invoke(scene);
            }
            catch (Exception e)
            {
                Debug.LogException(e);
            }
            finally
            {
                s_populating = null;
            }
            sceneLoaded?.Invoke(scene, mode);
        }

        static void Unload(SceneData data)
        {
            if (data == null || !s_scenes.Contains(data))
                return;
            Scene scene = new Scene(data.handle);
            foreach (GameObject root in scene.GetRootGameObjects())
                Object.DestroyImmediate(root);
            data.loaded = false;
            s_scenes.Remove(data);
            if (s_active == data)
                s_active = s_scenes.Count > 0 ? s_scenes[0] : null;
        }
    }
}
