/*
 * Fetches four kinds of resources, caches them under the temporary cache path, and loads bundles
 * from disk: a cross-promo asset bundle, two JSON files and one asset bundle per level. CheckAsset
 * compares a one-character version from GeneralSettings with the one saved in PlayerPrefs, then
 * either reuses the cached file or starts DownloadAsset. DownloadAsset waits for a network check
 * that reports back through SetNetworkCheckDone, writes the bytes to disk, saves the new version
 * and may chain into LoadBundleFromDiskCoroutine. The url, pathOnDisk and typeOfAsset fields are
 * set by CheckAsset and read by the later steps, so one check should end before the next starts.
 * Callers poll checkingDone, which CheckAsset clears and the flow sets again when the work
 * succeeds or fails.
 */
using System.Collections;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Persistent singleton component; the coroutines it starts run on this object, which survives
/// scene loads.
/// </summary>
public class AssetsController :  MonoBehaviour {

    #region Singleton

    /// <summary>
    /// Set by Awake to the first instance created; any later copy destroys itself.
    /// </summary>
    public static AssetsController Instance
    {
        get; private set;
    }

    #endregion

    #region Variables

    /// <summary>
    /// Cross-promo bundle after it has loaded; static, and handed out by getAssetBundle only while
    /// no check is running.
    /// </summary>
    static AssetBundle assetBundleVariable;
    static AssetsController _instance;
    Thread m_DecompressThread;
    /// <summary>
    /// False while CheckAsset, a download or a disk load is in progress; polled from outside
    /// through this field or GetCheckingDone.
    /// </summary>
    public bool checkingDone = true;
    const string loadingControllerString = "LoadingController";

    #endregion

    #region Other classes

    LoadingController loadingController;
    AssetBundleCreateRequest bundleLoadRequest;

    #endregion

    #region Other variables

    /// <summary>
    /// Request of the last scene bundle load, kept so that bundle can be unloaded before the next
    /// level loads or by UnloadSceneAssetBundle.
    /// </summary>
    public AssetBundleCreateRequest sceneBundleLoadRequest;

    /// <summary>
    /// Written only by SetNetworkCheckDone; DownloadAsset clears networkCheckDone before each check
    /// and spins until it turns true.
    /// </summary>
    bool networkCheckDone;
    bool networkReachable;

    string pathOnDisk;
    string url;
    string pathOnDiskDecompressed;
    /// <summary>
    /// Set once the cross-promo bundle is loaded, so later checks of that type finish at once
    /// instead of loading it again.
    /// </summary>
    bool crosspromo_AB_loaded;
    Enums.TypeOfFilesForDownload typeOfAsset;

    /// <summary>
    /// Progress from 0 to 1; updated during download only for scenes, set to 1 when a disk load
    /// starts, and reset to 0 for the cross-promo bundle.
    /// </summary>
    public float downloadingProgress;
    public AssetBundle bundleForLocalScenes;
    public AssetBundle bundleForSceneHolders;

    #endregion

    #region Awake

    void Awake()
    {
        // A second copy, e.g. from reloading a scene that contains this object, removes its own
        // GameObject immediately, so only the first instance and its state remain.
        if (Instance != null)
        {
            DestroyImmediate(gameObject);
        }
        else
        {
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }
    }

    #endregion

    #region Listener

    /// <summary>
    /// Network check callback. DownloadAsset waits for networkCheckDone before going on.
    /// </summary>
    public void SetNetworkCheckDone(bool reachable)
    {
        networkCheckDone = true;
        networkReachable = reachable;
    }

    #endregion


    #region Methods

