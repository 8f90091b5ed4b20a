using System.Linq;
using UnityEngine;

/// <summary>
/// The words of the hidden objects, one row a scene, in the order of the scene's objects.
/// </summary>
public static class LanguageManager {

    static string[][] sceneWords;

    public static string[][] SceneWords {
        get {
            if (sceneWords == null) {
                string text = Resources.Load<TextAsset>("SceneWords").text;
                sceneWords = text.Split('\n').Where(row => row.Trim().Length > 0).Select(row => row.Trim().Split(',')).ToArray();
            }
            return sceneWords;
        }
    }
}
