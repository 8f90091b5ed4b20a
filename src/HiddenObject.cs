using UnityEngine;

/// <summary>
/// An object to find: its key in the game's dictionary and the word the list shows for it.
/// </summary>
public class HiddenObject : MonoBehaviour {
    public string hiddenObjectName;
    public string translatedWord;
}
