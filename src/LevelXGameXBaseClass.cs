/*
 * Runs one round of the hidden-object game. Start gives each hidden object its translated word,
 * and after a short delay the round builds and shuffles a name-to-word dictionary. On even levels
 * the dictionary is narrowed to the objects this game number uses, and two words are carried into
 * the next game. Update checks the win condition every frame and treats a single-finger tap as a
 * guess, scoring found objects through gameController. On a win, SetWinParameters advances the
 * game number, adds points and coins, saves them to PlayerPrefs and opens the high score menu.
 * Shared state lives in GeneralSettings (level, game number per level, the keysToRepeat and
 * keysToNotRepeat lists) and in Variables.startGame, which gates Update.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using AudioSpace;

/// <summary>
/// Per-level game logic component that works on the objects and UI held by gameController.
/// </summary>
public class LevelXGameXBaseClass : MonoBehaviour
{

    public GameControllerBaseClass gameController;
    public HighScoreMenu highScoreScript;

    int currentLevel;
    /// <summary>
    /// Name and word of the last object found, passed to gameController.ChangeObjectInList.
    /// </summary>
    string key;
    string value;
    int pointsPerObject;
    Transform pivot;
    Transform result;
    /// <summary>
    /// Names of the hidden objects used in this round, in shuffled order; the first three are shown
    /// as words at the start.
    /// </summary>
    List<string> keys;

    /// <summary>
    /// Delay in seconds before the dictionary is built and taps count.
    /// </summary>
    private const float startGameTime = 1.5f;

    void OnValidate()
    {
        if (string.IsNullOrEmpty(gameObject.scene.name))
        {
            return;
        }
    }

    void Start()
    {
        key = value = string.Empty;
        // Each object found adds this many points through gameController.AddScore.
        pointsPerObject = 10000;

        // Odd levels switch time attack on; Start only ever sets the flag to true. For example,
        // level 3 is a time attack.
        if (GeneralSettings.currentLevel % 2 != 0)
        {
            GeneralSettings.isTimeAttack = true;
        }

        // set translated words
        SetHiddenObjectsTranslatedWords();

        StartCoroutine(StartGame(startGameTime));
    }

    void SetHiddenObjectsTranslatedWords()
    {
        // set translated word for every hidden object
        for (int i = 0; i < gameController.hiddenObjectsInThisGame.Length; i++)
        {
            // The word row is currentLevel / 2, so levels 4 and 5 both use row 2; the i-th word
            // goes to the i-th hidden object, so the row order must match hiddenObjectsInThisGame.
            gameController.hiddenObjectsInThisGame[i].GetComponent<HiddenObject>().translatedWord = LanguageManager.SceneWords[GeneralSettings.currentLevel / 2][i];
        }
    }

    IEnumerator StartGame(float startGameTime)
    {
        yield return new WaitForSeconds(startGameTime);

        // Nothing below yields, so the dictionary and keys are complete before the next Update
        // reacts to startGame.
        Variables.startGame = true;

        // add hidden objects into dictionary and shuffle elements
        gameController.hiddenObjectsDictionary = new Dictionary<string, string>(gameController.hiddenObjectsInThisGame.Length);
        foreach (GameObject go in gameController.hiddenObjectsInThisGame)
        {
            // Dictionary.Add throws on a duplicate name, so each hidden object needs a distinct
            // hiddenObjectName.
            gameController.hiddenObjectsDictionary.Add(go.GetComponent<HiddenObject>().hiddenObjectName, go.GetComponent<HiddenObject>().translatedWord);
        }

        // The shuffled dictionary replaces the original, and its key order decides which words are
        // shown first and which are kept.
        gameController.hiddenObjectsDictionary = Randomness.ShuffleStringsDictionary(gameController.hiddenObjectsDictionary);
        // create list
        keys = new List<string>(gameController.hiddenObjectsDictionary.Keys);

        // pick the words used in this game
        if (GeneralSettings.currentLevel % 2 == 0 && !Variables.testLanguagesStatic)
        {
            if (GeneralSettings.keysToNotRepeat.Count != 0)
            {
                // remove or clear the previous words
                if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_ONE)
                {
                    for (int i = GeneralSettings.keysToNotRepeat.Count - 1; i >= 0; i--)
                    {
                        GeneralSettings.keysToNotRepeat.RemoveAt(i);
                    }
                }
                else
                {
                    foreach (string key in GeneralSettings.keysToNotRepeat)
                    {
                        keys.Remove(key);
                    }
                }
            }

            if (GeneralSettings.keysToRepeat.Count != 0)
            {
                // remove or clear the previous words
                if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_ONE)
                {
                    for (int i = GeneralSettings.keysToRepeat.Count - 1; i >= 0; i--)
                    {
                        GeneralSettings.keysToRepeat.RemoveAt(i);
                    }
                }
                else
                {
                    foreach (string key in GeneralSettings.keysToRepeat)
                    {
                        keys.Remove(key);
                    }
                }
            }

            // keep only as many hidden objects as this game needs
            if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_ONE)
            {
                for (int i = keys.Count - 1; i >= 4; i--)
                {
                    keys.RemoveAt(i);
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_TWO)
            {
                if (GeneralSettings.keysToRepeat.Count == 2)
                {
                    for (int i = keys.Count - 1; i >= 4; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
                else if (GeneralSettings.keysToRepeat.Count == 0)
                {
                    for (int i = keys.Count - 1; i >= 6; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_THREE)
            {
                if (GeneralSettings.keysToRepeat.Count == 2)
                {
                    for (int i = keys.Count - 1; i >= 6; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
                else if (GeneralSettings.keysToRepeat.Count == 0)
                {
                    for (int i = keys.Count - 1; i >= 8; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_FOUR)
            {
                if (GeneralSettings.keysToRepeat.Count == 2)
                {
                    for (int i = keys.Count - 1; i >= 8; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
                else if (GeneralSettings.keysToRepeat.Count == 0)
                {
                    for (int i = keys.Count - 1; i >= 10; i--)
                    {
                        keys.RemoveAt(i);
                    }
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_FIVE)
            {
                if (GeneralSettings.keysToRepeat.Count == 2)
                {
                    for (int i = keys.Count - 1; i >= 10; i--)
                    {
                        keys.RemoveAt(i);
                    }

                    // clear all previously used hidden objects
                    GeneralSettings.keysToNotRepeat.Clear();
                }
                else if (GeneralSettings.keysToRepeat.Count == 0)
                {
                    for (int i = keys.Count - 1; i >= 12; i--)
                    {
                        keys.RemoveAt(i);
                    }

                    // clear all previously used hidden objects
                    GeneralSettings.keysToNotRepeat.Clear();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_SIX)
            {
                if (GeneralSettings.keysToRepeat.Count == 2)
                {
                    for (int i = keys.Count - 1; i >= 10; i--)
                    {
                        keys.RemoveAt(i);
                    }

                    // clear all previously used hidden objects
                    GeneralSettings.keysToNotRepeat.Clear();
                }
                else if (GeneralSettings.keysToRepeat.Count == 0)
                {
                    for (int i = keys.Count - 1; i >= 12; i--)
                    {
                        keys.RemoveAt(i);
                    }

                    // clear all previously used hidden objects
                    GeneralSettings.keysToNotRepeat.Clear();
                }
            }

            // add repeated keys
            foreach (string key in GeneralSettings.keysToRepeat)
            {
                keys.Add(key);
            }

            // remove hidden objects not used in this particular game
            List<string> keysRemoved = gameController.hiddenObjectsDictionary.Keys.Except(keys).ToList();

            for (int i = 0; i < keysRemoved.Count; i++)
            {
                gameController.hiddenObjectsDictionary.Remove(keysRemoved[i]);
            }

            // create new list containing all the hidden objects in this game
            keys = gameController.hiddenObjectsDictionary.Keys.ToList();
        }

        // display first three words
        gameController.item1text.text = gameController.hiddenObjectsDictionary[keys[0]];
        gameController.item2text.text = gameController.hiddenObjectsDictionary[keys[1]];
        gameController.item3text.text = gameController.hiddenObjectsDictionary[keys[2]];

        // enable colliders
        for (int i = 0; i < 3; i++)
        {
            gameController.EnableCollider();
        }

        // move repeated keys in keysToRepeat
        if (GeneralSettings.currentLevel % 2 == 0)
        {
            List<string> keysToRepeat = new List<string>();

            keysToRepeat.Add(keys[0]);
            keysToRepeat.Add(keys[1]);

            GeneralSettings.keysToRepeat = keysToRepeat;

            // move all other keys in keysToNotRepeat
            List<string> keysToNotRepeat = keys;

            // remove keys which has been repeated
            for (int i = 0; i < GeneralSettings.keysToRepeat.Count; i++)
            {
                keysToNotRepeat.Remove(GeneralSettings.keysToRepeat[i]);
            }

            // clear previous keys
            GeneralSettings.keysToNotRepeat.Clear();

            foreach (string key in keysToNotRepeat)
            {
                GeneralSettings.keysToNotRepeat.Add(key);
            }
        }
    }

    void Update()
    {
        if (!Variables.startGame)
        {
            return;
        }

        // find hidden objects if on touch
        Win();
        if (Input.touchCount == 1)
        {
            // A guess counts only when the single touch lifts or is cancelled, and not while the
            // image is being dragged or zoomed.
            if (Input.GetTouch(0).phase == TouchPhase.Ended || Input.GetTouch(0).phase == TouchPhase.Canceled)
            {
                if (!Variables.isMovingZoomedImage && !Variables.isZooming)
                {
                    FindHiddenObjects();
                }
            }
        }

        if (gameController.combos.isCombo)
        {
            // Keeps the combo timer running while a combo is active.
            gameController.ComboByTime();
        }
    }

    void Win()
    {
        // On even levels the round is won when the count of found objects equals the value for the
        // current game number in NumberOfHiddenObjectsInGame.
        if (GeneralSettings.currentLevel % 2 == 0 && !Variables.testLanguagesStatic)
        {
            if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_ONE)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_ONE)
                {
                    SetWinParameters();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_TWO)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_TWO)
                {
                    SetWinParameters();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_THREE)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_THREE)
                {
                    SetWinParameters();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_FOUR)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_FOUR)
                {
                    SetWinParameters();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_FIVE)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_FIVE)
                {
                    SetWinParameters();
                }
            }
            else if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] == (int)Enums.NumberOfGames.GAME_SIX)
            {
                if (gameController.numberOfHiddenObjects == (int)Enums.NumberOfHiddenObjectsInGame.HO_GAME_SIX)
                {
                    SetWinParameters();
                }
            }
        }
        else
        {
            // Outside even levels, only time attack (or language test mode) can end the round
            // here, and outside test mode only in game one. Such a round ends when the timer
            // reaches 0 or every hidden object has been found.
            if (!GeneralSettings.isTimeAttack && !Variables.testLanguagesStatic)
                return;

            if (!Variables.testLanguagesStatic && GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] != (int)Enums.NumberOfGames.GAME_ONE)
                return;

            if (gameController.TimeInt == 0 || gameController.numberOfHiddenObjects == gameController.hiddenObjectsInThisGame.Length)
            {
                SetWinParameters();
            }
        }
    }

    void SetWinParameters()
    {
        gameController.DisableHint();
        Variables.startGame = false;

        // unlock next game 
        if (GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel] < (int)Enums.NumberOfGames.GAME_SIX)
        {
            if (GeneralSettings.currentLevel % 2 == 0)
            {
                GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel]++;
            }
        }

        // set points
        GeneralSettings.points[GeneralSettings.currentLevel] += gameController.pointsSum;

        // save points and game number
        PlayerPrefs.SetInt(GeneralSettings.gameNumberString + (GeneralSettings.currentLevel + 1), GeneralSettings.gameNumberInLevel[GeneralSettings.currentLevel]);
        PlayerPrefs.SetInt(GeneralSettings.pointsInLevelString + (GeneralSettings.currentLevel + 1), GeneralSettings.points[GeneralSettings.currentLevel]);

        GeneralSettings.coins += GeneralSettings.coinsAddedOnEndOfLevel;
        PlayerPrefs.SetInt(GeneralSettings.coinsString, GeneralSettings.coins);

        PlayerPrefs.Save();

        StartCoroutine(CallFinishLevelHolder());
    }

    IEnumerator CallFinishLevelHolder()
    {
        // music off condition
        if ((SoundManager.Instance.musicOnOff == 1) && gameController.GetComponent<AudioSource>() != null)
        {
            gameController.GetComponent<AudioSource>().Stop();
        }

        // Gives the last found animation about a second before the gameplay objects are hidden and
        // the high score menu is shown.
        yield return new WaitForSeconds(1.1f);
        transform.parent.parent.gameObject.SetActive(false);
        gameController.menus.gamePlay.SetActive(false);
        gameController.menuManager.ShowMenu(gameController.menus.highScore);

        highScoreScript.FinishHolderInHighScoreMenu();

        AnimatorStateInfo animInfo;
        do
        {
            yield return null;
            animInfo = gameController.menus.highScore.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0);
        }
        while (animInfo.normalizedTime < 1);

        gameObject.SetActive(false);
    }

    void FindHiddenObjects()
    {
        // Raycasts at the tap position; the hit transform's name decides what was tapped.
        result = GameControllerBaseClass.RaycastFunct2D(Input.mousePosition);

        // A tap on the background counts as a wrong answer; taps on the named UI buttons are
        // ignored below.
        if (result.name.Equals("Background") && !result.name.Equals("Buttons"))
        {
            gameController.WrongAnswer();
        }
        else
        {
            //SEEKING HIDDEN OBJECT PROCESS
            if (result.name.Equals("Buttons") || result.name.Equals("BuyCoins") || result.name.Equals("ButtonHint"))
            {
                return;
            }

            // if on touch hidden object find it and turn off collider
            foreach (GameObject go in gameController.hiddenObjectsInThisGame)
            {
                if (go.name.Equals(result.name))
                {
                    go.GetComponentInChildren<FadeOutScript>().StartFadeOut();
                    SetBingo(go);

                    // Turning the collider off keeps a found object from being found, and scored,
                    // a second time.
                    go.GetComponent<Collider2D>().enabled = false;
                    gameController.numberOfHiddenObjects++;

                    gameController.AddScore(pointsPerObject);

                    key = go.GetComponent<HiddenObject>().hiddenObjectName;
                    value = go.GetComponent<HiddenObject>().translatedWord;

                    gameController.ChangeObjectInList(key, value);
                    gameController.FillCombo();

                    if (SoundManager.Instance.soundOnOff == 1)
                    {
                        // Plays the object's own AudioSource when it has one, otherwise the shared
                        // correct sound.
                        if (result.gameObject.GetComponentInChildren(typeof(AudioSource)) == null)
                        {
                            SoundManager.Instance.SoundCorrectPlay();
                        }
                        else
                        {
                            result.gameObject.GetComponentInChildren<AudioSource>().Play();
                        }
                    }

                    gameController.ResetWrongAnswers();
                    gameController.DisableHint();
                }
            }
        }
    }

    void SetBingo(GameObject hiddenObject)
    {
        // Places the bingo effect at the object's "AnimationHolder/Pivot" child if it exists,
        // otherwise at the object itself, and replays the effect from its start.
        pivot = hiddenObject.transform.Find("AnimationHolder/Pivot");
        gameController.bingos.bingo.transform.position = (pivot != null) ? pivot.position : hiddenObject.transform.position;

        gameController.bingoAnimator.Play(gameController.bingos.bingoStateHash, -1, 0.0f);

        // The label shows the first combo flag that is set, checked from 2x to 6x, and X1 when
        // none is set.
        if (gameController.combos.combo2x)
        {
            gameController.bingoMultiplierText.text = "X2";
        }
        else if (gameController.combos.combo3x)
        {
            gameController.bingoMultiplierText.text = "X3";
        }
        else if (gameController.combos.combo4x)
        {
            gameController.bingoMultiplierText.text = "X4";
        }
        else if (gameController.combos.combo5x)
        {
            gameController.bingoMultiplierText.text = "X5";
        }
        else if (gameController.combos.combo6x)
        {
            gameController.bingoMultiplierText.text = "X6";
        }
        else
        {
            gameController.bingoMultiplierText.text = "X1";
        }
    }
}
