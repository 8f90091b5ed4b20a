/*
 * Picks which interstitial and rewarded-video placements to request from the Android host, and
 * forwards ad, notification and analytics calls to it. One instance lives across scenes. Awake
 * waits for NetworkInformations to report reachability, then waits on AssetsController to fetch
 * the ads JSON. If the JSON arrives, its INTERSTITIALS and VIDEOS lists replace the built-in
 * one-entry order arrays. The Show methods walk those arrays round-robin, each with its own
 * counter, and every native call goes through AndroidNativeFunctions.currentActivity with failures
 * logged, not rethrown.
 */
using System;
using System.Collections;
using SimpleJSON;
using UnityEngine;

public class BannerAndInterstital : MonoBehaviour {

    static BannerAndInterstital _instance;

    /// <summary>
    /// Set by the first instance to Awake; later copies destroy themselves before touching it.
    /// </summary>
    public static BannerAndInterstital Instance { get; private set; }

    private const string INTERSTITIALSString = "INTERSTITIALS";
    private const string VIDEOSString = "VIDEOS";

    private string[] bannerOrderArray;
    private string[] interstitialOrderArray;
    private string[] videoOrderArray;
    private int numberOfBannerShown;
    /// <summary>
    /// Next index into interstitialOrderArray; it wraps to 0 after the last entry.
    /// </summary>
    private int numberOfInterstitialShown;
    /// <summary>
    /// Next index into videoOrderArray; it wraps the same way.
    /// </summary>
    private int numberOfVideosShown;

    private WWW www;
    /// <summary>
    /// Raw ads JSON text, or the string "false" when there was no network or no file came back;
    /// only text other than "false" is parsed.
    /// </summary>
    private string json;

