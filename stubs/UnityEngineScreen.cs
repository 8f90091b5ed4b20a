// Stand-in for Unity's rendering, sound, animation, input and 2D physics (UnityEngine and
// UnityEngine.UI), kept as plain state: nothing is drawn or heard. The screen maps one to one onto
// the world plane; input is set by the host.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine {

    public struct Vector2 {
        public float x;
        public float y;

        public Vector2(float x, float y) {
            this.x = x;
            this.y = y;
        }

        public static implicit operator Vector2(Vector3 v) {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Vector3 {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z) {
            this.x = x;
            this.y = y;
            this.z = z;
        }
    }

    public struct Color {
        public float r;
        public float g;
        public float b;
        public float a;

        public Color(float r, float g, float b, float a) {
            this.r = r;
            this.g = g;
            this.b = b;
            this.a = a;
        }

        public static Color white { get { return new Color(1, 1, 1, 1); } }
    }

    public static class Mathf {
        public static float Lerp(float a, float b, float t) {
            return a + (b - a) * Math.Clamp(t, 0, 1);
        }

        public static float Max(float a, float b) {
            return Math.Max(a, b);
        }

        public static int CeilToInt(float f) {
            return (int)Math.Ceiling(f);
        }
    }

    public class Sprite : Object {
    }

    public class Font : Object {
        public Font(string name) {
            this.name = name;
        }
    }

    public class Material : Object {
        public readonly List<string> properties = new List<string> { "_Color" };
        public Color color = Color.white;

        public bool HasProperty(string name) {
            return properties.Contains(name);
        }
    }

    public class Renderer : Component {
        public Material material = new Material();
    }

    public class SpriteRenderer : Renderer {
        public Sprite sprite;
        public Color color = Color.white;
    }

    public class MeshRenderer : Renderer {
    }

    public class SkinnedMeshRenderer : Renderer {
    }

    public class ParticleSystem : Component {
    }

    public class AudioSource : Behaviour {
        public bool isPlaying;

        public void Play() {
            // isPlaying stays true until Stop, because nothing plays out; in Unity it turns false
            // once the clip has finished.
            isPlaying = true;
        }

        public void Stop() {
            isPlaying = false;
        }
    }

    public struct AnimatorStateInfo {
        public float normalizedTime;
    }

    /// <summary>Every state lasts one second, counted from when the animator last started.</summary>
    public class Animator : Behaviour {
        float startTime;

        internal override void Activated() {
            startTime = Time.time;
        }

        public void Play(int stateNameHash, int layer, float normalizedTime) {
            // The state hash and the layer are ignored; because every state lasts one second,
            // normalizedTime counts as seconds already played. For example, Play(h, 0, 0.25f) at
            // time 10 sets startTime to 9.75.
            startTime = Time.time - normalizedTime;
        }

        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) {
            return new AnimatorStateInfo { normalizedTime = Time.time - startTime };
        }
    }

    public enum TouchPhase {
        Began,
        Moved,
        Stationary,
        Ended,
        Canceled
    }

    public struct Touch {
        public TouchPhase phase;
        public Vector2 position;
    }

    public static class Input {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;

        public static int touchCount { get { return touches.Length; } }

        public static Touch GetTouch(int index) {
            return touches[index];
        }
    }

    public class Camera : Behaviour {
        public static Camera main {
            get { return GameObject.FindGameObjectWithTag("MainCamera")?.GetComponent<Camera>(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position) {
            return position;
        }
    }

    public abstract class Collider2D : Behaviour {
        internal abstract bool OverlapPoint(Vector2 point);
    }

    public class BoxCollider2D : Collider2D {
        public Vector2 size = new Vector2(1, 1);

        internal override bool OverlapPoint(Vector2 point) {
            Vector3 center = transform.position;
            return Math.Abs(point.x - center.x) <= size.x / 2 && Math.Abs(point.y - center.y) <= size.y / 2;
        }
    }

    public static class Physics2D {
        // The enabled collider of an active object under the point, lowest z first.
        public static Collider2D OverlapPoint(Vector2 point) {
            return Player.objects.Where(go => go.activeInHierarchy)
                .SelectMany(go => go.components.OfType<Collider2D>())
                .Where(c => c.enabled && !c.destroyed && c.OverlapPoint(point))
                .OrderBy(c => c.transform.position.z)
                .FirstOrDefault();
        }
    }
}

namespace UnityEngine.UI {

    public class Text : MonoBehaviour {
        public string text = string.Empty;
    }
}
