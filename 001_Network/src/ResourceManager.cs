/*
 * Resolves an image name or URL to a texture, trying a disk cache first, then Unity Resources
 * under "Atlases/" for non-absolute names, then an HTTP GET coroutine for absolute URIs. Each
 * cache key is a 128-bit MD5 of the UTF-8 of the name plus the suffix set. Freshly loaded textures
 * go into an in-memory queue, and Update pumps it each frame: one item at a time is written to
 * disk on a low-priority thread and then recorded in the in-memory index. Only temporary entries
 * are saved to cache.dat, while persistent entries are rebuilt by listing their directory on load.
 * m_CacheItem is shared with the writer thread, and the main thread touches it only after that
 * thread has stopped.
 */
using UnityEngine;
using System.Collections;
using System.IO;
using System;
using System.Collections.Generic;
using System.Threading;

public class ResourceManager : MonoBehaviour
{

    /// <summary>
    /// One index entry. Temporal picks the temp or persistent subdirectory, and LastAcess is a
    /// Unix-tick timestamp used to pick the eviction victim; persistent entries loaded from disk
    /// start at 0.
    /// </summary>
    class CachedFileInfo
    {
        public UInt128 Hash;
        public bool Temporal;
        public long LastAcess;

        public CachedFileInfo(UInt128 _Hash, bool _Temporal, long _LastAcess) {
            Hash = _Hash;
            Temporal = _Temporal;
            LastAcess = _LastAcess;
        }
    }

    /// <summary>
    /// Common shape of a cache read or write: the key, the header stored in front of the raw
    /// pixels, and the texture involved.
    /// </summary>
    abstract class FileRequest
    {
        public UInt128 Hash;
        public RawFileHeader Header;
        public TexturePtr Texture;
    }

    /// <summary>
    /// Filled in synchronously by LoadFileRequestQueue. Result is true only when a texture was
    /// obtained, and Ready is set in its finally block whatever happens.
    /// </summary>
    class LoadFileRequest : FileRequest
    {
        public bool Result;
        public bool Ready;

        public LoadFileRequest(UInt128 _Hash) {
            Hash = _Hash;
        }
    }

    /// <summary>
    /// A pending disk write. Data holds the raw texture bytes, and Temp selects the directory and
    /// whether indexing it dirties cache.dat.
    /// </summary>
    class CacheQueueItem : FileRequest
    {
        public byte[] Data;
        public bool Temp;     
    }

    /// <summary>
    /// Pairs a Texture2D with the release action suited to where it came from: UnloadCallback for
    /// assets from Resources.Load, DestroyCallback for textures created at runtime from raw bytes.
    /// </summary>
    public class TexturePtr
    {
        private Action<Texture2D> Unload { get; set; }
        public Texture2D Ptr { get; private set; }
        public TextureFormat Format { get; private set; }
        public bool IsAsset { get; private set; }

        /// <summary>
        /// Width and Height fall back to 0 once Destroy has cleared Ptr.
        /// </summary>
        public int Width {
            get {
                return Ptr != null ? Ptr.width : 0;
            }
        }

        public int Height {
            get {
                return Ptr != null ? Ptr.height : 0;
            }
        }

        public TexturePtr(Texture2D _Ptr, TextureFormat _Format, Action<Texture2D> _Unload) {
            Ptr = _Ptr;
            Format = _Format;
            Unload = _Unload;
        }

        /// <summary>
        /// Ptr is cleared even when no Unload action is set, so a second call does nothing and the
        /// release runs at most once.
        /// </summary>
        public void Destroy() {
            if (Ptr != null && Unload != null) {
                Unload(Ptr);
            }
            Ptr = null;
        }

        public static void UnloadCallback(Texture2D _Texture) {
            Resources.UnloadAsset(_Texture);
        }

        public static void DestroyCallback(Texture2D _Texture) {
            Texture2D.Destroy(_Texture);
        }
    }

