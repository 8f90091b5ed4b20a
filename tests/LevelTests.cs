/*
 * Plays levels from the menu by tapping words and checks scoring, word choice across games,
 * combos, time attack and what is saved for the next run. No test starts a server. PlayLevel opens
 * a level and FindAllListed taps every listed word. The tests then read GameControllerBaseClass
 * fields, the shown texts and PlayerPrefs.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class LevelTests : GameTest {

    [Fact]
    public void GameOneOfAnEvenLevelIsWonThroughTaps() {
        StartGame();
        PlayLevel(0);
        string firstWord = Text("Item1");
        Host.Tap(firstWord);
        Transform first = GameObject.Find("Game").transform.Find(firstWord);
        // Waits until the tapped object has faded out: the alpha of its SpriteRenderer material if
        // it has one, otherwise of its Anima2D SpriteMeshInstance color.
        WaitFor(() => (first.GetComponent<SpriteRenderer>()?.material.color.a ?? first.GetComponent<Anima2D.SpriteMeshInstance>().color.a) == 0);
        Assert.False(first.Find("EffectsHolder").gameObject.activeSelf);
        Assert.Equal(3, FindAllListed().Count);
        WaitFor(() => Shows("Points"));
        Assert.False(Shows("Game"));

        int points = int.Parse(Text("Points"));
        Assert.True(points >= 40000);
        Assert.Equal(GeneralSettings.coinsAddedOnEndOfLevel.ToString(), Text("Coins"));
        // Keys end in the level number plus one, so level 0 is stored under suffix 1; after its
        // first game the stored game number is 2.
        Assert.Equal(2, PlayerPrefs.GetInt(GeneralSettings.gameNumberString + 1));
        Assert.Equal(points, PlayerPrefs.GetInt(GeneralSettings.pointsInLevelString + 1));

        StartGame();
        // After a restart the game number and coins read back from storage.
        Assert.Equal(2, GeneralSettings.gameNumberInLevel[0]);
        Assert.Equal(GeneralSettings.coinsAddedOnEndOfLevel, GeneralSettings.coins);
    }

    [Fact]
    public void GameTwoRepeatsTwoWordsOfGameOneAndLeavesOutTheRest() {
        StartGame();
        PlayLevel(0);
        List<string> gameOne = Controller.hiddenObjectsDictionary.Keys.ToList();
        FindAllListed();
        WaitFor(() => Shows("Points"));

        PlayLevel(0);
        List<string> gameTwo = Controller.hiddenObjectsDictionary.Keys.ToList();
        Assert.Equal(6, gameTwo.Count);
        // Compared sorted: the words kept from game one must be exactly its first two keys.
        Assert.Equal(gameOne.Take(2).OrderBy(k => k), gameTwo.Intersect(gameOne).OrderBy(k => k));
        Assert.Equal(6, FindAllListed().Count);
        WaitFor(() => Shows("Points"));
        Assert.Equal(3, GeneralSettings.gameNumberInLevel[0]);
    }

    [Fact]
    public void FindsInTheComboWindowRaiseTheMultiplierAndAWrongTapEndsIt() {
        StartGame();
        PlayLevel(0);
        GameControllerBaseClass controller = Controller;

        Host.Tap(Text("Item1"));
        Host.Tap(Text("Item2"));
        Host.Tap(Text("Item3"));
        Assert.Equal("X2", Text("BingoMultiplier"));
        // The third find in the combo window counts double: 10000 + 10000 + 20000 = 40000.
        Assert.Equal(10000 + 10000 + 20000, controller.pointsSum);
        Assert.True(controller.combos.combo3x);

        // A listed word not yet enabled is not there to tap: the tap hits the background.
        string notListed = controller.hiddenObjectsInThisGame.Select(o => o.name).First(n => !controller.hiddenObjectsDictionary.ContainsKey(n));
        Host.Tap(notListed);
        // The background tap ends both the combo and combo3x.
        Assert.False(controller.combos.isCombo || controller.combos.combo3x);

        Host.Tap(Text("Item1"));
        Assert.Equal("X1", Text("BingoMultiplier"));
        // Back at X1 the next find adds its plain 10000: 40000 + 10000 = 50000.
        Assert.Equal(50000, controller.pointsSum);
    }

    [Fact]
    public void TimeAttackEndsWhenTheTimeRunsOut() {
        // A two-second limit lets the level run out quickly with no taps, so it ends with 0 points
        // yet still counts as a played game and adds the end-of-level coins.
        Scenes.timeAttackSeconds = 2;
        StartGame();
        PlayLevel(1);
        Assert.False(Shows("Points"));
        WaitFor(() => Shows("Points"));
        Assert.Equal(0, Controller.TimeInt);
        Assert.Equal("0", Text("Points"));
        Assert.Equal(1, GeneralSettings.gameNumberInLevel[1]);
        Assert.Equal(GeneralSettings.coinsAddedOnEndOfLevel, PlayerPrefs.GetInt("coins"));
    }
}
