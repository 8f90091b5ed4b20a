/*
 * End-of-game menu: FinishHolderInHighScoreMenu opens the finish panel and fills it with the
 * current level's points and the coin total, and LoadMenu returns to the menu scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// The menu shown when a game ends.
/// </summary>
public class HighScoreMenu : MonoBehaviour {
    public GameObject finishHolder;
    public Text pointsText;
    public Text coinsText;

    public void FinishHolderInHighScoreMenu() {
        finishHolder.SetActive(true);
        // points is indexed by currentLevel, which MenuController.StartLevel sets.
        pointsText.text = GeneralSettings.points[GeneralSettings.currentLevel].ToString();
        coinsText.text = GeneralSettings.coins.ToString();
    }

    // Menu button.
    public void LoadMenu() {
        SceneManager.LoadScene(Variables.menuSceneString);
    }
}