    /// <summary>
    /// SuffixFallback reports the suffix set that actually produced the texture, which can be a
    /// downgraded version of the one requested.
    /// </summary>
    public class LoadTexResult
    {
        public TexturePtr Texture;
        public UISuffixSet SuffixFallback;
    }
             
    
    /// <summary>
    /// Counted only over temporary entries during SaveCacheInfo. Each save that finds more than
    /// this removes just the single least recently accessed temp file; for example, 501 temp
    /// entries drop to 500.
    /// </summary>
    private const int CACHE_FILES_LIMIT = 500;

    public static ResourceManager instance;

    private static string m_CachePath;

    private bool m_IsDirty;

    /// <summary>
    /// Callbacks waiting on an in-flight web download, keyed by URL. A key being present means a
    /// LoadImage coroutine is already running for that URL, so later requests join its list.
    /// </summary>
    private Dictionary<string, List<Action<LoadTexResult>>> m_LoadTexCallbackMap = new Dictionary<string, List<Action<LoadTexResult>>>();
    /// <summary>
    /// Lazily built index, null until the first LoadCacheInfo. Callers check for null and load it
    /// on demand.
    /// </summary>
    private Dictionary<UInt128, CachedFileInfo> m_LocalCache;

    private Thread m_CacheThread;
    /// <summary>
    /// The item the writer thread is saving. It is read back and replaced by ProcessCacheQueue only
    /// when ThreadIsFree reports the thread stopped.
    /// </summary>
    private CacheQueueItem m_CacheItem;
    /// <summary>
    /// Items leave this map only once their write is recorded. Until then InCache reports them as
    /// cached, and LoadFileRequestQueue serves them from memory.
    /// </summary>
    private Dictionary<UInt128, CacheQueueItem> m_CacheQueue = new Dictionary<UInt128, CacheQueueItem>();
    /// <summary>
    /// Stops recursion, since EraseCache calls LoadCacheInfo, which on failure would call
    /// EraseCache again.
    /// </summary>
    private bool m_ErasingAfterLoadError;

    private List<UIStyle> m_PersistentList = new List<UIStyle>();
    /// <summary>
    /// URLs of the prefetched styles. Web downloads of these URLs are cached as persistent, so they
    /// never count toward the eviction limit.
    /// </summary>
    private HashSet<string> m_PersistentSet = new HashSet<string>();

   

    /// <summary>
    /// Sets the cache root before any path helper can run. The singleton is created only in play
    /// mode, so instance stays null in the editor otherwise.
    /// </summary>
    static ResourceManager() {
        m_CachePath = HWPath.TemporaryCachePath;

        if (Application.isPlaying)
        {
            instance = PluginUtility.CreateSinglton<ResourceManager>();
        }

        Print.Log("[ResourceManager] Init cache: " + GetCacheDir());
    }

