// Stand-in for the engine's Resources, TextAsset and AssetBundle. There are no assets here: a load
// finds nothing (null) and an asynchronous load is done at once with no asset.
using System;

namespace UnityEngine
{
    public static class Resources
    {
        public static T Load<T>(string path) where T : Object
        {
            return (T)Load(path, typeof(T));
        }

        public static Object Load(string path, Type systemTypeInstance)
        {
            return null;
        }

        public static ResourceRequest LoadAsync(string path)
        {
            return LoadAsync(path, typeof(Object));
        }

        public static ResourceRequest LoadAsync<T>(string path) where T : Object
        {
            return LoadAsync(path, typeof(T));
        }

        public static ResourceRequest LoadAsync(string path, Type type)
        {
            ResourceRequest request = new ResourceRequest();
            request.m_asset = Load(path, type);
            request.Finish();
            return request;
        }

        public static AsyncOperation UnloadUnusedAssets()
        {
            AsyncOperation op = new AsyncOperation();
            op.Finish();
            return op;
        }
    }

    public class TextAsset : Object
    {
        readonly byte[] m_bytes;

        public TextAsset() : this("")
        {
        }

        public TextAsset(string text)
        {
            m_bytes = System.Text.Encoding.UTF8.GetBytes(text ?? "");
        }

        public string text => System.Text.Encoding.UTF8.GetString(m_bytes);

        public override string ToString() => text;
    }

    public class AssetBundle : Object
    {
        // No bundle file is read: the bundle comes back empty (a blank placeholder, since its
        // callers go on to load from it).
        public static AssetBundleCreateRequest LoadFromFileAsync(string path)
        {
            AssetBundleCreateRequest request = new AssetBundleCreateRequest();
            request.m_bundle = new AssetBundle { name = System.IO.Path.GetFileNameWithoutExtension(path) };
            request.Finish();
            return request;
        }

        public AssetBundleRequest LoadAssetAsync(string name)
        {
            return LoadAssetAsync(name, typeof(Object));
        }

        public AssetBundleRequest LoadAssetAsync<T>(string name)
        {
            return LoadAssetAsync(name, typeof(T));
        }

        // A bundle holds no assets. A data asset (a ScriptableObject type) comes back blank, as
        // its callers read it at once; anything else is not found.
        public AssetBundleRequest LoadAssetAsync(string name, Type type)
        {
            AssetBundleRequest request = new AssetBundleRequest();
            if (typeof(ScriptableObject).IsAssignableFrom(type) && !type.IsAbstract)
            {
                request.m_asset = ScriptableObject.CreateInstance(type);
                request.m_asset.name = name;
            }
            request.Finish();
            return request;
        }

        public AssetBundleRequest LoadAllAssetsAsync<T>()
        {
            AssetBundleRequest request = new AssetBundleRequest();
            request.Finish();
            return request;
        }

        public string[] GetAllAssetNames()
        {
            return new string[0];
        }

        public void Unload(bool unloadAllLoadedObjects)
        {
            DestroyImmediate(this);
        }
    }

    public class AssetBundleCreateRequest : AsyncOperation
    {
        internal AssetBundle m_bundle;

        public AssetBundle assetBundle => m_bundle;
    }

    public class AssetBundleRequest : ResourceRequest
    {
        public Object[] allAssets => new Object[0];
    }
}
