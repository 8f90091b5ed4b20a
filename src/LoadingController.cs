using System.Collections;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

/// <summary>
/// Loading scene: a level from 10 on first gets its scene bundle, downloaded or from the cache, while
/// the progress shows; then the level's scene loads, unless a download error sent the player back to
/// the menu.
/// </summary>
public class LoadingController : MonoBehaviour {

    public Text downloadingText;
    public GameObject errorWhileDownloadingText;
    public GameObject netText;

    bool loadingBackToMenu;

    void Start() {
        StartCoroutine(LoadLevel());
    }

    IEnumerator LoadLevel() {
        int sceneNumber = GeneralSettings.currentLevel / 2 + 1;

        if (GeneralSettings.currentLevel >= 10) {
            AssetsController assetsController = AssetsController.Instance;

            while (!assetsController.GetCheckingDone()) {
                yield return null;
            }

            StartCoroutine(assetsController.CheckAsset(true, Enums.TypeOfFilesForDownload.SCENE, sceneNumber));

            while (!assetsController.GetCheckingDone()) {
                downloadingText.text = "Downloading " + (int)(assetsController.downloadingProgress * 100) + "%";
                yield return null;
            }
        }

        if (!loadingBackToMenu) {
            SceneManager.LoadScene(Variables.gameSceneString + sceneNumber);
        }
    }

    public void TurnOnErrorWhileDownloadingText() {
        errorWhileDownloadingText.SetActive(true);
    }

    public void TurnOnNetText() {
        netText.SetActive(true);
    }

    public void LoadBackToMenu() {
        loadingBackToMenu = true;
        SceneManager.LoadScene(Variables.menuSceneString);
    }
}
