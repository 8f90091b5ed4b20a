// The host's part: the objects of each scene, as the game's scene files hold them.
using System.Collections.Generic;
using Anima2D;
using AudioSpace;
using Lanredor.MenuScene;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Host.Start sets Build as Player.sceneBuilder; texts and pictures collect what Host.Screen prints
/// from the scenes built.
/// </summary>
public static class Scenes {

    // Seconds of a time attack level.
    public static int timeAttackSeconds = 30;
    /// <summary>
    /// Each level makes this many hidden objects, so every SceneWords row that is used needs at
    /// least 12 words or words[i] throws.
    /// </summary>
    const int hiddenObjectsInScene = 12;

    /// <summary>The texts of the scenes built, for the host to print those on screen.</summary>
    public static readonly List<Text> texts = new List<Text>();
    /// <summary>The background and hidden objects of the level scene last built.</summary>
    public static readonly List<GameObject> pictures = new List<GameObject>();

    public static void Build(string scene) {
        // Unity's equality makes a destroyed Text equal null, so labels whose objects are gone are
        // dropped before the new scene adds its own.
        texts.RemoveAll(t => t == null);
        if (scene == Variables.menuSceneString) {
            BuildMenu();
        } else if (scene == Variables.loadingSceneString) {
            BuildLoading();
        } else {
            // Any other name is a level scene: the number after gameSceneString. Level 5 becomes
            // scene 5 / 2 + 1 = 3 in LoadingController, so this builds scene 3 from word row 2; a
            // suffix that is not a number throws.
            BuildLevel(int.Parse(scene.Substring(Variables.gameSceneString.Length)));
        }
    }

