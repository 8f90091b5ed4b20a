// The host's part: the Unity player on the phone. It starts the game at its menu scene, runs
// frames, and turns the player's and the Android host's actions into touches and messages.
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using Anima2D;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Host {

    const int frameMilliseconds = 15;
    // Frames run after each action, so that what it starts shows.
    const float settleSeconds = 0.2f;

    /// <summary>Starts the game at its menu scene, keeping saved settings and the cache under saveFolder.</summary>
    public static void Start(string saveFolder) {
        Application.dataPath = AppContext.BaseDirectory;
        Application.persistentDataPath = Path.Combine(saveFolder, "files");
        Application.temporaryCachePath = Path.Combine(saveFolder, "cache");
        // The phone has the app's folders before it starts.
        Directory.CreateDirectory(Application.persistentDataPath);
        Directory.CreateDirectory(Application.temporaryCachePath);
        Player.sceneBuilder = Scenes.Build;
        SceneManager.LoadScene(Variables.menuSceneString);
        Wait(settleSeconds);
    }

    public static void Wait(float seconds) {
        float end = Time.realtimeSinceStartup + seconds;
        do {
            Player.Frame();
            Thread.Sleep(frameMilliseconds);
        } while (Time.realtimeSinceStartup < end);
    }

    /// <summary>A touch on the named object, lifted in the same frame.</summary>
    public static string Tap(string name) {
        GameObject target = GameObject.Find(name);
        if (target == null) {
            return "no " + name + " on screen";
        }
        Input.mousePosition = target.transform.position;
        Input.touches = new Touch[] { new Touch { phase = TouchPhase.Ended, position = target.transform.position } };
        Player.Frame();
        Input.touches = new Touch[0];
        Wait(settleSeconds);
        return null;
    }

    /// <summary>
    /// A UI button, or the Android host answering as UnitySendMessage does: the named method of a
    /// component of the named object. A coroutine is started; a value returned is told.
    /// </summary>
    public static string Click(string name, string methodName, params string[] args) {
        GameObject target = GameObject.Find(name);
        MethodInfo method = null;
        MonoBehaviour component = target == null ? null : target.GetComponents().FirstOrDefault(c => (method = c.GetType().GetMethod(methodName)) != null);
        if (component == null) {
            return "no " + name + "." + methodName + " on screen";
        }
        object[] values = method.GetParameters().Select((p, i) => i < args.Length ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
        object result = method.Invoke(component, values);
        if (result is IEnumerator) {
            component.StartCoroutine((IEnumerator)result);
            result = null;
        }
        Wait(settleSeconds);
        return result == null ? null : "-> " + result;
    }

    /// <summary>The player goes back to the menu from a finished level, then picks the level.</summary>
    public static string PickLevel(string level) {
        if (GameObject.Find("MenuController") == null) {
            Click("HighScore", "LoadMenu");
        }
        return Click("MenuController", "StartLevel", level);
    }

    static object Convert(string value, Type type) {
        return type.IsEnum ? Enum.Parse(type, value) : System.Convert.ChangeType(value, type);
    }

    static MonoBehaviour[] GetComponents(this GameObject target) {
        return target.GetComponentsInChildren<MonoBehaviour>().Where(c => c.gameObject == target).ToArray();
    }

    /// <summary>The scene, the coins, the texts on screen and, in a level, its pictures.</summary>
    public static string Screen() {
        StringBuilder screen = new StringBuilder();
        screen.AppendLine("== " + SceneManager.GetActiveScene().name + " | coins " + GeneralSettings.coins);
        foreach (UnityEngine.UI.Text text in Scenes.texts.Where(t => t != null && t.gameObject.activeInHierarchy && t.text.Length > 0)) {
            screen.AppendLine("  " + text.name + ": " + text.text);
        }
        if (SceneManager.GetActiveScene().name.StartsWith(Variables.gameSceneString) && Scenes.pictures[0].activeInHierarchy) {
            screen.AppendLine("  pictures: " + string.Join(", ", Scenes.pictures.Select(Picture)));
        }
        return screen.ToString();
    }

    // Name[sprite], with how faded it is and whether its effects are off.
    static string Picture(GameObject picture) {
        SpriteRenderer sprite = picture.GetComponent<SpriteRenderer>();
        SpriteMeshInstance mesh = picture.GetComponent<SpriteMeshInstance>();
        Sprite shown = sprite != null ? sprite.sprite : mesh.spriteMesh.sprite;
        float alpha = sprite != null ? sprite.material.color.a : mesh.color.a;
        Transform effects = picture.transform.Find("EffectsHolder");
        return picture.name + "[" + shown + "]" + (alpha < 1 ? " alpha " + alpha.ToString("0.00") : "")
            + (effects != null && !effects.gameObject.activeSelf ? " effects off" : "");
    }
}
