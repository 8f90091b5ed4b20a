/*
 * Checks the consent form, ad ordering, reward coins and the singletons kept across scenes, mostly
 * through AndroidNativeFunctions.calls, the recorded strings of the game's native calls. StartGame
 * clears that list, so each check sees only the current run's calls. Answers from the native side,
 * such as SetEeaTrue or RewardVideoCompleted, are fed in with Host.Click on named objects.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuAndAdsTests : GameTest {

    [Fact]
    public void EeaAnswerOpensTheFormAndTheChoiceIsSentOnClose() {
        StartGame();
        // A fresh install asks for the EEA answer at start, and no form shows until that answer
        // arrives.
        Assert.Contains("isEeaLocation(5)", AndroidNativeFunctions.calls);
        Assert.False(Shows("PolicyHolder"));

        Host.Click("ConsentPolicyForm", "SetEeaTrue", "x");
        Assert.True(Shows("PolicyHolder"));
        Host.Click("ConsentPolicyForm", "nonPersonalizedAds");
        Host.Click("ConsentPolicyForm", "CloseConsentPolicyForm");
        // Choosing non-personalized ads and closing saves consent status 1.
        Assert.Equal("saveConsentStatus(1)", AndroidNativeFunctions.calls.Last());
        Assert.False(Shows("PolicyHolder"));

        // Opened again, the form keeps the choice made.
        Host.Click("ConsentPolicyForm", "OpenConsentPolicyForm");
        Host.Click("ConsentPolicyForm", "CloseConsentPolicyForm");
        Assert.Equal("saveConsentStatus(1)", AndroidNativeFunctions.calls.Last());

        // The next start asks nothing, keeps the choice and loads the ads.
        StartGame();
        // With a choice saved, a restart skips the EEA question and makes the LoadAds call.
        Assert.DoesNotContain("isEeaLocation(5)", AndroidNativeFunctions.calls);
        Assert.Contains("LoadAds()", AndroidNativeFunctions.calls);
        Assert.False(Shows("PolicyHolder"));
        Assert.Equal(1, PlayerPrefs.GetInt(GeneralSettings.consentStatusString));
    }

    [Fact]
    public void OutsideTheEeaNoFormOpens() {
        StartGame();
        Host.Click("ConsentPolicyForm", "SetEeaFalse", "x");
        Assert.False(Shows("PolicyHolder"));
        Assert.Equal(1, GeneralSettings.europeanEconomicArea);
    }

    [Fact]
    public void AdsOrderComesFromTheDownloadedJsonAndCycles() {
        StartServer();
        StartGame();
        // The downloaded JSON is in use once CurrentJsonVersion reads "1"; the short wait lets its
        // ad order load before the ads are shown.
        WaitFor(() => PlayerPrefs.GetString("CurrentJsonVersion") == "1");
        Host.Wait(0.3f);

        for (int i = 0; i < 4; i++) {
            Host.Click("BannerAndInterstital", "ShowInterstitial");
        }
        Host.Click("BannerAndInterstital", "ShowVideo");
        Host.Click("BannerAndInterstital", "ShowVideo");

        // Four interstitials give 1, 3, 2 and then 1 again, so the order wraps after three; videos
        // follow their own list.
        Assert.Equal(new[] { "StartShowInterstitial(1)", "StartShowInterstitial(3)", "StartShowInterstitial(2)", "StartShowInterstitial(1)", "StartShowVideo(6)", "StartShowVideo(4)" },
            AndroidNativeFunctions.calls.Where(c => c.StartsWith("StartShow")));
    }

    [Fact]
    public void OfflineTheDefaultsStayAndEachCallReachesAndroid() {
        StartGame();
        // Waits so start-up calls are made before the list is compared as a whole.
        Host.Wait(1);
        BannerAndInterstital ads = BannerAndInterstital.Instance;
        ads.ShowInterstitial();
        ads.ShowInterstitial();
        ads.ShowVideo();
        ads.ShowAdMobStartInterstitial();
        ads.SendFirebaseNotifications(true);
        ads.SendNotificationToUser();
        ads.SendFirebaseEvent("Level 3");

        // Offline every interstitial uses 2 and the video 6, and each call is passed on once, in
        // order, after the start-up EEA query.
        Assert.Equal(new[] { "isEeaLocation(5)", "StartShowInterstitial(2)", "StartShowInterstitial(2)", "StartShowVideo(6)", "ShowAdMobStartInterstitial()",
            "SendFirebaseNotifications(true)", "SendNotificationToUser()", "SendFirebaseEvent(Level 3)" }, AndroidNativeFunctions.calls);
    }

    [Fact]
    public void AWatchedRewardVideoAddsSavedCoins() {
        StartGame();
        // An unfinished video adds nothing; a finished one adds coinsForVideo, which is still
        // there after the restart.
        Host.Click("RewardVideoManager", "RewardVideoCompleted", "false");
        Assert.Equal(0, GeneralSettings.coins);
        Host.Click("RewardVideoManager", "RewardVideoCompleted", "true");

        StartGame();
        Assert.Equal(RewardVideoManager.Instance.coinsForVideo, GeneralSettings.coins);
    }

    [Fact]
    public void EachPersistentSingletonStaysTheFirst() {
        StartGame();
        AssetsController assets = AssetsController.Instance;
        BannerAndInterstital ads = BannerAndInterstital.Instance;
        Font[] fonts = FontManager.NormalFonts;
        object[] others = { NetworkInformations.Instance, AudioSpace.SoundManager.Instance, RewardVideoManager.Instance };

        // Reloading the menu scene must not replace any singleton: each Instance and each font
        // array must stay the one from the first start.
        UnityEngine.SceneManagement.SceneManager.LoadScene(Variables.menuSceneString);
        Host.Wait(0.3f);

        Assert.Same(assets, AssetsController.Instance);
        Assert.Same(assets, GameObject.Find("AssetsController").GetComponent<AssetsController>());
        Assert.Same(ads, BannerAndInterstital.Instance);
        Assert.Same(fonts, FontManager.NormalFonts);
        Assert.Equal("Noto Sans Thai", FontManager.ThaiFonts[0].name);
        // The arrays are compared element by element, in the same order.
        Assert.Equal(others, new object[] { NetworkInformations.Instance, AudioSpace.SoundManager.Instance, RewardVideoManager.Instance });
    }
}