	/// <summary>
	/// Requires AtlasManager.instance to exist. Each icon style is added with and without the true
	/// flag, then LoadPersistentImages fetches any whose URL is not yet cached.
	/// </summary>
	public void Init () {
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_lottery_win", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_friend"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_friend", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_win", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_lose"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_sitngo_lose", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_win", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_lose"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_tournament_shootout_lose", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_chips", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_chips", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_coins", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_coins", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_tickets", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_tickets", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_bonus_vip", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_purchase_vip", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("notification_chips_box", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_1"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_1", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_2"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_2", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_3"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_3", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_4"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_4", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_5"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_5", true));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_6"));
        m_PersistentList.Add(AtlasManager.instance.PrefetchNotificationIcon("chips_icon_6", true));

        LoadPersistentImages();        
	}

    /// <summary>
    /// A cache hit invokes the callback synchronously, and the Resources path does too. A web load
    /// invokes it later from a coroutine. The callback may receive null from the Resources path, or
    /// a result with a null Texture from the web path.
    /// </summary>
    public void LoadTex(string _Url, bool _IgnoreProxy, UISuffixSet _SuffixSet, Action<LoadTexResult> _OnLoadCallback) {
        Uri uri;
        bool isWebUri = Uri.TryCreate(_Url, UriKind.Absolute, out uri);

        // An absolute URI gets suffix None, so its key depends on the URL alone.
        if (isWebUri) //do not apply suffix for whole url
        {
            _SuffixSet = UISuffixSet.None;
        }

        UInt128 hash = GetHash(_Url, _SuffixSet);
        LoadFileRequest cachRequest = StartLoadFromCache(hash);

        if (cachRequest.Result) {
            if (_OnLoadCallback != null) {
                _OnLoadCallback(new LoadTexResult() {
                    Texture = cachRequest.Texture,
                    SuffixFallback = cachRequest.Header.GetSuffixSet()
                });
            }
        } else if (!isWebUri) {
            StartLoadFromLocalResource(_Url, _SuffixSet, hash, _OnLoadCallback);
        } else {
            // The fourth argument is false for URLs registered by LoadPersistentImages, which
            // stores them in the persistent directory.
            StartLoadFromWeb(_Url, _IgnoreProxy, hash, !m_PersistentSet.Contains(_Url), _OnLoadCallback);
        }
    }
    

	/// <summary>
	/// The queue is pumped before saving, so an item indexed this frame is written to cache.dat in
	/// the same frame.
	/// </summary>
	private void Update () {
        ProcessCacheQueue();
        SaveCacheInfo();
	}

    /// <summary>
    /// Deletes the whole imgcache tree and only logs on failure. Then, if the singleton exists, it
    /// rebuilds an empty index with fresh directories and downloads the persistent images again.
    /// Pending queue items are left as they are.
    /// </summary>
    public static void EraseCache() {
        string cacheDir = GetCacheDir();
        try {
            if (Directory.Exists(cacheDir)) {
                Directory.Delete(cacheDir, true);
            }
            Print.Log("[ResourceManager] Erase cache: " + cacheDir);
        } catch (Exception) {
            Print.LogError("[ResourceManager] Cant erase cache: " + cacheDir);
        }

        if (instance != null) {
            instance.LoadCacheInfo();
            instance.LoadPersistentImages();
        }
    }


    /// <summary>
    /// Layout under the cache root: imgcache/cache.dat, imgcache/temp/&lt;key&gt;,
    /// imgcache/persistent/&lt;key&gt;.
    /// </summary>
    private static string GetLocalCacheDataPath() {
        return HWPath.Combine(GetCacheDir(), "cache.dat");
    }

    /// <summary>
    /// The file name is the key's ToString, which LoadCacheInfo turns back into a key with
    /// UInt128.Parse for persistent files.
    /// </summary>
    private static string GetCachePath(UInt128 _Hash, bool _Temp) {
        return HWPath.Combine(GetCacheDirPath(_Temp), _Hash.ToString());
    }

    private static string GetCacheDirPath(bool _Temp) {
        return HWPath.Combine(GetCacheDir(), _Temp ? "temp" : "persistent");
    }

    private static string GetCacheDir() {
        return HWPath.Combine(m_CachePath, "imgcache");
    }


    /// <summary>
    /// Runs only while no write is in progress. It first indexes the item just written, with the
    /// current timestamp, and removes it from the queue. It then takes whichever entry the
    /// dictionary enumerates first and starts a new thread to write it.
    /// </summary>
    private void ProcessCacheQueue() {
        if (m_CacheQueue != null && ThreadIsFree()) {
            if (m_LocalCache == null) {
                LoadCacheInfo();
            }

            if (m_CacheItem != null) {
                m_LocalCache.Add(m_CacheItem.Hash, new CachedFileInfo(m_CacheItem.Hash, m_CacheItem.Temp, Utility.GetUnixTicksTimeStamp()));
                SetDirtyForCacheInfo(m_CacheItem.Temp);
                m_CacheQueue.Remove(m_CacheItem.Hash);
            }

            m_CacheItem = null;
            foreach (KeyValuePair<UInt128, CacheQueueItem> pair in m_CacheQueue) {
                m_CacheItem = pair.Value;
                break;
            }

            if (m_CacheItem != null) {
                // Drops the existing index entry so the Add after the write does not throw on a
                // duplicate key. This also removes the item from m_CacheQueue, but m_CacheItem
                // still holds it, so the write goes ahead.
                if (m_LocalCache.ContainsKey(m_CacheItem.Hash))
                    DeleteFromCacheInfo(m_CacheItem.Hash);
                m_CacheThread = new Thread(UpdateCacheQueueBackground);
                m_CacheThread.Priority = System.Threading.ThreadPriority.Lowest;
                m_CacheThread.Start();
            }
        }
    }

    /// <summary>
    /// Only temporary entries are written, as 24-byte records: Low, High, then LastAcess, 8 bytes
    /// each. The same pass tracks the temp entry with the smallest LastAcess as the eviction
    /// candidate.
    /// </summary>
    private void SaveCacheInfo() {
        if (m_IsDirty && m_LocalCache != null) {
            try {
                if (!Directory.Exists(GetCacheDir())) {
                    Directory.CreateDirectory(GetCacheDir());
                }
                int tempCnt = 0;
                CachedFileInfo forRemove = null;


                using (FileStream stream = new FileStream(GetLocalCacheDataPath(), FileMode.Create)) {
                    using (BinaryWriter writer = new BinaryWriter(stream)) {
                        foreach (CachedFileInfo value in m_LocalCache.Values) {
                            if (value.Temporal) {
                                writer.Write(value.Hash.Low);
                                writer.Write(value.Hash.High);
                                writer.Write(value.LastAcess);

                                tempCnt++;
                                if ((forRemove == null) || (forRemove.LastAcess > value.LastAcess)) {
                                    forRemove = value;
                                }
                            }
                        }
                    }
                }

                // DeleteFromCacheInfo sets the dirty flag, but the flag is cleared below. The
                // cache.dat just written can therefore still list the evicted key until the next
                // change, and InCache drops that entry later because its file is missing.
                if (tempCnt > CACHE_FILES_LIMIT) {
                    if (forRemove != null) {
                        string path = GetCachePath(forRemove.Hash, forRemove.Temporal);
                        if (File.Exists(path)) {
                            File.Delete(path);
                        }
                        DeleteFromCacheInfo(forRemove.Hash);                    
                    }                                        
                }
            } catch (Exception e) {
                Print.LogError("[ResourceManager] Cant save local cache file: " + e.Message);
            }
        }
        // Cleared even after an exception, so a failed save is not retried until something marks
        // the index dirty again.
        m_IsDirty = false;
    }

    /// <summary>
    /// Without cache.dat, the index starts empty and only the directories are created; files
    /// already in the persistent directory are not listed in that case. With cache.dat, every
    /// record is read as a temp entry, and then each persistent file name is parsed as a key.
    /// </summary>
    private void LoadCacheInfo() {
        m_LocalCache = new Dictionary<UInt128, CachedFileInfo>();
        try {
            if (!File.Exists(GetLocalCacheDataPath())) {
                if (!Directory.Exists(GetCacheDir())) {
                    Directory.CreateDirectory(GetCacheDir());
                }

                string cacheDir = GetCacheDirPath(false);
                if (!File.Exists(cacheDir)) {
                    Directory.CreateDirectory(cacheDir);
                }

                cacheDir = GetCacheDirPath(true);
                if (!File.Exists(cacheDir)) {
                    Directory.CreateDirectory(cacheDir);
                }
            } else {
                int tempCnt = 0;
                int persisentCnt = 0;


                using (FileStream stream = new FileStream(GetLocalCacheDataPath(), FileMode.Open)) {
                    using (BinaryReader reader = new BinaryReader(stream)) {
                        // Reads records until the end of the stream. A truncated record, an
                        // unparsable file name or a key that appears twice throws and lands in the
                        // catch below.
                        while (reader.BaseStream.Position != reader.BaseStream.Length) {
                            CachedFileInfo value = new CachedFileInfo(new UInt128(reader.ReadUInt64(), reader.ReadUInt64()), true, reader.ReadInt64());
                            m_LocalCache.Add(value.Hash, value);
                            ++tempCnt;
                        }
                    }
                }


                // Load persistant chache
                string[] filePathes = Directory.GetFiles(GetCacheDirPath(false));
                foreach (string filePath in filePathes) {
                    CachedFileInfo info = new CachedFileInfo(UInt128.Parse(Path.GetFileName(filePath)), false, 0);
                    m_LocalCache.Add(info.Hash, info);
                    ++persisentCnt;
                }

                Print.Log("[ResourceManager] Load " + tempCnt + " tempory and " + persisentCnt + " persistant files");
            }
        } catch (Exception e) {
            Print.LogError("[ResourceManager] Init cache error! (" + e.Message + ")");
            // EraseCache calls LoadCacheInfo again on the instance, so after a failure the index
            // restarts empty with freshly created directories. A failure during that reload keeps
            // the empty index.
            if (!m_ErasingAfterLoadError) {
                m_ErasingAfterLoadError = true;
                try {
                    ResourceManager.EraseCache();
                } finally {
                    m_ErasingAfterLoadError = false;
                }
            }
        }
    }

    /// <summary>
    /// Removes the key from both the pending queue and the index. Cache files are left on disk;
    /// callers delete them where needed.
    /// </summary>
    private void DeleteFromCacheInfo(UInt128 _Hash) {
        if (m_LocalCache == null) {
            LoadCacheInfo();
        }

        try {
            m_CacheQueue.Remove(_Hash);
            CachedFileInfo value = null;
            if (m_LocalCache.TryGetValue(_Hash, out value)) {
                m_LocalCache.Remove(_Hash);
            }
            if (value != null) {
                SetDirtyForCacheInfo(value.Temporal);
            }

        } catch (Exception e) {
            Print.LogError("[ResourceManager] Remove cache exception: " + e.Message + ", hash: " + _Hash);
        }
    }

    /// <summary>
    /// Persistent entries never need a save because cache.dat holds only temp entries.
    /// </summary>
    private void SetDirtyForCacheInfo(bool _IsTemp) {
        if (_IsTemp == true) {
            m_IsDirty = true;
        }
    }

    /// <summary>
    /// Stopped also covers a write that failed, since the thread body catches and logs its own
    /// exceptions.
    /// </summary>
    private bool ThreadIsFree() {
        return (m_CacheThread == null) || (m_CacheThread.ThreadState == System.Threading.ThreadState.Stopped);
    }

    /// <summary>
    /// Writes the header bytes followed by the raw texture bytes, with no lock. This relies on the
    /// main thread leaving m_CacheItem alone until the thread stops. A failed write is still
    /// indexed by ProcessCacheQueue, and InCache later drops the entry if the file is absent.
    /// </summary>
    private void UpdateCacheQueueBackground() {
        if (m_CacheItem != null) {
            try {
                string path = GetCachePath(m_CacheItem.Hash, m_CacheItem.Temp);

                using (FileStream stream = File.Create(path)) {
                    byte[] headerBytes = m_CacheItem.Header.GetBytes();
                    byte[] textureData = m_CacheItem.Data;

                    stream.Write(headerBytes, 0, headerBytes.Length);
                    stream.Write(textureData, 0, textureData.Length);
                }
            } catch (System.Exception e) {
                Print.LogError("[ResourceManager] Exception while save cache file: " + e.Message);
            }
        }
    }

    /// <summary>
    /// Each URL is added to m_PersistentSet before LoadTex runs, so StartLoadFromWeb sees it and
    /// stores the download as non-temporary.
    /// </summary>
    private void LoadPersistentImages() {
        foreach (UIStyle style in m_PersistentList) {
            string url = AtlasManager.instance.ImageRequest2Url(style.StateNormal.SpriteRequest);
            if(!m_PersistentSet.Contains(url)) {
                m_PersistentSet.Add(url);
            }

            if (!InCache(GetHash(url, UISuffixSet.None))) {
                LoadTex(url, false, UISuffixSet.None, (LoadTexResult _Result) => {
                    Print.Log("[ResourceManager] Persistent image loaded: " + url);
                });
            }
        }
    }

    /// <summary>
    /// Clears the outputs and loads on the calling thread. Ready is true again by the time this
    /// returns.
    /// </summary>
    private void LoadCachedImageData(LoadFileRequest _Request) {
        _Request.Ready = false;
        _Request.Texture = null;

        LoadFileRequestQueue(_Request);
    }

    /// <summary>
    /// A hit refreshes LastAcess and marks the index dirty, so the least-recently-used order
    /// survives a restart. An entry whose file has vanished is dropped and counts as a miss. Items
    /// still waiting to be written count as hits.
    /// </summary>
    private bool InCache(UInt128 _Hash) {
        if (m_LocalCache == null) {
            LoadCacheInfo();
        }

        if (m_LocalCache.ContainsKey(_Hash)) {
            CachedFileInfo info = m_LocalCache[_Hash];
            info.LastAcess = Utility.GetUnixTicksTimeStamp();

            if (!File.Exists(GetCachePath(info.Hash, info.Temporal))) {
                DeleteFromCacheInfo(info.Hash);
                return false;
            }

            SetDirtyForCacheInfo(info.Temporal);
            return true;
        }

        return m_CacheQueue.ContainsKey(_Hash);        
    }
    
    /// <summary>
    /// The raw bytes are copied now because the texture may be destroyed before the write happens.
    /// A key already queued makes Dictionary.Add throw ArgumentException, which is logged, so the
    /// first queued copy wins.
    /// </summary>
    private void PushCacheInQueue(UInt128 _Hash, TexturePtr _Texture, UISuffixSet _SuffixSet, bool _Temporal) {
        try {
            byte[] imageData = _Texture.Ptr.GetRawTextureData();
            if (imageData != null && imageData.Length > 0) {
                m_CacheQueue.Add(_Hash, new CacheQueueItem() {
                    Hash = _Hash,
                    Texture = _Texture,
                    Temp = _Temporal,
                    Header = new RawFileHeader(_Texture.Ptr, _Texture.Format, _SuffixSet), 
                    Data = imageData
                });
            }

        } catch (ArgumentException e) {
            Print.LogError("[ResourceManager] Key \"" + _Hash + "\"" + e.Message);
        }
    }
    
    /// <summary>
    /// Tries the suffix sets in the order DowngradedVersionsForSprites yields them and stops at the
    /// first that loads. If none load, it logs and returns a null result.
    /// </summary>
    private bool LoadSpriteTex(string _Name, UISuffixSet suffixSet, out LoadTexResult _Result) {        
        foreach (var set in suffixSet.DowngradedVersionsForSprites()) {
            if (LoadTexture(_Name, set, out _Result))
                return true;
        }
        Print.LogError("[ResourceManager] Couldn't find resource: " + _Name);
        _Result = null;
        return false;
    }

    private bool LoadTexture(string _Name, UISuffixSet _SuffixeSet, out LoadTexResult _Result) {
        // The path is "Atlases/" plus the name plus the suffix set's string form, e.g. a name
        // "btn" and a suffix set that prints as "_hd" would give "Atlases/btn_hd".
        UnityEngine.Object obj = Resources.Load("Atlases/" + _Name + _SuffixeSet);
        // A TextAsset holds encoded image bytes. After decoding them into a new texture, the
        // TextAsset itself is unloaded.
        if (obj is TextAsset)
        {
            TexturePtr texture = null;
            if (ImageUtility.Decode((obj as TextAsset).bytes, true, out texture))
            {
                _Result = new LoadTexResult()
                {
                    Texture = texture,
                    SuffixFallback = _SuffixeSet
                };
            }
            else
            {
                _Result = null;
            }
            Resources.UnloadAsset(obj);
        }
        else if (obj is Texture2D)
        {
            // A Texture2D asset is used directly, so its TexturePtr releases it with
            // Resources.UnloadAsset rather than Destroy.
            Texture2D texture = obj as Texture2D;
            _Result = new LoadTexResult()
            {
                Texture = new TexturePtr(texture, texture.format, TexturePtr.UnloadCallback),
                SuffixFallback = _SuffixeSet
            };
        } else
        {
            _Result = null;
        }
        return _Result != null;
    }
    
    /// <summary>
    /// A key not in the index but still queued is served from memory. Its texture is rebuilt from
    /// the queued raw bytes only if the original was destroyed, and is then shared by later
    /// requests. An indexed key reads the header and then the remaining bytes from its file.
    /// Apply(false, true) uploads the pixels and makes the texture no longer readable from script.
    /// </summary>
    private void LoadFileRequestQueue(LoadFileRequest _Request) {
        try {
            CachedFileInfo info = null;

            if (!m_LocalCache.TryGetValue(_Request.Hash, out info)) {
                if (m_CacheQueue.ContainsKey(_Request.Hash)) {
                    CacheQueueItem item = m_CacheQueue[_Request.Hash];
                    if (item.Texture.Ptr == null) {
                        Texture2D texture = new Texture2D(item.Header.Width, item.Header.Height, item.Header.Format, false);
                        texture.LoadRawTextureData(item.Data);
                        texture.Apply(false, true);
                        item.Texture = new TexturePtr(texture, item.Header.TargetFormat, TexturePtr.DestroyCallback);
                    }
                    _Request.Texture = item.Texture;
                    _Request.Header = item.Header;
                    _Request.Result = true;
                } else {
                    // Neither indexed nor queued. The catch turns this into Result false, so
                    // StartLoadFromCache drops the key.
                    throw new Exception("No key in local cache: " + _Request.Hash);
                }
            } else {
                string path = GetCachePath(_Request.Hash, info.Temporal);

                if (File.Exists(path)) {
                    using (FileStream stream = File.OpenRead(path)) {
                        int headerSize;
                        RawFileHeader header = RawFileHeader.ReadFromStream(stream, out headerSize);

                        // The pixel payload is everything after the header, so a file holding only
                        // a header gives zero bytes and is treated as a failure.
                        byte[] data = new byte[stream.Length - headerSize];
                        if (data.Length == 0) {
                            throw new Exception("No texture data provided to LoadRawTextureData: " + _Request.Hash);
                        }

                        stream.Read(data, 0, data.Length);

                        _Request.Header = header;

                        Texture2D texture = new Texture2D(header.Width, header.Height, header.Format, false);
                        texture.LoadRawTextureData(data);
                        texture.Apply(false, true);

                        _Request.Texture = new TexturePtr(texture, header.TargetFormat, TexturePtr.DestroyCallback);
                    }
                    _Request.Result = true;
                } else {
                    _Request.Result = false;
                }
            }
        } catch (Exception e) {
            Print.LogError("[ResourceManager] LoadCachedImageData exception: " + e.Message);
            _Request.Result = false;
        } finally {
            _Request.Ready = true;
        }
    }
    
    /// <summary>
    /// MD5 of the UTF-8 bytes of the URL plus the suffix set's Set, packed into 16 bytes. If
    /// hashing throws, the result is a default key, so every such failure shares one key.
    /// </summary>
    private UInt128 GetHash(string _Url, UISuffixSet _SuffixSet) {
        try {
            System.Text.UTF8Encoding encoder = new System.Text.UTF8Encoding();
            MD5Utility.MD5 md5 = MD5Utility.MD5.Create();
            byte[] bb = encoder.GetBytes(_Url + _SuffixSet.Set);
            byte[] hash = md5.ComputeHash(bb);
            UInt128 key = new UInt128(hash);
            return key;
        } catch (Exception) {
            return new UInt128();
        }
    }

    /// <summary>
    /// Returns Ready with Result false on a miss. When a hit fails to load, the index entry is
    /// removed so the next request reloads from the source; the file on disk stays until it is
    /// overwritten.
    /// </summary>
    private LoadFileRequest StartLoadFromCache(UInt128 _Key) {
        LoadFileRequest result = new LoadFileRequest(_Key);
        if (!InCache(_Key)) {
            result.Ready = true;
            result.Result = false;
            return result;
        }
        
        LoadCachedImageData(result);
        
        if(result.Result == false) {
            DeleteFromCacheInfo(_Key);
        }

        return result;
    }

    /// <summary>
    /// On success the texture is queued as persistent, keyed by the requested suffix set but with a
    /// header that records the suffix that actually matched. The callback runs even on failure,
    /// with null.
    /// </summary>
    private void StartLoadFromLocalResource(string _Url, UISuffixSet _SuffixSet, UInt128 _Hash, Action<LoadTexResult> _OnLoadCallback) {
        LoadTexResult resourceRequest = null;
        if (LoadSpriteTex(_Url, _SuffixSet, out resourceRequest)) {
            PushCacheInQueue(_Hash, resourceRequest.Texture, resourceRequest.SuffixFallback, false);
        }
        
        if (_OnLoadCallback != null)
        {
            _OnLoadCallback(resourceRequest);
        }
    } //StartLoadFromLocalResource

    /// <summary>
    /// Only the first request for a URL starts LoadImage. Later ones just add their callback until
    /// that download finishes.
    /// </summary>
    private void StartLoadFromWeb(string _Url, bool _IgnoreProxy, UInt128 _Hash, bool _Temporal, Action<LoadTexResult> _OnLoadCallback) {
        bool loadStarted = false;
        if (!m_LoadTexCallbackMap.ContainsKey(_Url)) {
            m_LoadTexCallbackMap[_Url] = new List<Action<LoadTexResult>>();
        } else {
            loadStarted = true;
        }
        m_LoadTexCallbackMap[_Url].Add(_OnLoadCallback);

        if (!loadStarted) {
            StartCoroutine(LoadImage(_Url, _IgnoreProxy, _Hash, _Temporal));
        }
    }

    private IEnumerator LoadImage(string _Url, bool _IgnoreProxy, UInt128 _Hash, bool _Temporal) {
        // A random "hash" query parameter makes every request URL unique, while the cache key
        // still comes from the unmodified _Url.
        string remoteUrl = UrlTools.HttpUtility.AddParam(_Url, "hash", Utility.RandomHash());

        HttpManager.Request asset = null;
        yield return HttpManager.GETCoroutine("load texture from web", remoteUrl, (HttpManager.Request response) => { asset = response; }, _IgnoreProxy, false);

        LoadTexResult result = new LoadTexResult();
        // On a failed request or decode, result.Texture stays null and nothing is queued. Every
        // waiting callback receives that same result object.
        if (asset != null && string.IsNullOrEmpty(asset.error) && ImageUtility.Decode(asset.bytes, true, out result.Texture))
        {
            PushCacheInQueue(_Hash, result.Texture, UISuffixSet.None, _Temporal);            
        }

        List<Action<LoadTexResult>> callbacks = null;
        if(m_LoadTexCallbackMap.TryGetValue(_Url, out callbacks)) {
            // The list is removed before the callbacks run, so a callback that calls LoadTex for
            // the same URL finds no pending download. It is then served from the queue, or starts
            // a new download if nothing was queued.
            m_LoadTexCallbackMap.Remove(_Url);

            if (callbacks != null) {
                foreach (Action<LoadTexResult> callback in callbacks) {
                    if (callback != null)
                        callback(result);
                }
            }
        }
        
    } //LoadImage

} //ResourceManager
