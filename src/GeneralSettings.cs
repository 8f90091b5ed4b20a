using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Settings and progress shared by all scenes. Progress and consent are loaded from PlayerPrefs once
/// a run, which is also where the app start is counted.
/// </summary>
public static class GeneralSettings {

    #region Download server

    // The download server; this machine's static server in place of the game's own.
    public static string serverURL = "http://localhost:8000/";

    public static string versionsFileURL { get { return serverURL + "versions.txt"; } }
    public static string linkAndAdsOrderJsonURL { get { return serverURL + "link_and_ads_order2.json"; } }
    public static string crossPromoJsonURL { get { return serverURL + "cross_promotion_hidden_objects.json"; } }
    public static string assetBundleCrossPromo { get { return serverURL + "cp.unity3d"; } }
    // The level number and ".unity3d" follow.
    public static string levelDownloadURL { get { return serverURL + "Level "; } }

    // '*' until the versions file arrives: scenes, ads JSON, cross-promo bundle, cross-promo JSON.
    public static char scenesVersionFromNet = '*';
    public static char jsonVersionFromNet = '*';
    public static char crossPromoVersionFromNet = '*';
    public static char crossPromoJSONVersionFromNet = '*';
    public static bool versionsFileDownloaded;

    #endregion

    #region Levels

    // Scenes; each scene holds two levels, the even one and its time attack.
    public const int numberOfLevels = 15;

    public static int currentLevel;
    public static bool isTimeAttack;
    public static List<string> keysToRepeat = new List<string>();
    public static List<string> keysToNotRepeat = new List<string>();
    public static int[] gameNumberInLevel = new int[numberOfLevels * 2];
    public static int[] points = new int[numberOfLevels * 2];
    public static int coins;
    public static int coinsAddedOnEndOfLevel = 10;

    public const string gameNumberString = "GameNumberInLevel";
    public const string pointsInLevelString = "PointsInLevel";
    public const string coinsString = "coins";

    #endregion

    #region Consent and ads

    // 0 never chosen, 1 non-personalized, 2 personalized ads.
    public static int consentStatus;
    // -1 unknown, 0 inside the European Economic Area, 1 outside it.
    public static int europeanEconomicArea = -1;
    public static int numberOfAppStarts;
    // Nothing in the game sells ad removal.
    public static bool isAdsRemoved = false;
    public static bool showSplash = true;

    public const string consentStatusString = "ConsentStatus";
    public const string europeanEconomicAreaString = "EuropeanEconomicArea";
    public const string numberOfAppStartsString = "NumberOfAppStarts";

    #endregion

    public static bool settingsLoaded;

    public static void LoadSettings() {
        if (settingsLoaded) {
            return;
        }
        settingsLoaded = true;

        for (int i = 0; i < gameNumberInLevel.Length; i++) {
            gameNumberInLevel[i] = PlayerPrefs.GetInt(gameNumberString + (i + 1), 1);
            points[i] = PlayerPrefs.GetInt(pointsInLevelString + (i + 1), 0);
        }
        coins = PlayerPrefs.GetInt(coinsString, 0);
        consentStatus = PlayerPrefs.GetInt(consentStatusString, 0);
        europeanEconomicArea = PlayerPrefs.GetInt(europeanEconomicAreaString, -1);

        numberOfAppStarts = PlayerPrefs.GetInt(numberOfAppStartsString, 0) + 1;
        PlayerPrefs.SetInt(numberOfAppStartsString, numberOfAppStarts);
        PlayerPrefs.Save();
    }
}
