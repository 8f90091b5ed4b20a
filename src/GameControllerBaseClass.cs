using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Game scene: the list of words to find, the score with its combo multiplier, the bingo, the menus
/// and, in time attack, the time left.
/// </summary>
public class GameControllerBaseClass : MonoBehaviour {

    [Serializable]
    public class Combos {
        public bool isCombo;
        public bool combo2x;
        public bool combo3x;
        public bool combo4x;
        public bool combo5x;
        public bool combo6x;
    }

    [Serializable]
    public class Bingos {
        public GameObject bingo;
        public int bingoStateHash;
    }

    [Serializable]
    public class Menus {
        public GameObject gamePlay;
        public GameObject highScore;
    }

    public GameObject[] hiddenObjectsInThisGame;
    public Dictionary<string, string> hiddenObjectsDictionary;
    public Text item1text;
    public Text item2text;
    public Text item3text;
    public int numberOfHiddenObjects;
    public int pointsSum;
    public Combos combos = new Combos();
    public Bingos bingos = new Bingos();
    public Animator bingoAnimator;
    public Text bingoMultiplierText;
    public Menus menus = new Menus();
    public MenuManager menuManager;
    public GameObject hint;

    // Seconds a find keeps the combo window open.
    public float comboTime = 3f;
    // Time attack: the level's time, then the whole seconds left.
    public int TimeInt = 60;

    float comboTimeLeft;
    float timeLeft;
    int wrongAnswers;
    // Dictionary index of the next word whose collider is enabled.
    int nextObject;

    void Start() {
        timeLeft = TimeInt;
    }

    void Update() {
        if (GeneralSettings.isTimeAttack && Variables.startGame) {
            timeLeft = Mathf.Max(timeLeft - Time.deltaTime, 0);
            TimeInt = Mathf.CeilToInt(timeLeft);
        }
    }

    public void EnableCollider() {
        List<string> keys = hiddenObjectsDictionary.Keys.ToList();
        if (nextObject >= keys.Count) {
            return;
        }
        foreach (GameObject go in hiddenObjectsInThisGame) {
            if (go.GetComponent<HiddenObject>().hiddenObjectName.Equals(keys[nextObject])) {
                go.GetComponent<Collider2D>().enabled = true;
            }
        }
        nextObject++;
    }

    /// <summary>
    /// The text that showed the found word shows the next word, or nothing once none is left.
    /// </summary>
    public void ChangeObjectInList(string key, string value) {
        List<string> keys = hiddenObjectsDictionary.Keys.ToList();
        foreach (Text itemText in new Text[] { item1text, item2text, item3text }) {
            if (itemText.text.Equals(value)) {
                itemText.text = nextObject < keys.Count ? hiddenObjectsDictionary[keys[nextObject]] : string.Empty;
                EnableCollider();
                return;
            }
        }
    }

    public void AddScore(int points) {
        pointsSum += points * ComboMultiplier();
    }

    int ComboMultiplier() {
        if (combos.combo6x) {
            return 6;
        } else if (combos.combo5x) {
            return 5;
        } else if (combos.combo4x) {
            return 4;
        } else if (combos.combo3x) {
            return 3;
        } else if (combos.combo2x) {
            return 2;
        }
        return 1;
    }

    /// <summary>
    /// A find opens the combo window; a find inside it raises the multiplier a step, up to 6x.
    /// </summary>
    public void FillCombo() {
        if (!combos.isCombo) {
            combos.isCombo = true;
        } else if (combos.combo2x) {
            combos.combo2x = false;
            combos.combo3x = true;
        } else if (combos.combo3x) {
            combos.combo3x = false;
            combos.combo4x = true;
        } else if (combos.combo4x) {
            combos.combo4x = false;
            combos.combo5x = true;
        } else if (combos.combo5x) {
            combos.combo5x = false;
            combos.combo6x = true;
        } else if (!combos.combo6x) {
            combos.combo2x = true;
        }
        comboTimeLeft = comboTime;
    }

    public void ComboByTime() {
        comboTimeLeft -= Time.deltaTime;
        if (comboTimeLeft <= 0) {
            EndCombo();
        }
    }

    void EndCombo() {
        combos.isCombo = combos.combo2x = combos.combo3x = combos.combo4x = combos.combo5x = combos.combo6x = false;
    }

    public void WrongAnswer() {
        if (combos.isCombo) {
            EndCombo();
        }
        wrongAnswers++;
    }

    public void ResetWrongAnswers() {
        wrongAnswers = 0;
    }

    public void DisableHint() {
        hint.SetActive(false);
    }

    /// <summary>
    /// The Transform of the collider under the screen point, or null.
    /// </summary>
    public static Transform RaycastFunct2D(Vector3 screenPosition) {
        Collider2D hit = Physics2D.OverlapPoint(Camera.main.ScreenToWorldPoint(screenPosition));
        return hit != null ? hit.transform : null;
    }
}
