/*
 * Drives the ad-consent popup and the EEA location query with the Android host. The Yes/No
 * highlights and GeneralSettings.consentStatus change together, and each change is saved to
 * PlayerPrefs at once. Closing the form then sends the stored status to the host. EeaLocation asks
 * the host where the user is, and menu startup continues through gameController.StartAwake after
 * either answer, SetEeaTrue or SetEeaFalse, or after a failed request.
 */
using System;
using UnityEngine;
using AudioSpace;

public class ConsentPolicyForm : MonoBehaviour {
    public GameObject greenButtonYes;
    public GameObject greenButtonNo;
    public Lanredor.MenuScene.MenuController gameController;
    public GameObject policyHolder;
    public void OpenConsentPolicyForm() {
        // Opening the form shows the stored choice; none made yet opens as personalized, matching the
        // Yes button that Start shows.
        if (GeneralSettings.consentStatus == 1) {
            nonPersonalizedAds();
        } else {
            personalizedAds();
        }
        policyHolder.SetActive(true);
    }
    void Start() {
        greenButtonNo.SetActive(false);
        greenButtonYes.SetActive(true);
    }
    public void personalizedAds() {
        greenButtonNo.SetActive(false);
        greenButtonYes.SetActive(true);
        // 2 marks personalized ads and 1 non-personalized, the same values that
        // OpenConsentPolicyForm tests.
        GeneralSettings.consentStatus = 2;
        PlayerPrefs.SetInt(GeneralSettings.consentStatusString, GeneralSettings.consentStatus);
    }
    public void nonPersonalizedAds() {
        greenButtonNo.SetActive(true);
        greenButtonYes.SetActive(false);
        GeneralSettings.consentStatus = 1;
        PlayerPrefs.SetInt(GeneralSettings.consentStatusString, GeneralSettings.consentStatus);
    }

    public void SetConsentStatus() {
        try {
            // Copied to a local before the runnable is built, so the host receives the status as
            // it was when this method was called.
            int helperConsentStatus = GeneralSettings.consentStatus;
            AndroidNativeFunctions.currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(
            () => {
                AndroidNativeFunctions.currentActivity.Call("saveConsentStatus", helperConsentStatus);
            }));
        } catch(Exception e) {
            Debug.Log("Error Contacting Android u saveConsentStatus!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u saveConsentStatus!, e.StackTrace: " + e.StackTrace);
        }
    }
    /// <summary>
    /// The Android host answers by calling SetEeaTrue or SetEeaFalse; if it can't be asked, menu
    /// start goes on with the location unknown.
    /// </summary>
    public void EeaLocation() {
        Debug.Log("Uso u EeaLocation()");
        try {
            AndroidNativeFunctions.currentActivity.Call("runOnUiThread", new AndroidJavaRunnable(
            () => {
                AndroidNativeFunctions.currentActivity.Call("isEeaLocation", 5);
            }));
        } catch(Exception e) {
            Debug.Log("Error Contacting Android u saveConsentStatus!, e.Message: " + e.Message);
            Debug.Log("Error Contacting Android u saveConsentStatus!, e.StackTrace: " + e.StackTrace);
            gameController.StartAwake();
        }
    }
    /// <summary>
    /// Inside the EEA is stored as 0 and outside as 1. The string argument is not read; it lets the
    /// method be a host message target taking one string.
    /// </summary>
    public void SetEeaTrue(string b) {
        Debug.LogError("UNity seteetrue");
        GeneralSettings.europeanEconomicArea = 0;
        PlayerPrefs.SetInt(GeneralSettings.europeanEconomicAreaString, GeneralSettings.europeanEconomicArea);
        gameController.StartAwake();
    }
    public void SetEeaFalse(string b) {
        Debug.LogError("UNity set eea false");
        GeneralSettings.europeanEconomicArea = 1;
        PlayerPrefs.SetInt(GeneralSettings.europeanEconomicAreaString, GeneralSettings.europeanEconomicArea);
        gameController.StartAwake();
    }
    public void CloseConsentPolicyForm() {
        // Sends the status before hiding the form; the PlayerPrefs value was already saved when a
        // button was pressed.
        SetConsentStatus();
        policyHolder.SetActive(false);
    }
}
