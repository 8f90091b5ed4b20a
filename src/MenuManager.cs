/*
 * Opens a menu by activating whatever object is passed in.
 */
using UnityEngine;

public class MenuManager : MonoBehaviour {
    public void ShowMenu(GameObject menu) {
        menu.SetActive(true);
    }
}
