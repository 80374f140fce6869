/*
 * Keeps a cache of downloaded AssetBundles by name and serves assets from those bundles, falling
 * back to Resources when no cached bundle has the path. Awake starts downloads for preloaded
 * bundles. LoadBundle and CheckBundleCoroutine both go through LoadBundleCoroutine, which uses the
 * shared m_WaitQueue flag so only one download runs at a time. The language-pack path unloads the
 * previous pack and loads the bundle for Language.Current. That path is RequestLanguageLoop, plus
 * its repeating coroutine. It reports through a bool callback whether another attempt is wanted.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Object = UnityEngine.Object;
using UnityEngine;

[AddComponentMenu("Scripts/Managers/AssetBundleManager")]
public class AssetBundleManager : MonoBehaviour
{
    /// <summary>
    /// The {0} placeholder takes AppConfig.AUTOMATION_DOMAIN_NAME, and each bundle's relative path
    /// from FormatBundleName is resolved against this base URI.
    /// </summary>
    private const string BUNDLE_URL_SCHEME = "https://resource.{0}/files/roulette/bundles/";
    /// <summary>
    /// Counts passes only when a load is marked as a must; ordinary loads make a single pass.
    /// </summary>
    private const int LOAD_BUNDLE_ATTEMPTS_COUNT = 5; //5 attempts

    /// <summary>
    /// Keys are bundle names exactly as passed, so lookups are case-sensitive, unlike
    /// GetAssetBundleByName. A value can be null when a non-must load finished without an error but
    /// with no bundle.
    /// </summary>
    private Dictionary<string, AssetBundle> m_BundleMap = new Dictionary<string, AssetBundle>();
    /// <summary>
    /// Name of the language pack loaded last, so the next RequestLanguageLoop can unload it; empty
    /// until the first successful pack load.
    /// </summary>
    private string                          m_PrevLangPack = string.Empty;
    public static AssetBundleManager        instance;
    /// <summary>
    /// True while one LoadBundleCoroutine holds the download slot; other loading coroutines poll
    /// each frame until it is cleared.
    /// </summary>
    private bool                            m_WaitQueue = false;
    
    private void Awake()
    {
        instance = this;
        

        foreach (var bundle in AppConfig.BUNDLES.Where(_Bundle => _Bundle.Preload))
        {
            // The bundle name is the last path segment of the configured Path, so "a/b/voice"
            // loads "voice".
            StartCoroutine(LoadBundleCoroutine(bundle.Path.Split('/').Last(), bundle.Version,
                (_Bundle, _BundleName) => { Print.Log("Succesfully downloaded project bundle " + _BundleName + " and it is " + (_Bundle == null ? " null." : " not null")); }, 
                _BundleName => { Print.Log("Couldn't download project bundle " + _BundleName); }));
        }
    }

    private void OnDestroy()
    {
        instance = null;
    }

    /// <summary>
    /// Returns null both for an unknown name and for a name cached with a null bundle.
    /// </summary>
    public AssetBundle GetLocalBundle(string _BundleName)
    {
        if (m_BundleMap.ContainsKey(_BundleName))
        {
            return m_BundleMap[_BundleName];
        }

        return null;
    }

    public IEnumerator CheckBundleCoroutine(string _BundleName)
    {
        // Only names found in AppConfig.BUNDLES, matched case-insensitively, are loaded; an
        // unknown name ends the coroutine at once.
        Project.Bundle bundle = GetAssetBundleByName(_BundleName);
        if (bundle != null)
        {
            // Runs as a must-load with no callbacks, so it retries up to
            // LOAD_BUNDLE_ATTEMPTS_COUNT passes, and the caller resumes only when they finish.
            yield return StartCoroutine(LoadBundleCoroutine(bundle.Name, bundle.Version, null, null, true));
        }
    }

    public static string FormatBundleName(string _Name, string _Hash)
    {
        // For name "de" and hash "h1" this gives "h1/de_h1.unity3d" (Path.Combine uses the
        // platform separator). A null hash gives "Unknown/de_.unity3d", because string.Format
        // writes null as empty.
        string BundleName = string.Format("{0}_{1}.unity3d", _Name, _Hash);
        return Path.Combine(_Hash ?? "Unknown", BundleName);
    }

    public void Unload(string _BundleName)
    {
        if (m_BundleMap.ContainsKey(_BundleName))
        {
            // Unload(false) leaves assets already taken from the bundle alive, while
            // RequestLanguageLoop uses Unload(true) for language packs.
            m_BundleMap[_BundleName].Unload(false);
            m_BundleMap.Remove(_BundleName);
        }
    }

    public void RequestLanguageLoopRepeat()
    {
        StartCoroutine(RequestLanguageLoopRepeatCoroutine());
    }

    public void LoadBundle(string _BundleName, int _BundleVersion, Action<AssetBundle, string> _Success = null, Action<string> _Fail = null)
    {
        // A cache hit, even one holding a null bundle, calls _Success synchronously. A miss
        // reports later, from the coroutine.
        if (m_BundleMap.ContainsKey(_BundleName))
        {
            Print.Log("Instant: " + _BundleName + ", eq: " + (_BundleName == null));
            if (_Success != null) _Success(m_BundleMap[_BundleName], _BundleName);
        }
        else
        {
            Print.Log("Start cour: " + _BundleName);
            StartCoroutine(LoadBundleCoroutine(_BundleName, _BundleVersion, _Success, _Fail));
        }
    }

    public void RequestLanguageLoop(Action<bool> _Done, bool _Foreground = true)
    {
        // With voice bundles switched off, the caller is told not to retry.
        if (!RemoteConfig.DownloadVoiceBundles)
        {
            if (_Done != null) _Done(false);
            return;
        }

        // The previous pack is unloaded with Unload(true), which also destroys assets loaded from
        // it. This runs before the English check, so switching to English still frees the old
        // pack.
        if (m_BundleMap.ContainsKey(m_PrevLangPack))
        {
            if (m_BundleMap[m_PrevLangPack] != null)
            {
                m_BundleMap[m_PrevLangPack].Unload(true);
            }
            m_BundleMap.Remove(m_PrevLangPack);
        }
        
        // English has no pack, so nothing is loaded.
        if (Language.Current.Equals("en"))
        {
            if (_Done != null) _Done(false);
            return;
        }

        // If the current language is not in AppConfig.BUNDLES, the language code itself is used as
        // the bundle name, with version 0.
        Project.Bundle bundle = GetAssetBundleByName(Language.Current);

        LoadBundle(bundle != null ? bundle.Name : Language.Current, bundle != null ? bundle.Version : 0, 
            (_Bundle, _BundleName) => SuccessLoadBundle(_Bundle, _BundleName, _Done), 
            _Error => FailedLoadBundle(_Error, _Foreground, _Done));
    }

    public Object LoadAsset(string _Path, Type _TypeFilter = null)
    {
        // Cached bundles are searched first; the first one whose Contains(_Path) is true supplies
        // the asset.
        AssetBundle bundle = FindAssetInLoadedBundles(_Path);
        if (bundle != null)
        {
            return _TypeFilter == null ? bundle.LoadAsset(_Path) : bundle.LoadAsset(_Path, _TypeFilter);
        }

        // If no cached bundle has the path, the same path and type filter go to Resources. A null
        // result is logged and returned as is.
        Object Res = _TypeFilter == null ? Resources.Load(_Path) : Resources.Load(_Path, _TypeFilter);
        if (Res == null)
        {
            Print.LogError("Cant load resource " + _Path);
        }
        
        return Res;
    }

    Project.Bundle GetAssetBundleByName(string _BundleName)
    {
        // Linear scan with a case-insensitive name match; the first match wins, and no match gives
        // null.
        foreach (Project.Bundle bundle in AppConfig.BUNDLES)
        {
            if (bundle.Name.ToLowerInvariant() == _BundleName.ToLowerInvariant())
            {
                return bundle;
            }
        }
        return null;
    }

    /// <summary>
    /// The outer loop makes one pass for ordinary loads and up to LOAD_BUNDLE_ATTEMPTS_COUNT passes
    /// for must-loads. After a successful must-load, the next pass finds the cached bundle and
    /// leaves through the early yield break.
    /// </summary>
    private IEnumerator LoadBundleCoroutine(string _BundleName, int _BundleVersion, Action<AssetBundle, string> _Success, Action<string> _Fail, bool _Must = false)
    {
        int LoadBundleAttemptsCount = 0;

        do
        {
            // LoadFromCacheOrDownload needs Unity's Caching system, so the coroutine waits until
            // it reports ready.
            while (!Caching.ready)
            {
                yield return new WaitForEndOfFrame();
            }

            //Wait until the other bundle loading complite
            do
            {
                // Each frame the map is checked first: a cached non-null bundle always ends the
                // load. A cached null ends it only for non-must loads, so a must-load goes on to
                // download again.
                if (m_BundleMap.ContainsKey(_BundleName))
                {
                    if (m_BundleMap[_BundleName] != null || !_Must)
                    {
                        Print.Log("Already downloaded: " + _BundleName);
                        if (_Success != null) _Success(m_BundleMap[_BundleName], _BundleName);
                        yield break;
                    }
                }
                yield return new WaitForEndOfFrame();
            } while (m_WaitQueue);
            // Coroutines run on the main thread, so no other coroutine can act between the loop
            // exit and this claim.
            m_WaitQueue = true;

            //Now I can donwload asset bundle, without other conflicts
            Uri Uri = new Uri(new Uri(string.Format(BUNDLE_URL_SCHEME, AppConfig.AUTOMATION_DOMAIN_NAME)), FormatBundleName(_BundleName, HWUtils.getBuildHash()));
            string Url = Uri.OriginalString;

            Print.Log(string.Format("Try to load bundle {0} from {1}", _BundleName, Url));
            // The version number comes from RemoteConfig for this bundle. Unity's cache downloads
            // again whenever the version differs from the cached one.
            WWW request = WWW.LoadFromCacheOrDownload(Url, RemoteConfig.BundleVersion(_BundleName, _BundleVersion));
            yield return request;

            // Success needs no error text and, for must-loads, a non-null bundle. A non-must load
            // with no error but no bundle stores null in the map.
            if (String.IsNullOrEmpty(request.error) && (request.assetBundle != null || !_Must))
            {
                m_BundleMap[_BundleName] = request.assetBundle;
                Print.Log(string.Format("Successfully downloded asset bundle {0}", _BundleName));

                if (_Success != null) _Success(m_BundleMap[_BundleName], _BundleName);
            }
            else
            {
                Print.LogError(string.Format("Couldn't load bundle: " + Url + ", error: " + request.error));
                // Must-loads never call _Fail; their failures are only logged, and the loop
                // retries.
                if (_Fail != null && !_Must) _Fail(request.error);
            }
            // The slot is released on both outcomes, so waiting coroutines can go ahead.
            m_WaitQueue = false;
            LoadBundleAttemptsCount++;
        } while (_Must && LoadBundleAttemptsCount < LOAD_BUNDLE_ATTEMPTS_COUNT);

        // Only must-loads can reach this count. The error is logged only if, after the last pass,
        // the map still has no usable bundle.
        if (LoadBundleAttemptsCount >= LOAD_BUNDLE_ATTEMPTS_COUNT)
        {

            if (!m_BundleMap.ContainsKey(_BundleName) || m_BundleMap[_BundleName] == null)
            {
                Print.LogError(string.Format("Error loading Bundle. Atempts count = {0}", LoadBundleAttemptsCount));
            }
        }
    }

    /// <summary>
    /// Shows a processing overlay and calls RequestLanguageLoop again each time its callback
    /// reports true. With the default foreground flag every path reports false, so the loop ends
    /// after the first callback arrives.
    /// </summary>
    private IEnumerator RequestLanguageLoopRepeatCoroutine()
    {
        bool m_VoiceIsReady = false;
        bool m_LoadVoiceRequest = true;
        UIProcessing.Instantiate(Language.Get("GAME_LANGUAGE_CHANGED_PROCESSING"));

        while (!m_VoiceIsReady)
        {
            if (m_LoadVoiceRequest)
            {
                m_LoadVoiceRequest = false;
                // Goes through the static instance; the callback can arrive later, from the
                // loading coroutine.
                instance.RequestLanguageLoop((_Request) =>
                {
                    if (!_Request) m_VoiceIsReady = true;
                    else          m_LoadVoiceRequest = true;
                });
            }

            yield return new WaitForEndOfFrame();
        }

        UIProcessing.DestroyInstance();
    }
    
    private void SuccessLoadBundle(AssetBundle _Bundle, string _BundleName, Action<bool> _Done)
    {
        // Records the loaded pack so the next RequestLanguageLoop unloads it.
        m_PrevLangPack = _BundleName;
        if (_Done != null) _Done(false);
    }
    
    private void FailedLoadBundle(string _Error, bool _Foreground, Action<bool> _Done)
    {
        // In the foreground, the overlay is removed and the caller is told to stop. In the
        // background, true asks the caller to try again.
        if (_Foreground)
        {
            UIProcessing.DestroyInstance();
            if (_Done != null)
            {
                _Done(false);
            }
        }
        else
        {
            if (_Done != null) _Done(true);
        }
    }

    private AssetBundle FindAssetInLoadedBundles(string _Path)
    {
        // Dictionary enumeration order decides which bundle wins when more than one holds the
        // path.
        foreach (AssetBundle bundle in m_BundleMap.Values)
        {
            // A null entry in the map is skipped.
            if (bundle != null && bundle.Contains(_Path))
            {
                return bundle;
            }
        }
        return null;
    }
}