    void Awake() {

        //za neovisnost o novim objektima u sljedecoj sceni - sprecava updateanje
        if (Instance != null) {
            // A copy arriving with a later scene removes itself at once, so the surviving object
            // keeps its counters and parsed arrays.
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;

        // Fallback placements used until a downloaded JSON replaces them, and kept if none does.
        interstitialOrderArray = new string[] { "2" };
        videoOrderArray = new string[] { "6" };

        StartCoroutine(CheckInternetConnection());
    }

    void Start() {
        //provjerava broj pokretanja_da se ads ne inicijalizuju na prvom pokretanju
        if (GeneralSettings.numberOfAppStarts > 1 && !GeneralSettings.isAdsRemoved) {
            LoadAds();
        }
    }

    IEnumerator CheckInternetConnection() {
        // Waiting one frame lets every object loaded with the scene run its Awake before
        // NetworkInformations.Instance is used.
        yield return null;
        NetworkInformations.Instance.SetObserver(this);
        NetworkInformations.Instance.StartCheckInternetReachabilityCoroutine();
    }

    public void NetworkChecked(bool reached) {
        // Removes this type from the observers before starting the download, so one registration
        // leads to one download.
        NetworkInformations.Instance.RemoveObserverByType(typeof(BannerAndInterstital));
        StartCoroutine(DownloadNeededAssets(reached));
    }


    IEnumerator DownloadNeededAssets(bool reached) {

        // Offline, the "false" sentinel skips parsing and keeps the fallback arrays.
        if (!reached) {
            json = "false";

        } else {

            // Waits until any running AssetsController check is done, starts the ads-JSON check,
            // then waits for that one too before reading its result.
            while (!AssetsController.Instance.GetCheckingDone()) {
                yield return null;
            }

            StartCoroutine(AssetsController.Instance.CheckAsset(false, Enums.TypeOfFilesForDownload.ADS_JSON));

            while (!AssetsController.Instance.GetCheckingDone()) {
                yield return null;
            }

            json = AssetsController.Instance.GetJSONFileAsString(Enums.TypeOfFilesForDownload.ADS_JSON);

            if(json == "false") {
                // When no JSON came back, the stored version is reset to "0" and the same check
                // runs once more; a second "false" leaves the fallback arrays in place.
                PlayerPrefs.SetString("CurrentJsonVersion", "0");

                while(!AssetsController.Instance.GetCheckingDone()) {
                    yield return null;
                }

                StartCoroutine(AssetsController.Instance.CheckAsset(false, Enums.TypeOfFilesForDownload.ADS_JSON));

                while(!AssetsController.Instance.GetCheckingDone()) {
                    yield return null;
                }

                json = AssetsController.Instance.GetJSONFileAsString(Enums.TypeOfFilesForDownload.ADS_JSON);
            }
        }
        if (json != "false") {
            ParseJSONElements();
        }
    }

    void ParseJSONElements() {
        var N = JSON.Parse(json);

        // A missing key gives Count 0, leaving an empty array: ShowInterstitial then throws on index
        // 0 (logged) and ShowVideo reports no video.
        interstitialOrderArray = new string[ N[INTERSTITIALSString].Count ];

        for (int i = 0, length = N[INTERSTITIALSString].Count; i < length; i++) {

            // ToString on a SimpleJSON string node returns it with its quotes, so an entry "3"
            // comes out as "\"3\"" and the Replace leaves 3.
            interstitialOrderArray[i] = N[INTERSTITIALSString][i].ToString().Replace("\"", string.Empty);
        }

        videoOrderArray = new string[ N[VIDEOSString].Count ];

        for (int i = 0, length = N[VIDEOSString].Count; i < length; i++) {
            videoOrderArray[i] = N[VIDEOSString][i].ToString().Replace("\"", string.Empty);
        }
    }

    public void ShowInterstitial() {
        if(GeneralSettings.isAdsRemoved) {
            return;
        }

        // Cleared before the native call, so it is cleared even when that call fails.
        GeneralSettings.showSplash = false;

        try {
            // Round-robin: with three entries the indexes go 0, 1, 2, 0. The counter moves only
            // after Call returns, so a failed call tries the same entry next time.
            AndroidNativeFunctions.currentActivity.Call("StartShowInterstitial", interstitialOrderArray[numberOfInterstitialShown]);
            if(numberOfInterstitialShown == interstitialOrderArray.Length - 1) {
                numberOfInterstitialShown = 0;
            } else {
                numberOfInterstitialShown += 1;
            }
        } catch(Exception e) {
            Debug.Log("Error Contacting Android u ShowInterstitial!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u ShowInterstitial!, e.StackTrace: " + e.StackTrace);
        }
    }
    /// <summary>
    /// Unlike ShowInterstitial, this does not check isAdsRemoved and does not use the order array.
    /// </summary>
    public void ShowAdMobStartInterstitial() {
        GeneralSettings.showSplash = false;

        try {
            AndroidNativeFunctions.currentActivity.Call("ShowAdMobStartInterstitial");

        } catch(Exception e) {
            Debug.Log("Error Contacting Android u ShowAdMobStartInterstitial!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u ShowAdMobStartInterstitial!, e.StackTrace: " + e.StackTrace);
        }
    }

    public void ShowVideo() {
        GeneralSettings.showSplash = false;
        try {
            // The runnable runs on the Android UI thread, so the empty-array check and the counter
            // update happen there, not on Unity's thread.
            AndroidNativeFunctions.currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(
            () => {
                if(videoOrderArray != null && videoOrderArray.Length > 0) {
                    AndroidNativeFunctions.currentActivity.Call("StartShowVideo", videoOrderArray[numberOfVideosShown]);
                    if(numberOfVideosShown == videoOrderArray.Length - 1) {
                        numberOfVideosShown = 0;
                    } else {
                        numberOfVideosShown += 1;
                    }
                } else {
                    // With no video placement, the reward flow is told the video did not complete,
                    // the same as when the native call fails.
                    RewardVideoManager.Instance.RewardVideoCompleted("false");
                }
            }));
        } catch(Exception e) {
            Debug.Log("Error Contacting Android u ShowVideo!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u ShowVideo!, e.StackTrace: " + e.StackTrace);
            RewardVideoManager.Instance.RewardVideoCompleted("false");
        }

    }

    public void LoadAds() {
        try {
            AndroidNativeFunctions.currentActivity.Call("LoadAds");
        } catch(Exception ex) {
            Debug.Log("Error Contacting Android u LoadAds! StackTrace: " + ex.StackTrace);
            Debug.Log("Error Contacting Android u LoadAds! Message: " + ex.Message);
        }
    }

    public void SendFirebaseNotifications(bool send) {
        try {
            AndroidNativeFunctions.currentActivity.Call("SendFirebaseNotifications",send);

        } catch(Exception e) {
            Debug.Log("Error Contacting Android u SendFirebaseNotificationToUser!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u SendFirebaseNotificationToUser!, e.StackTrace: " + e.StackTrace);
        }
    }

    public void SendNotificationToUser() {
        try {
            AndroidNativeFunctions.currentActivity.Call("SendNotificationToUser");
            Debug.Log("Poslata poruka iz unity: SendNotificationToUser!");
        } catch(Exception e) {
            Debug.Log("Error Contacting Android u SendNotificationToUser!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u SendNotificationToUser!, e.StackTrace: " + e.StackTrace);
        }
    }

    public void SendFirebaseEvent(string level) {
        try {
            AndroidNativeFunctions.currentActivity.Call("SendFirebaseEvent", level);

        } catch(Exception e) {
            // Only the message is logged here, not the stack trace.
            Debug.Log("Error Contacting Android for Firebase Event!, e.Message: " + e.Message);
        }
    }


}
