/// <summary>
/// Scene names and the flags of the running game.
/// </summary>
public static class Variables {

    public const string menuSceneString = "MenuScene";
    public const string loadingSceneString = "LoadingScene";
    // The scene number follows: levels 0 and 1 play "Level 1".
    public const string gameSceneString = "Level ";

    public static bool startGame;
    public static bool testLanguagesStatic;
    public static bool isMovingZoomedImage;
    public static bool isZooming;
}