    static GameObject Make(string name, Transform parent = null, bool active = true) {
        GameObject go = new GameObject(name);
        go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// Every label goes into texts; Host.Screen prints it only while it is active in the hierarchy
    /// and its text is not empty.
    /// </summary>
    static Text MakeText(string name, Transform parent, string text = "", bool active = true) {
        Text label = Make(name, parent, active).AddComponent<Text>();
        label.text = text;
        texts.Add(label);
        return label;
    }

    static void BuildMenu() {
        Make("AssetsController").AddComponent<AssetsController>();
        // NetworkInformations and RewardVideoManager destroy a second copy in Awake, so rebuilding
        // the menu keeps the first ones and their state.
        Make("NetworkInformations").AddComponent<NetworkInformations>();
        Make("BannerAndInterstital").AddComponent<BannerAndInterstital>();
        Make("RewardVideoManager").AddComponent<RewardVideoManager>();
        GameObject sound = Make("SoundManager");
        sound.AddComponent<SoundManager>().soundCorrect = sound.AddComponent<AudioSource>();
        FontManager fonts = Make("FontManager").AddComponent<FontManager>();
        fonts.normalFonts = new Font[] { new Font("Roboto"), new Font("Roboto Bold") };
        fonts.thaiFonts = new Font[] { new Font("Noto Sans Thai") };

        GameObject menu = Make("MenuController");
        MakeText("Title", menu.transform, "Hidden objects: pick a level");
        // Host.PickLevel looks for an object of this name to tell that the menu is up, and calls
        // StartLevel on this component.
        MenuController menuController = menu.AddComponent<MenuController>();

        GameObject form = Make("ConsentPolicyForm");
        ConsentPolicyForm consent = form.AddComponent<ConsentPolicyForm>();
        consent.gameController = menuController;
        // The holder starts inactive, so the consent texts under it stay off the printed screen
        // until something activates it.
        consent.policyHolder = Make("PolicyHolder", form.transform, false);
        MakeText("ConsentQuestion", consent.policyHolder.transform, "We care about your privacy. Which ads may we show you?");
        consent.greenButtonYes = MakeText("PersonalizedAds", consent.policyHolder.transform, "[x] Personalized ads").gameObject;
        consent.greenButtonNo = MakeText("NonPersonalizedAds", consent.policyHolder.transform, "[x] Non-personalized ads").gameObject;
        menuController.consentPolicyForm = consent;
    }

    static void BuildLoading() {
        GameObject loading = Make("LoadingController");
        loading.tag = "LoadingController";
        LoadingController controller = loading.AddComponent<LoadingController>();
        controller.downloadingText = MakeText("Loading", loading.transform, "Loading...");
        // The error and no-net texts start inactive; TurnOnErrorWhileDownloadingText and
        // TurnOnNetText activate them, which puts them on the printed screen.
        controller.errorWhileDownloadingText = MakeText("ErrorWhileDownloading", loading.transform, "Error while downloading the level", false).gameObject;
        controller.netText = MakeText("NoNet", loading.transform, "No internet connection", false).gameObject;
    }

    static void BuildLevel(int sceneNumber) {
        // The tag lets Camera.main find this camera for RaycastFunct2D, which turns a screen point
        // into a world point.
        Make("Main Camera").AddComponent<Camera>().gameObject.tag = "MainCamera";
        // pictures holds only this level's objects: the background first, then the 12 hidden
        // objects in row order.
        pictures.Clear();

        GameObject controllerObject = Make("GameController");
        GameControllerBaseClass controller = controllerObject.AddComponent<GameControllerBaseClass>();
        controllerObject.AddComponent<AudioSource>().Play();
        // This is set before the controller's Start copies TimeInt into timeLeft; in time attack,
        // Update counts down from 30, and 29.4 seconds left shows as 30.
        controller.TimeInt = timeAttackSeconds;
        controller.menuManager = Make("MenuManager").AddComponent<MenuManager>();

        // Game > Level > LevelXGameXBaseClass: the level hides its grandparent when it is won.
        GameObject game = Make("Game");
        GameObject level = Make("Level", game.transform);
        LevelXGameXBaseClass levelScript = Make("LevelXGameXBaseClass", level.transform).AddComponent<LevelXGameXBaseClass>();
        levelScript.gameController = controller;

        BundleImporter importer = Make("BundleImporter", game.transform).AddComponent<BundleImporter>();
        GameObject background = Make("Background", game.transform);
        // At z 10 the background sits behind the row, and its 1000-unit box spans x -500 to 500,
        // covering every hidden object from x 0 to 110.
        background.transform.position = new Vector3(0, 100, 10);
        background.AddComponent<BoxCollider2D>().size = new Vector2(1000, 1000);
        background.AddComponent<SpriteRenderer>();
        pictures.Add(background);
        // Sprite ids follow the pictures order: 0 for the background and i + 1 for hidden object
        // i, so 1 to 12.
        importer.spriteReferences.Add(new BundleImporter.SpritesReference { objectRef = background, bundleSpriteId = 0 });

        // Hidden objects stand in a row; their colliders are off until their word is listed.
        // The last one is an Anima2D sprite mesh.
        string[] words = LanguageManager.SceneWords[sceneNumber - 1];
        controller.hiddenObjectsInThisGame = new GameObject[hiddenObjectsInScene];
        for (int i = 0; i < hiddenObjectsInScene; i++) {
            // The word is both the object's name, which Host.Tap and Click look up with
            // GameObject.Find, and its HiddenObject key.
            GameObject hidden = Make(words[i], game.transform);
            // The objects stand 10 units apart with 5-unit boxes, so object 3 spans x 27.5 to 32.5
            // and no two boxes overlap.
            hidden.transform.position = new Vector3(i * 10, 0, 0);
            hidden.AddComponent<BoxCollider2D>().size = new Vector2(5, 5);
            hidden.GetComponent<Collider2D>().enabled = false;
            hidden.AddComponent<HiddenObject>().hiddenObjectName = words[i];
            hidden.AddComponent<FadeOutScript>();
            if (i < hiddenObjectsInScene - 1) {
                hidden.AddComponent<SpriteRenderer>();
            } else {
                hidden.AddComponent<SpriteMeshInstance>();
            }
            Make("EffectsHolder", hidden.transform).AddComponent<ParticleSystem>();
            // The pivot is placed in world space, 3 units above its object; Host.Picture reports
            // an inactive EffectsHolder as effects off.
            Make("Pivot", Make("AnimationHolder", hidden.transform).transform).transform.position = new Vector3(i * 10, 3, 0);
            controller.hiddenObjectsInThisGame[i] = hidden;
            pictures.Add(hidden);
            importer.spriteReferences.Add(new BundleImporter.SpritesReference { objectRef = hidden, bundleSpriteId = i + 1 });
        }
        importer.hiddenObjectsInThisGame = controller.hiddenObjectsInThisGame;

        GameObject gamePlay = Make("GamePlay");
        controller.menus.gamePlay = gamePlay;
        controller.item1text = MakeText("Item1", gamePlay.transform);
        controller.item2text = MakeText("Item2", gamePlay.transform);
        controller.item3text = MakeText("Item3", gamePlay.transform);
        controller.hint = Make("Hint", gamePlay.transform);
        controller.bingos.bingo = Make("Bingo", gamePlay.transform);
        controller.bingos.bingoStateHash = 1;
        controller.bingoAnimator = controller.bingos.bingo.AddComponent<Animator>();
        controller.bingoMultiplierText = MakeText("BingoMultiplier", controller.bingos.bingo.transform);

        // HighScore starts inactive, and GameObject.Find skips inactive objects, so
        // Host.PickLevel's click reaches LoadMenu only once a finished level has shown this menu.
        GameObject highScore = Make("HighScore", null, false);
        highScore.AddComponent<Animator>();
        HighScoreMenu highScoreMenu = highScore.AddComponent<HighScoreMenu>();
        highScoreMenu.finishHolder = Make("FinishHolder", highScore.transform, false);
        highScoreMenu.pointsText = MakeText("Points", highScoreMenu.finishHolder.transform);
        highScoreMenu.coinsText = MakeText("Coins", highScoreMenu.finishHolder.transform);
        controller.menus.highScore = highScore;
        levelScript.highScoreScript = highScoreMenu;
    }
}