    /// <summary>
    /// determine should Assets Controller download new files or load them from disk,
    /// if versions are the same we don't need to download cc, json or new version of scenes
    /// </summary>
    public IEnumerator CheckAsset(bool loadAfterDownload, Enums.TypeOfFilesForDownload type, int levelNumber = 0)
    {
        // Cleared first so pollers wait; every branch below either sets it back or hands off to a
        // coroutine that does.
        checkingDone = false;
        char versionNumberToCompare = '*';
        string currentVersionKey = string.Empty;
        typeOfAsset = type;

        // wait for the versions file
        float secondsToWait = 4;
        downloadingProgress = 0;
        // Waits up to about 4 seconds of frame time for the versions file; after that it goes on
        // with whatever version characters GeneralSettings holds. At 60 fps this is about 240
        // frames.
        while (!GeneralSettings.versionsFileDownloaded)
        {
            if (secondsToWait > 0)
            {
                secondsToWait -= Time.deltaTime;
                yield return null;
            }
            else if (secondsToWait <= 0)
            {
                break;
            }
        }

        // Each case fills the version character, the PlayerPrefs key, the url and the disk path
        // that DownloadAsset and LoadBundleFromDiskCoroutine read later.
        switch (typeOfAsset)
        {
            case Enums.TypeOfFilesForDownload.CROSSPROMO_AB:
                versionNumberToCompare = GeneralSettings.crossPromoVersionFromNet;
                currentVersionKey = "CurrentCrossPromoVersion";
                url = GeneralSettings.assetBundleCrossPromo;
                pathOnDisk = Application.temporaryCachePath + "/cp.unity3d";
                break;
            case Enums.TypeOfFilesForDownload.ADS_JSON:
                versionNumberToCompare = GeneralSettings.jsonVersionFromNet;
                currentVersionKey = "CurrentJsonVersion";
                url = GeneralSettings.linkAndAdsOrderJsonURL;
                pathOnDisk = Application.temporaryCachePath + "/link_and_ads_order2.json";
                break;
            case Enums.TypeOfFilesForDownload.SCENE:
                versionNumberToCompare = GeneralSettings.scenesVersionFromNet;
                currentVersionKey = "CurrentScenesVersion";
                // For levelNumber 7 the url is the base URL followed by "7.unity3d", and the file
                // is saved as "Bundles/Level 7.unity3d".
                url = GeneralSettings.levelDownloadURL + levelNumber + ".unity3d";

                // DownloadAsset writes into this folder and DeleteAllScenesFromDisk lists it, so
                // it must exist before either runs.
                if (!Directory.Exists(Application.temporaryCachePath + "/Bundles"))
                {
                    Directory.CreateDirectory(Application.temporaryCachePath + "/Bundles");
                }

                pathOnDisk = Application.temporaryCachePath + "/Bundles/Level " + levelNumber + ".unity3d";
                break;
            case Enums.TypeOfFilesForDownload.CROSSPROMO_JSON:
                versionNumberToCompare = GeneralSettings.crossPromoJSONVersionFromNet;
                currentVersionKey = "CurrentCrossPromoJSONVersion";
                url = GeneralSettings.crossPromoJsonURL;
                pathOnDisk = Application.temporaryCachePath + "/cross_promotion_hidden_objects.json";
                break;
            default:
                break;
        }

        // '*' is the starting value, so this branch runs when no case matched or when the
        // GeneralSettings field itself is '*'. No version comparison happens then: a scene uses
        // its cached file or downloads it, the cross-promo bundle loads from disk, and the JSON
        // types finish without a download.
        if (versionNumberToCompare == '*')
        {
            // download scenes for the first time            
            if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
            {
                if (File.Exists(Application.temporaryCachePath + "/Bundles/Level " + levelNumber + ".unity3d"))
                {
                    if (loadAfterDownload)
                    {
                        // Loading goes through a coroutine, which sets checkingDone once the load
                        // has been started.
                        LoadBundleFromDisk();
                    }
                    else
                    {
                        checkingDone = true;
                    }
                }
                else
                {
                    StartCoroutine(DownloadAsset(loadAfterDownload));
                }
            }
            else if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
            {
                // load asset from disk or download if not on disk
                if (crosspromo_AB_loaded == false)
                {
                    // If the file is missing, LoadBundleFromDiskCoroutine resets the saved version
                    // and downloads the bundle again.
                    LoadBundleFromDisk();
                }
                else
                {
                    checkingDone = true;
                }
            }
            else
            {
                checkingDone = true;
            }
        }
        else if (versionNumberToCompare == PlayerPrefs.GetString(currentVersionKey, "0")[0])
        {
            // check if we have all scenes downloaded
            if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
            {
                if (File.Exists(Application.temporaryCachePath + "/Bundles/Level " + levelNumber + ".unity3d"))
                {
                    if (loadAfterDownload)
                    {
                        LoadBundleFromDisk();
                    }
                    else
                    {
                        checkingDone = true;
                    }
                }
                else
                {
                    StartCoroutine(DownloadAsset(loadAfterDownload));
                }
            }
            else if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
            {
                // load asset from disk or download if not on disk
                if (crosspromo_AB_loaded == false)
                {
                    LoadBundleFromDisk();
                }
                else
                {
                    checkingDone = true;
                }
            }
            else
            {
                checkingDone = true;
            }
        }
        else
        {
            // if we need to update
            if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
            {
                // A new scene version deletes every cached level bundle, so older levels are
                // fetched again later instead of being loaded stale; other types simply overwrite
                // their single file.
                DeleteAllScenesFromDisk();
            }
            StartCoroutine(DownloadAsset(loadAfterDownload));
        }
    }

