using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Object = UnityEngine.Object;

namespace WellaVio
{
    /// <summary>
    /// Loads assets from bundles, each bundle opened once. An empty bundle name means the asset's own folder.
    /// </summary>
    public class AssetBundlesManager : MonoSingleton<AssetBundlesManager>
    {
        private Dictionary<string, AssetBundle> m_Bundles = new Dictionary<string, AssetBundle>();

        public AssetBundle GetBundle(string bundleName)
        {
            if (!m_Bundles.TryGetValue(bundleName, out var bundle))
            {
                bundle = AssetBundle.LoadFromFile(bundleName);
                m_Bundles[bundleName] = bundle;
            }
            return bundle;
        }

        /// <summary>
        /// An async load calls back on a later frame.
        /// </summary>
        public void LoadAsset(string bundleName, string assetPath, Action<Object> callback, bool async = false)
        {
            if (string.IsNullOrEmpty(bundleName))
                bundleName = Path.GetDirectoryName(assetPath);
            AssetBundle bundle = GetBundle(bundleName);
            Object asset = bundle != null ? bundle.LoadAsset(assetPath) : null;
            if (async)
                StartCoroutine(CallBack(callback, asset));
            else
                callback?.Invoke(asset);
        }

        IEnumerator CallBack(Action<Object> callback, Object asset)
        {
            yield return null;
            callback?.Invoke(asset);
        }

        public void LoadInstantiateGameObject(string bundleName, string assetPath, Action<string, GameObject> callback, bool async = false)
        {
            LoadAsset(bundleName, assetPath, (obj) =>
            {
                callback?.Invoke(assetPath, obj != null ? Instantiate(obj as GameObject) : null);
            }, async);
        }

        /// <summary>
        /// The Lua side's scripts come in the Lua bundle; none is shipped, so there is nothing to load.
        /// </summary>
        public void LoadLua(Action callback)
        {
            AssetBundle bundle = GetBundle(AppConfig.ResPath + "/Lua");
            if (bundle != null)
                bundle.LoadAllAssets();
            callback?.Invoke();
        }
    }
}
