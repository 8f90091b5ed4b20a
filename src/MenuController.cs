using UnityEngine;
using UnityEngine.SceneManagement;

namespace Lanredor.MenuScene {

    /// <summary>
    /// Menu scene. Until the EEA location is known it asks the Android host, whose answer goes on
    /// with StartAwake; a user in the EEA who has never chosen then gets the consent form.
    /// </summary>
    public class MenuController : MonoBehaviour {

        public ConsentPolicyForm consentPolicyForm;

        void Awake() {
            GeneralSettings.LoadSettings();

            if (GeneralSettings.europeanEconomicArea == -1) {
                consentPolicyForm.EeaLocation();
            } else {
                StartAwake();
            }
        }

        public void StartAwake() {
            if (GeneralSettings.europeanEconomicArea == 0 && GeneralSettings.consentStatus == 0) {
                consentPolicyForm.OpenConsentPolicyForm();
            }
        }

        /// <summary>
        /// Level button: the loading scene gets the level ready.
        /// </summary>
        public void StartLevel(int level) {
            GeneralSettings.currentLevel = level;
            SceneManager.LoadScene(Variables.loadingSceneString);
        }
    }
}