    /// <summary>
    /// Downloads url into pathOnDisk for the current typeOfAsset, then saves that type's version.
    /// It ends with checkingDone set, or passes on to a disk load when loadAfterDownload is true
    /// for a bundle type.
    /// </summary>
    public IEnumerator DownloadAsset(bool loadAfterDownload)
    {
        if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
        {
            long freeSpace = GetFreeSpace();
            // The free space is turned into whole megabytes by integer division. For example, 15
            // MB makes it delete cached level bundles from level 6 up to numberOfLevels, while a
            // result of 0 skips this branch entirely.
            if ((freeSpace / 1024 / 1024) < 20  && (freeSpace / 1024 / 1024) != 0)
            {
                for (int i = 6; i <= GeneralSettings.numberOfLevels; i++)
                {
                    if (File.Exists(Application.temporaryCachePath + "/Bundles/Level " + i + ".unity3d"))
                    {
                        DeleteAssetBundleFromDisk(Application.temporaryCachePath + "/Bundles/Level " + i + ".unity3d");
                    }
                }

                // set error message that app doesn't have free space to download scenes
                if (SceneManager.GetActiveScene().name.Equals(Variables.loadingSceneString))
                {
                    loadingController = GameObject.FindGameObjectWithTag(loadingControllerString).GetComponent<LoadingController>();
                    loadingController.TurnOnErrorWhileDownloadingText();

                    yield return new WaitForSeconds(2);
                    checkingDone = true;

                    // load back to menu
                    loadingController.LoadBackToMenu();
                    yield break;
                }
            }
        }

        // The flag is reset before the observer is registered so a result from an earlier check is
        // not taken for this one.
        networkCheckDone = false;
        NetworkInformations.Instance.SetObserver(this);
        NetworkInformations.Instance.StartCheckInternetReachabilityCoroutine(-1);

        while (!networkCheckDone)
        {
            yield return null;
        }

        // Without network, scene loads started from the loading scene show a message and return to
        // the menu; everything else ends quietly with the cached data.
        if (!networkReachable)
        {
            if (SceneManager.GetActiveScene().name.Equals(Variables.loadingSceneString) && typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
            {
                loadingController = GameObject.FindGameObjectWithTag(loadingControllerString).GetComponent<LoadingController>();

                loadingController.TurnOnNetText();

                yield return new WaitForSeconds(2);
                checkingDone = true;
                loadingController.LoadBackToMenu();
                yield break;
            }

            checkingDone = true;
            yield break;
        }

        WWW www = new WWW(url);
        downloadingProgress = 0;
        float startDownloadTime = Time.realtimeSinceStartup;
        
        // if the download hasn't started after 9 seconds we cancel it
        while (!www.isDone)
        {
            if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
            {
                downloadingProgress = www.progress;
            }

            // The download is cancelled only when progress is still exactly 0 after 9 seconds; a
            // download that has started runs with no time limit.
            if (Time.realtimeSinceStartup - startDownloadTime > 9 && www.progress == 0)
            {
                if (SceneManager.GetActiveScene().name.Equals(Variables.loadingSceneString))
                {
                    loadingController = GameObject.FindGameObjectWithTag(loadingControllerString).GetComponent<LoadingController>();
                    loadingController.TurnOnErrorWhileDownloadingText();
                }

                www.Dispose();
                www = null;

                yield return new WaitForSeconds(2);
                checkingDone = true;

                if (SceneManager.GetActiveScene().name.Equals(Variables.loadingSceneString))
                {
                    // load back to menu
                    loadingController.LoadBackToMenu();
                }

                yield break;
            }

            yield return null;
        }

        // download file
        if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
        {
            downloadingProgress = www.progress;
        }

        // On an error nothing is written and the saved version is left unchanged, so the next
        // check tries the download again.
        if (www.error != null)
        {
            www.Dispose();

            if (SceneManager.GetActiveScene().name.Equals(Variables.loadingSceneString))
            {
                loadingController = GameObject.FindGameObjectWithTag(loadingControllerString).GetComponent<LoadingController>();
                loadingController.TurnOnErrorWhileDownloadingText();

                yield return new WaitForSeconds(2);
                checkingDone = true;

                // load back to menu
                loadingController.LoadBackToMenu();
            }

            checkingDone = true;
            yield break;
        }

        // Overwrites any older file at the same path.
        File.WriteAllBytes(pathOnDisk, www.bytes);

        if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
        {
            // The version is saved only after the file is written, so an interrupted download
            // keeps the old version and is retried on the next check.
            PlayerPrefs.SetString("CurrentCrossPromoVersion", GeneralSettings.crossPromoVersionFromNet.ToString());

            if (loadAfterDownload)
            {
                LoadBundleFromDisk();
            }
            else
            {
                checkingDone = true;
            }
        }
        else if (typeOfAsset == Enums.TypeOfFilesForDownload.ADS_JSON)
        {
            PlayerPrefs.SetString("CurrentJsonVersion", GeneralSettings.jsonVersionFromNet.ToString());
            checkingDone = true;
        }
        else if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
        {
            PlayerPrefs.SetString("CurrentScenesVersion", GeneralSettings.scenesVersionFromNet.ToString());

            if (loadAfterDownload)
            {
                LoadBundleFromDisk();
            }
            else
            {
                checkingDone = true;
            }
        }
        else if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_JSON)
        {
            PlayerPrefs.SetString("CurrentCrossPromoJSONVersion", GeneralSettings.crossPromoJSONVersionFromNet.ToString());
            checkingDone = true;
        }

        // Commits the version keys set above to storage.
        PlayerPrefs.Save();

        if (www != null)
        {
            www.Dispose();
            www = null;
        }

        // Forces a collection to free the downloaded byte buffer.
        System.GC.Collect();
    }

