/*
 * Keeps one persistent holder of the normal and Thai font sets and exposes them through static
 * properties. The first instance to Awake stays across scene loads and becomes Instance, and later
 * copies destroy themselves. NormalFonts and ThaiFonts read from that instance, so they need one
 * to have woken.
 */
using UnityEngine;
using UnityEngine.UI;

public class FontManager : MonoBehaviour {

    public Font[] normalFonts;
    public Font[] thaiFonts;

    static FontManager instance;
    public static FontManager Instance { get; private set; }

    public static Font[] NormalFonts {
        get {
            return Instance.normalFonts;
        }
    }

    public static Font[] ThaiFonts {
        get {
            return Instance.thaiFonts;
        }
    }

    void OnValidate() {

        string missingNormalFontMessage = "LANREDOR: Nedostaje Normal Font na objektu: " + gameObject.name;
        string missingThaiFontMessage = "LANREDOR: Nedostaje Thai Font na objektu: " + gameObject.name;

        foreach(Font font in normalFonts) {
        }

        foreach(Font font in thaiFonts) {
        }
    }

    void Awake() {
        if(Instance != null) {
            DestroyImmediate(gameObject);
            return;
        }
        DontDestroyOnLoad(gameObject);
        Instance = this;
    }
}
