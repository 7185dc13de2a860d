// Stand-in for the AssetBundle Manager sample (AssetBundles: AssetBundleManager,
// AssetBundleLoadAssetOperation) in the game's 4-argument form, not the sample: there are no bundles;
// an asset loads at once from the Resources registry, where the host registers prefabs by name.
using System;
using System.Collections;
using UnityEngine;

namespace AssetBundles
{
    public class AssetBundleLoadAssetOperation : IEnumerator
    {
        readonly string assetName;
        internal AssetBundleLoadAssetOperation(string assetName) { this.assetName = assetName; }

        /// <summary>Done at once: MoveNext answers false.</summary>
        public object Current { get { return null; } }
        public bool MoveNext() { return false; }
        public void Reset() { }

        public T GetAsset<T>() where T : UnityEngine.Object { return Resources.Load(assetName) as T; }
    }

    public static class AssetBundleManager
    {
        public static AssetBundleLoadAssetOperation LoadAssetAsync(string assetBundleName, string assetName, Type type, bool flag)
        {
            return new AssetBundleLoadAssetOperation(assetName);
        }
    }
}