    public void LoadBundleFromDisk()
    {
        StartCoroutine(LoadBundleFromDiskCoroutine());
    }

    /// <summary>
    /// Loads the file at pathOnDisk for the current typeOfAsset. Scene bundles load asynchronously
    /// through sceneBundleLoadRequest, and the cross-promo bundle is stored for getAssetBundle;
    /// JSON types only set checkingDone.
    /// </summary>
    public IEnumerator LoadBundleFromDiskCoroutine()
    {
        downloadingProgress = 1;

        // wait one frame to prevent freeze issue
        yield return null;

        // If the promo bundle file is missing, the saved version is reset to "0" and the file is
        // downloaded again; without the net the check ends with no bundle.
        if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB && !(File.Exists(pathOnDisk)))
        {
            PlayerPrefs.SetString("CurrentCrossPromoVersion", "0");
            PlayerPrefs.Save();
            // Holds off while checkingDone is true; in the CheckAsset flow it is false here, so
            // the retry starts at once. The download runs with the saved version reset to "0".
            while (GetCheckingDone()){
                yield return null;
            }
            StartCoroutine(DownloadAsset(true));
            yield break;
        }


        if (typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
        {
            // The previous scene bundle, if it loaded, is unloaded with its objects before a new one
            // loads, since one bundle file cannot be loaded twice at once.
            if (sceneBundleLoadRequest != null && sceneBundleLoadRequest.assetBundle != null)
            {
                sceneBundleLoadRequest.assetBundle.Unload(true);
            }

            // The load is started but not awaited here; the request is kept in the public
            // sceneBundleLoadRequest, where its bundle can be read once it is done.
            bundleLoadRequest = AssetBundle.LoadFromFileAsync(pathOnDisk);
            sceneBundleLoadRequest = bundleLoadRequest;
        }
        else if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
        {
            bundleLoadRequest = AssetBundle.LoadFromFileAsync(pathOnDisk);
        }

        // Only the cross-promo load resets the progress to 0; scene loads leave it at 1.
        if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB || typeOfAsset == Enums.TypeOfFilesForDownload.SCENE)
        {
            if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
            {
                downloadingProgress = 0;
            }
        }

