/*
 * Checks how the game fetches, caches and replaces downloaded files: the versions file, the
 * ads-order JSON, per-level asset bundles and cross-promo files. Each test starts a fresh game
 * through GameTest, sometimes with a TestServer. The server's request counts show whether a file
 * came from the net or from Application.temporaryCachePath. Rewriting versions.txt in the server
 * folder between StartGame calls makes a different version appear. Offline tests instead fill the
 * cache by copying files from the server folder next to the test binaries.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class DownloadTests : GameTest {

    /// <summary>
    /// Resolves a name against the game's cache folder, where downloads and the Bundles subfolder
    /// go, so tests can check for or plant cached files.
    /// </summary>
    static string Cached(string file) {
        return Path.Combine(Application.temporaryCachePath, file);
    }

    static string Pictures() {
        // Joins the sprite names of the scene's pictures with spaces for StartsWith checks; a
        // picture without a SpriteRenderer gives null, which string.Join writes as an empty entry.
        return string.Join(" ", Scenes.pictures.Select(p => p.GetComponent<SpriteRenderer>()?.sprite.name));
    }

    void SetVersions(string versions) {
        // Overwrites the server copy of versions.txt, so the next StartGame reads a version
        // different from the one cached.
        File.WriteAllText(Path.Combine(server.folder, "versions.txt"), versions);
    }

    [Fact]
    public void ANewVersionDownloadsAndTheSameVersionUsesTheCache() {
        StartServer();
        StartGame();
        WaitFor(() => File.Exists(Cached("link_and_ads_order2.json")));

        StartGame();
        // The second run is waited on until versions.txt has been requested three times in all;
        // the half-second pause then gives a JSON download time to start, so a count of 1 shows
        // the cached copy was used.
        WaitFor(() => server.Requests("versions.txt") == 3);
        Host.Wait(0.5f);
        Assert.Equal(1, server.Requests("link_and_ads_order2.json"));

        SetVersions("1211");
        StartGame();
        // With the changed versions file the JSON is fetched a second time and its stored version
        // becomes "2".
        WaitFor(() => server.Requests("link_and_ads_order2.json") == 2);
        WaitFor(() => PlayerPrefs.GetString("CurrentJsonVersion") == "2");
    }

    [Fact]
    public void ALevelBundleIsDownloadedCachedAndReplacedOnANewScenesVersion() {
        StartServer();
        StartGame();
        PlayLevel(10);
        Assert.StartsWith("background_6 boot_6 saddle_6", Pictures());
        Assert.True(File.Exists(Cached("Bundles/Level 6.unity3d")));

        StartGame();
        PlayLevel(11);
        Assert.Equal(1, server.Requests("Level 6.unity3d"));

        // A dummy Level 7 bundle planted in the cache must be deleted on the scenes version
        // change, although level 7 is never played here.
        File.WriteAllText(Cached("Bundles/Level 7.unity3d"), "old");
        SetVersions("2111");
        StartGame();
        PlayLevel(10);
        Assert.Equal(2, server.Requests("Level 6.unity3d"));
        Assert.False(File.Exists(Cached("Bundles/Level 7.unity3d")));
        Assert.StartsWith("background_6", Pictures());
    }

    [Fact]
    public void WithoutTheNetTheLoadingScreenGoesBackToTheMenu() {
        StartGame();
        Host.PickLevel("10");
        WaitFor(() => Shows("NoNet"));
        // Offline the loading text stays at 0% before the game goes back to the menu, and no
        // partial bundle is left in the cache.
        Assert.Equal("Downloading 0%", Text("Loading"));
        WaitFor(() => Shows("MenuController"));
        Assert.False(File.Exists(Cached("Bundles/Level 6.unity3d")));
    }

    [Fact]
    public void AMissingLevelOnTheServerShowsTheErrorAndGoesBackToTheMenu() {
        StartServer();
        // Removing the level's bundle from the server copy makes its request answer 404.
        File.Delete(Path.Combine(server.folder, "Level 6.unity3d"));
        StartGame();
        Host.PickLevel("10");
        WaitFor(() => Shows("ErrorWhileDownloading"));
        WaitFor(() => Shows("MenuController"));
    }

    [Fact]
    public void CrossPromoFilesComeThroughTheController() {
        StartServer();
        StartGame();
        AssetsController assets = AssetsController.Instance;
        WaitFor(assets.GetCheckingDone);
        // Before any cross-promo JSON check the accessor returns the string "false".
        Assert.Equal("false", assets.GetJSONFileAsString(Enums.TypeOfFilesForDownload.CROSSPROMO_JSON));

        Host.Click("AssetsController", "CheckAsset", "true", "CROSSPROMO_AB", "0");
        WaitFor(() => assets.getAssetBundle() != null);
        Assert.Equal(new[] { "cross_promo_icon_0", "cross_promo_icon_1" }, assets.getAssetBundle().LoadAllAssets<Sprite>().Select(s => s.name));

        Host.Click("AssetsController", "CheckAsset", "false", "CROSSPROMO_JSON");
        WaitFor(assets.GetCheckingDone);
        Assert.Contains("\"GAMES\"", assets.GetJSONFileAsString(Enums.TypeOfFilesForDownload.CROSSPROMO_JSON));
    }

    [Fact]
    public void OfflineACrossPromoCheckEndsAndKeepsTheCachedBundle() {
        StartGame();
        AssetsController assets = AssetsController.Instance;
        Host.Click("AssetsController", "CheckAsset", "true", "CROSSPROMO_AB", "0");
        WaitFor(assets.GetCheckingDone);

        // The first check ran with nothing cached; copying the bundle in afterwards lets the loop
        // show that repeated offline checks each finish and return the cached bundle.
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "server", "cp.unity3d"), Cached("cp.unity3d"));
        for (int i = 0; i < 2; i++) {
            Host.Click("AssetsController", "CheckAsset", "true", "CROSSPROMO_AB", "0");
            WaitFor(assets.GetCheckingDone);
            Assert.Equal("cp.unity3d", assets.getAssetBundle()?.name);
        }
    }

    [Fact]
    public void AFailedSceneBundleLoadLetsTheNextLevelLoad() {
        StartGame();
        Directory.CreateDirectory(Cached("Bundles"));
        // An empty file cannot load as a bundle; the test expects that failed load of Level 7 not
        // to block loading Level 6 afterwards.
        File.WriteAllText(Cached("Bundles/Level 7.unity3d"), "");
        File.Copy(Path.Combine(System.AppContext.BaseDirectory, "server", "Level 6.unity3d"), Cached("Bundles/Level 6.unity3d"));
        Host.Click("AssetsController", "CheckAsset", "true", "SCENE", "7");
        WaitFor(AssetsController.Instance.GetCheckingDone);

        PlayLevel(10);
        Assert.StartsWith("background_6", Pictures());
    }

    [Fact]
    public void FreeSpaceBeforeSdk18IsNotWrapped() {
        StartGame();
        long free = AssetsController.Instance.GetFreeSpace();
        // deviceSDK is set back to 28 before asserting, so a failing assertion cannot leave 17 in
        // the shared static. Free space can change between the two reads, hence the 1% band: with
        // 1,000,000 free the accepted range is 990,000 to 1,010,000.
        AndroidNativeFunctions.deviceSDK = 17;
        long freeBeforeSdk18 = AssetsController.Instance.GetFreeSpace();
        AndroidNativeFunctions.deviceSDK = 28;
        Assert.InRange(freeBeforeSdk18, free - free / 100, free + free / 100);
    }
}
