using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace DCCore.Logic
{
    /// <summary>
    /// Compares the server's asset bundle manifest with the version this device has (PlayerPrefs "bundle_version")
    /// and downloads the bundles of a newer one, reporting progress bundle by bundle. The manifest is fetched when the
    /// downloader starts, so the version check answers at once.
    /// </summary>
    public class AssetBundleDownLoader : TMonoSingleton<AssetBundleDownLoader>
    {
        private const string BundleVersionKey = "bundle_version";

        public string FontAssetVariant { get; private set; }

        public void SetFontAssetVariant(string variant)
        {
            FontAssetVariant = variant;
        }

        private AssetBundleManifest m_manifest;

        public override void Initialize()
        {
            requestManifest((manifest) => { });
        }

        private void requestManifest(Action<AssetBundleManifest> taskDone)
        {
            UserManager.Request<AssetBundleManifestRequest, AssetBundleManifest>(new AssetBundleManifestRequest(), (result) => m_manifest = result, (error) => taskDone(m_manifest));
        }

        public void CheckCurrentBundleManifestNewVersion(Action<bool> taskDone)
        {
            Action<AssetBundleManifest> check = (manifest) => taskDone(manifest != null && manifest.version > PlayerPrefs.GetInt(BundleVersionKey, 0));
            if (m_manifest != null)
                check(m_manifest);
            else
                requestManifest(check);
        }

        public IEnumerator Download(Action<AssetBundleDownLoadProgressInfo> progress)
        {
            bool received = m_manifest != null;
            if (false == received)
                requestManifest((result) => received = true);
            while (false == received)
                yield return null;

            AssetBundleManifest manifest = m_manifest;
            if (manifest == null)
                yield break;

            // A newer manifest brings the common bundles and the font bundle of the current variant; otherwise only
            // that font bundle is fetched, silently, if this device has not fetched it at this version yet.
            bool isNewVersion = manifest.version > PlayerPrefs.GetInt(BundleVersionKey, 0);
            string fontVersionKey = BundleVersionKey + "_" + FontAssetVariant;
            List<AssetBundleInfo> bundles = manifest.bundles.FindAll((bundle) => bundle.name == FontAssetVariant
                ? PlayerPrefs.GetInt(fontVersionKey, 0) < manifest.version
                : isNewVersion && false == bundle.name.StartsWith(SupportLanguageExtensions.FontVariantPrefix));

            long totalSize = 0;
            bundles.ForEach((bundle) => totalSize += bundle.size);
            long currentSize = 0;
            for (int i = 0; i < bundles.Count; i++)
            {
                AssetBundleInfo bundle = null;
                received = false;
                UserManager.Request<AssetBundleRequest, AssetBundleInfo>(new AssetBundleRequest { name = bundles[i].name }, (result) => bundle = result, (error) => received = true);
                while (false == received)
                    yield return null;
                if (bundle == null)
                    yield break;

                if (bundle.name == FontAssetVariant)
                    PlayerPrefs.SetInt(fontVersionKey, manifest.version);
                currentSize += bundle.size;
                if (isNewVersion)
                    progress(new AssetBundleDownLoadProgressInfo { isNewVersion = true, currentProgress = totalSize == 0 ? 1f : (float)currentSize / totalSize, currentSize = currentSize, current = i + 1, total = bundles.Count });
            }
            if (isNewVersion)
                PlayerPrefs.SetInt(BundleVersionKey, manifest.version);
        }
    }
}