        if (typeOfAsset == Enums.TypeOfFilesForDownload.CROSSPROMO_AB)
        {
            // Kept in the static field, so the bundle is returned by getAssetBundle from any later
            // call.
            assetBundleVariable = bundleLoadRequest.assetBundle;
            crosspromo_AB_loaded = true;
        }

        checkingDone = true;

        System.GC.Collect();
    }

    public AssetBundle getAssetBundle()
    {
        // Returns null while any check is running, even if a bundle loaded earlier.
        if (checkingDone)
        {
            return assetBundleVariable;
        }
        else
        {
            return null;
        }
    }

    public bool GetCheckingDone()
    {
        return checkingDone;
    }

    // get json file as a string to read it in other classes
    public string GetJSONFileAsString(Enums.TypeOfFilesForDownload type)
    {
        switch (type)
        {
            case Enums.TypeOfFilesForDownload.ADS_JSON:
                if (File.Exists(Application.temporaryCachePath + "/link_and_ads_order2.json"))
                {
                    return File.ReadAllText(Application.temporaryCachePath + "/link_and_ads_order2.json");
                }
                else
                {
                    return "false";
                }
            case Enums.TypeOfFilesForDownload.CROSSPROMO_JSON:
                if (File.Exists(Application.temporaryCachePath + "/cross_promotion_hidden_objects.json"))
                {
                    return File.ReadAllText(Application.temporaryCachePath + "/cross_promotion_hidden_objects.json");
                }
                else
                {
                    return "false";
                }
            default:
                return string.Empty;
        }
    }

    /// <summary>
    /// Unload(true) also destroys the objects loaded from the bundle; the request is cleared and
    /// unused assets released. It does nothing when no scene bundle has been loaded.
    /// </summary>
    public void UnloadSceneAssetBundle()
    {
        if (sceneBundleLoadRequest != null)
        {
            if (sceneBundleLoadRequest.assetBundle != null)
            {
                sceneBundleLoadRequest.assetBundle.Unload(true);
            }
            sceneBundleLoadRequest = null;
            Resources.UnloadUnusedAssets();
            System.GC.Collect();
        }
    }

    public void DeleteAssetBundleFromDisk(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }

    /// <summary>
    /// Directory.GetFiles throws if the Bundles folder is missing; CheckAsset creates it in the
    /// SCENE case before this is called.
    /// </summary>
    public void DeleteAllScenesFromDisk()
    {
        string[] files = Directory.GetFiles(Application.temporaryCachePath + "/Bundles");
        foreach(string s in files)
        {
            File.Delete(s);
        }
    }

    /// <summary>
    /// Reads the free bytes of the cache volume through Android's StatFs: block size times
    /// available blocks. For example, 4096 × 5000 = 20,480,000 bytes, which DownloadAsset turns
    /// into 19 MB, under its 20 MB limit.
    /// </summary>
    public long GetFreeSpace()
    {
        using (AndroidJavaObject stats = new AndroidJavaObject("android.os.StatFs", Application.temporaryCachePath))
        {
            if (AndroidNativeFunctions.GetDeviceInfo().SDK < 18)
            {
                // Before SDK 18 only the int getters exist. The block size is widened before the
                // product, so sizes over 2 GB do not wrap around.
                return System.Convert.ToInt64(stats.Call<int>("getBlockSize")) * stats.Call<int>("getAvailableBlocks");
            }
            // From SDK 18 on, the long getters give the product without any int conversion.
            return stats.Call<long>("getBlockSizeLong") * stats.Call<long>("getAvailableBlocksLong");
        }
    }

    /// <summary>
    /// Checks the same path that CheckAsset uses for the cross-promo bundle.
    /// </summary>
    public bool CheckIfCrosspromoCached()
    {
        if(File.Exists(Application.temporaryCachePath + "/cp.unity3d"))
        {
            return true;
        }

        return false;
    }
    #endregion
}
