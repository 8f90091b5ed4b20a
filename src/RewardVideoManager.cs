using UnityEngine;

/// <summary>
/// Persistent singleton that gets the Android host's answer to a reward video.
/// </summary>
public class RewardVideoManager : MonoBehaviour {

    public static RewardVideoManager Instance { get; private set; }

    public int coinsForVideo = 20;

    void Awake() {
        if (Instance != null) {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }

    /// <summary>
    /// "true" when the video was watched to the end; anything else gives nothing.
    /// </summary>
    public void RewardVideoCompleted(string completed) {
        if (completed == "true") {
            GeneralSettings.coins += coinsForVideo;
            PlayerPrefs.SetInt(GeneralSettings.coinsString, GeneralSettings.coins);
            PlayerPrefs.Save();
        }
    }
}
