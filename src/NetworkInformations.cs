using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;

/// <summary>
/// Persistent singleton that checks whether the download server is reachable by downloading the
/// versions file, stores the versions it holds and tells each observer the result.
/// </summary>
public class NetworkInformations : MonoBehaviour {

    public static NetworkInformations Instance { get; private set; }

    // Seconds a check waits for the versions file when the caller names no time.
    const int defaultSecondsToWait = 5;

    List<MonoBehaviour> observers = new List<MonoBehaviour>();

    void Awake() {
        if (Instance != null) {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    public void SetObserver(MonoBehaviour observer) {
        if (!observers.Contains(observer)) {
            observers.Add(observer);
        }
    }

    public void RemoveObserverByType(Type type) {
        observers.RemoveAll(observer => observer.GetType() == type);
    }

    /// <summary>
    /// A negative number of seconds waits for as long as the request takes.
    /// </summary>
    public void StartCheckInternetReachabilityCoroutine(int secondsToWait = defaultSecondsToWait) {
        StartCoroutine(CheckInternetReachability(secondsToWait));
    }

    IEnumerator CheckInternetReachability(int secondsToWait) {
        WWW www = new WWW(GeneralSettings.versionsFileURL);
        float startTime = Time.realtimeSinceStartup;

        while (!www.isDone && (secondsToWait < 0 || Time.realtimeSinceStartup - startTime < secondsToWait)) {
            yield return null;
        }

        // The net is reachable when the versions file has arrived.
        bool reachable = www.isDone && www.error == null;
        if (reachable) {
            // One character for each of scenes, ads JSON, cross-promo bundle and cross-promo JSON.
            string versions = Encoding.ASCII.GetString(www.bytes);
            GeneralSettings.scenesVersionFromNet = versions[0];
            GeneralSettings.jsonVersionFromNet = versions[1];
            GeneralSettings.crossPromoVersionFromNet = versions[2];
            GeneralSettings.crossPromoJSONVersionFromNet = versions[3];
            GeneralSettings.versionsFileDownloaded = true;
        }
        www.Dispose();

        foreach (MonoBehaviour observer in observers.ToList()) {
            if (observer is AssetsController) {
                ((AssetsController)observer).SetNetworkCheckDone(reachable);
            } else if (observer is BannerAndInterstital) {
                ((BannerAndInterstital)observer).NetworkChecked(reachable);
            }
        }
    }
}
