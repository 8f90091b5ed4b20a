// Stand-in for the Unity engine (UnityEngine): objects, components, the messages Awake, Start and
// Update, coroutines and frame time. The host runs a frame through Player.Frame and builds each scene
// that SceneManager.LoadScene asks for through Player.sceneBuilder.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine {

    public class Object {
        internal bool destroyed;
        string objectName;

        public virtual string name { get { return objectName; } set { objectName = value; } }

        static bool Alive(Object o) {
            return !ReferenceEquals(o, null) && !o.destroyed;
        }

        // As in Unity, a destroyed object equals null.
        public static bool operator ==(Object a, Object b) {
            return Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
        }

        public static bool operator !=(Object a, Object b) {
            return !(a == b);
        }

        public static implicit operator bool(Object o) {
            return Alive(o);
        }

        public override string ToString() {
            // Gives the bare name, where Unity's Object.ToString adds the type in parentheses
            // after the name.
            return name;
        }

        /// <summary>
        /// Neither this nor a scene load sends OnDisable or OnDestroy to the destroyed behaviours,
        /// unlike Unity, which sends both.
        /// </summary>
        public static void DestroyImmediate(Object obj) {
            GameObject go = obj as GameObject;
            if (go != null) {
                go.transform.parent = null;
                Player.Destroy(go);
            } else {
                obj.destroyed = true;
            }
        }

        public static void DontDestroyOnLoad(Object target) {
            GameObject go = target as GameObject ?? ((Component)target).gameObject;
            go.transform.root.gameObject.sceneName = Player.dontDestroyOnLoadScene;
        }
    }

    public sealed class GameObject : Object {
        internal readonly List<Component> components = new List<Component>();
        internal string sceneName;
        bool active = true;

        public string tag = "Untagged";
        public Transform transform { get; private set; }

        public GameObject(string name) {
            this.name = name;
            sceneName = Player.activeScene;
            Player.objects.Add(this);
            transform = new Transform { gameObject = this };
            components.Add(transform);
        }

        public Scene scene { get { return new Scene(transform.root.gameObject.sceneName); } }

        public bool activeSelf { get { return active; } }

        public bool activeInHierarchy {
            get { return active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value) {
            // Unity also sends OnEnable when an object becomes active and OnDisable when it stops
            // being active, which this stub never does; here only a first activation leads
            // anywhere, and only to Awake.
            bool wasActive = activeInHierarchy;
            active = value;
            if (!wasActive && activeInHierarchy) {
                Player.Activate(this);
            }
        }

        public T AddComponent<T>() where T : Component, new() {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            if (activeInHierarchy) {
                component.Activated();
            }
            return component;
        }

        public T GetComponent<T>() {
            return components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();
        }

        public T GetComponentInChildren<T>() {
            return GetComponentsInChildren<T>().FirstOrDefault();
        }

        public Component GetComponentInChildren(Type type) {
            return GetComponentsInChildren<Component>().FirstOrDefault(type.IsInstanceOfType);
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            List<T> found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        static void Collect<T>(GameObject go, bool includeInactive, List<T> found) {
            if (!includeInactive && !go.activeInHierarchy) {
                return;
            }
            found.AddRange(go.components.Where(c => !c.destroyed).OfType<T>());
            foreach (Transform child in go.transform.children) {
                Collect(child.gameObject, includeInactive, found);
            }
        }

        public static GameObject Find(string name) {
            // Matches the whole name only; Unity's GameObject.Find reads a name that contains '/'
            // as a path through the hierarchy.
            return Player.objects.FirstOrDefault(go => go.name == name && go.activeInHierarchy);
        }

        public static GameObject FindGameObjectWithTag(string tag) {
            // A tag that is not defined gives null in this stub, unlike Unity, which throws.
            return Player.objects.FirstOrDefault(go => go.tag == tag && go.activeInHierarchy);
        }
    }

    public class Component : Object {
        public GameObject gameObject { get; internal set; }

        public Transform transform { get { return gameObject.transform; } }

        public override string name { get { return gameObject.name; } set { gameObject.name = value; } }

        // Called when the component's object is, or becomes, active in the hierarchy.
        internal virtual void Activated() {
        }

        public T GetComponent<T>() {
            return gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>() {
            return gameObject.GetComponentInChildren<T>();
        }

        public T[] GetComponentsInChildren<T>(bool includeInactive = false) {
            return gameObject.GetComponentsInChildren<T>(includeInactive);
        }
    }

    public class Transform : Component {
        internal readonly List<Transform> children = new List<Transform>();
        Transform parentTransform;

        // World position; the stand-in keeps no local transforms.
        public Vector3 position;

        public Transform parent {
            get { return parentTransform; }
            set {
                if (parentTransform != null) {
                    parentTransform.children.Remove(this);
                }
                parentTransform = value;
                if (value != null) {
                    value.children.Add(this);
                }
            }
        }

        public Transform root { get { return parentTransform == null ? this : parentTransform.root; } }

        public Transform GetChild(int index) {
            return children[index];
        }

        public Transform Find(string path) {
            Transform found = this;
            foreach (string part in path.Split('/')) {
                found = found.children.FirstOrDefault(c => c.name == part);
                if (found == null) {
                    return null;
                }
            }
            return found;
        }
    }

    public class Behaviour : Component {
        /// <summary>
        /// A plain field, so changing it sends no OnEnable or OnDisable, as setting Unity's enabled
        /// property does.
        /// </summary>
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour {
        internal bool awoken;
        internal bool started;

        internal override void Activated() {
            if (!awoken && !Player.building) {
                awoken = true;
                Player.Send(this, "Awake");
            }
        }

        public Coroutine StartCoroutine(IEnumerator routine) {
            // Starts even when the object is inactive, where Unity logs an error and does not
            // start the coroutine.
            Coroutine coroutine = new Coroutine(this, routine);
            if (coroutine.Advance()) {
                Player.coroutines.Add(coroutine);
            }
            return coroutine;
        }
    }

    public class YieldInstruction {
    }

    public class WaitForSeconds : YieldInstruction {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) {
            this.seconds = seconds;
        }
    }

    public sealed class Coroutine : YieldInstruction {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        int resumeFrame;
        float resumeTime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine) {
            this.owner = owner;
            this.routine = routine;
        }

        internal bool Ready { get { return Time.frameCount >= resumeFrame && Time.time >= resumeTime; } }

        // Runs to the next yield; false once the routine has ended or thrown.
        internal bool Advance() {
            try {
                if (!routine.MoveNext()) {
                    return false;
                }
            } catch (Exception e) {
                Debug.LogError(e);
                return false;
            }
            // Any yielded value except WaitForSeconds, a Coroutine included, resumes on the next
            // frame; Unity waits for a yielded Coroutine to finish first.
            WaitForSeconds wait = routine.Current as WaitForSeconds;
            resumeFrame = Time.frameCount + 1;
            resumeTime = wait != null ? Time.time + wait.seconds : 0;
            return true;
        }
    }

    /// <summary>
    /// The host's side of the player loop: frames, scene loading, and quitting.
    /// </summary>
    public static class Player {
        internal const string dontDestroyOnLoadScene = "DontDestroyOnLoad";
        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        internal static string activeScene = string.Empty;
        internal static string sceneToLoad;
        internal static bool building;

        /// <summary>The host builds the named scene's objects, as the scene file would hold them.</summary>
        public static Action<string> sceneBuilder;

        public static void Frame() {
            if (sceneToLoad != null) {
                LoadPendingScene();
            }
            Time.NextFrame();

            List<MonoBehaviour> behaviours = Running().ToList();
            foreach (MonoBehaviour behaviour in behaviours.Where(b => !b.started)) {
                if (IsRunning(behaviour)) {
                    behaviour.started = true;
                    Send(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in behaviours.Where(b => b.started)) {
                if (IsRunning(behaviour)) {
                    Send(behaviour, "Update");
                }
            }
            foreach (Coroutine coroutine in coroutines.ToList()) {
                if (coroutine.owner.destroyed || !coroutine.owner.gameObject.activeInHierarchy) {
                    coroutines.Remove(coroutine);
                } else if (coroutine.Ready && !coroutine.Advance()) {
                    coroutines.Remove(coroutine);
                }
            }
        }

        /// <summary>The app is closed: PlayerPrefs are saved and every object, coroutine and bundle is gone.</summary>
        public static void Quit() {
            if (Application.persistentDataPath != null) {
                PlayerPrefs.Save();
            }
            foreach (GameObject go in objects.ToList()) {
                Destroy(go);
            }
            coroutines.Clear();
            AssetBundle.loadedFiles.Clear();
            sceneToLoad = null;
            activeScene = string.Empty;
        }

        static IEnumerable<MonoBehaviour> Running() {
            return objects.ToList().SelectMany(go => go.components.OfType<MonoBehaviour>()).Where(IsRunning);
        }

        static bool IsRunning(MonoBehaviour behaviour) {
            return !behaviour.destroyed && behaviour.awoken && behaviour.enabled && behaviour.gameObject.activeInHierarchy;
        }

        static void LoadPendingScene() {
            foreach (GameObject go in objects.ToList()) {
                if (!go.destroyed && go.transform.parent == null && go.sceneName != dontDestroyOnLoadScene) {
                    Destroy(go);
                }
            }
            activeScene = sceneToLoad;
            sceneToLoad = null;

            // Awake waits until the whole scene is built, as when Unity reads a scene file.
            building = true;
            sceneBuilder(activeScene);
            building = false;
            foreach (GameObject go in objects.ToList()) {
                if (go.activeInHierarchy) {
                    foreach (Component component in go.components.ToList()) {
                        if (!component.destroyed) {
                            component.Activated();
                        }
                    }
                }
            }
        }

        internal static void Activate(GameObject go) {
            if (!go.activeSelf) {
                return;
            }
            foreach (Component component in go.components.ToList()) {
                component.Activated();
            }
            foreach (Transform child in go.transform.children.ToList()) {
                Activate(child.gameObject);
            }
        }

        internal static void Destroy(GameObject go) {
            foreach (Transform child in go.transform.children.ToList()) {
                Destroy(child.gameObject);
            }
            go.destroyed = true;
            foreach (Component component in go.components) {
                component.destroyed = true;
            }
            objects.Remove(go);
        }

        // An exception in a message is logged and the game goes on, as in Unity.
        internal static void Send(MonoBehaviour behaviour, string message) {
            MethodInfo method;
            if (!messages.TryGetValue((behaviour.GetType(), message), out method)) {
                method = behaviour.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
                messages[(behaviour.GetType(), message)] = method;
            }
            try {
                // The return value is dropped, so an IEnumerator Start never runs its body, where
                // Unity runs it as a coroutine; LateUpdate and FixedUpdate are never sent here.
                method?.Invoke(behaviour, null);
            } catch (TargetInvocationException e) {
                Debug.LogError(e.InnerException);
            }
        }
    }

    /// <summary>Wall-clock frame time; one frame counts for at most a third of a second, as in Unity.</summary>
    public static class Time {
        static readonly Stopwatch clock = Stopwatch.StartNew();
        static double lastFrame;

        public static float deltaTime { get; private set; }
        public static float time { get; private set; }
        public static int frameCount { get; private set; }
        public static float realtimeSinceStartup { get { return (float)clock.Elapsed.TotalSeconds; } }

        internal static void NextFrame() {
            double now = clock.Elapsed.TotalSeconds;
            deltaTime = (float)Math.Min(now - lastFrame, 1 / 3.0);
            lastFrame = now;
            time += deltaTime;
            frameCount++;
        }
    }

    public static class Debug {
        public static void Log(object message) {
            Console.Error.WriteLine(message);
        }

        public static void LogError(object message) {
            Console.Error.WriteLine("Error: " + message);
        }
    }
}

namespace UnityEngine.SceneManagement {

    public struct Scene {
        public Scene(string name) {
            this.name = name;
        }

        public string name { get; }
    }

    public static class SceneManager {
        public static Scene GetActiveScene() {
            return new Scene(Player.activeScene);
        }

        // The scene changes at the start of the next frame, as in Unity.
        public static void LoadScene(string sceneName) {
            Player.sceneToLoad = sceneName;
        }
    }
}
