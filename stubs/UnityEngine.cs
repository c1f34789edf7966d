// Stand-in for the Unity engine (UnityEngine, UnityEngine.UI, UnityEngine.SceneManagement), which is
// not on these machines: objects and transforms, a frame loop with a fixed step (Awake, Start,
// Update, coroutines, tweens, deferred Destroy, scene loads), input that the start sets, an
// orthographic camera and a 2D point raycast against circle colliders. There is no network: a WWW
// completes at once with a blank texture in place of the picture. Only what the scripts and the
// start call.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name;
        internal bool destroyed;

        // As in Unity, a destroyed object compares equal to null.
        public static bool operator ==(Object a, Object b)
        {
            bool aNull = (object)a == null || a.destroyed;
            bool bNull = (object)b == null || b.destroyed;
            return aNull || bNull ? aNull && bNull : ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            // Plain reference equality: a destroyed object does not Equal null here, though in
            // Unity it does.
            return ReferenceEquals(this, other);
        }

        public override int GetHashCode()
        {
            return base.GetHashCode();
        }

        public static GameObject Instantiate(GameObject original)
        {
            return Instantiate(original, null);
        }

        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            GameObject clone = Clone(original, parent);
            // Wakes every pending active script in the scene, not only the clone's; Unity's
            // Instantiate wakes just the new object's scripts.
            Engine.AwakeAll();
            return clone;
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation, Transform parent)
        {
            GameObject clone = Clone(original, parent);
            clone.transform.position = position;
            // Sets the local rotation, where Unity's overload takes a world rotation.
            clone.transform.localRotation = rotation;
            Engine.AwakeAll();
            return clone;
        }

        /// <summary>
        /// Copies the whole hierarchy with its components; script fields that point inside the
        /// original point inside the clone.
        /// </summary>
        static GameObject Clone(GameObject original, Transform parent)
        {
            var map = new Dictionary<Object, Object>();
            GameObject clone = Copy(original, map);
            clone.name += "(Clone)";
            foreach (Object copy in map.Values)
            {
                for (Type type = copy.GetType(); copy is MonoBehaviour && type != typeof(MonoBehaviour); type = type.BaseType)
                {
                    foreach (FieldInfo field in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    {
                        Object value = field.GetValue(copy) as Object;
                        if ((object)value != null && map.ContainsKey(value))
                        {
                            field.SetValue(copy, map[value]);
                        }
                    }
                }
            }
            clone.transform.SetParent(parent, false);
            return clone;
        }

        static GameObject Copy(GameObject original, Dictionary<Object, Object> map)
        {
            var clone = new GameObject(original.name);
            clone.tag = original.tag;
            clone.activeSelf = original.activeSelf;
            clone.transform.localPosition = original.transform.localPosition;
            clone.transform.localScale = original.transform.localScale;
            clone.transform.localRotation = original.transform.localRotation;
            map[original] = clone;
            map[original.transform] = clone.transform;
            foreach (Component component in original.components)
            {
                var copy = (Component)component.MemberwiseClone();
                copy.gameObject = clone;
                var behaviour = copy as MonoBehaviour;
                if (behaviour != null)
                {
                    behaviour.awoke = behaviour.started = false;
                }
                clone.components.Add(copy);
                map[component] = copy;
            }
            foreach (Transform child in original.transform)
            {
                Copy(child.gameObject, map).transform.SetParent(clone.transform, false);
            }
            return clone;
        }

        public static void Destroy(Object obj, float t = 0)
        {
            Engine.doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
        }

        /// <summary>
        /// Takes only a GameObject, so passing a component throws on the cast; Unity also accepts a
        /// component and keeps its object. Nothing here checks that the object is a root.
        /// </summary>
        public static void DontDestroyOnLoad(Object target)
        {
            ((GameObject)target).kept = true;
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;
        internal bool activeSelf = true;
        internal bool kept;
        internal List<Component> components = new List<Component>();

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            // Every object gets a RectTransform, where Unity gives a plain Transform to objects
            // outside UI.
            transform = new RectTransform();
            transform.gameObject = this;
            Engine.objects.Add(this);
        }

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            // Only sets the flag: no OnEnable or OnDisable, and a first activation's Awake waits
            // for the next AwakeAll instead of running inside the call as in Unity.
            activeSelf = value;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            // No Awake here: it runs at the next AwakeAll, where Unity calls it inside
            // AddComponent on an active object.
            var component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        public T GetComponent<T>()
        {
            if (transform is T)
            {
                return (T)(object)transform;
            }
            foreach (Component component in components)
            {
                if (component is T)
                {
                    return (T)(object)component;
                }
            }
            return default(T);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public string tag
        {
            get { return gameObject.tag; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Transform : Component, IEnumerable
    {
        public Vector3 localPosition;
        public Vector3 localScale = Vector3.one;
        public Quaternion localRotation = Quaternion.identity;
        public Transform parent;
        readonly List<Transform> children = new List<Transform>();

        public int childCount
        {
            get { return children.Count; }
        }

        public Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        /// <summary>
        /// World position: follows the parent's position and scale (rotation is not applied).
        /// </summary>
        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(parent.lossyScale, localPosition); }
            set
            {
                Vector3 offset = parent == null ? value : value - parent.position;
                Vector3 scale = parent == null ? Vector3.one : parent.lossyScale;
                localPosition = new Vector3(offset.x / scale.x, offset.y / scale.y, offset.z / scale.z);
            }
        }

        public Transform GetChild(int index)
        {
            return children[index];
        }

        public Transform Find(string childName)
        {
            // Direct children by exact name only; Unity's Find also follows a slash-separated
            // path.
            return children.Find(child => child.gameObject.name == childName);
        }

        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            Vector3 world = position;
            if (parent != null)
            {
                parent.children.Remove(this);
            }
            parent = newParent;
            if (parent != null)
            {
                parent.children.Add(this);
            }
            if (worldPositionStays)
            {
                // Only position is kept; Unity keeps world rotation and scale as well.
                position = world;
            }
        }

        public IEnumerator GetEnumerator()
        {
            return new List<Transform>(children).GetEnumerator();
        }
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoke, started;

        public Coroutine StartCoroutine(string methodName)
        {
            MethodInfo method = GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            return StartCoroutine((IEnumerator)method.Invoke(this, null));
        }

        public Coroutine StartCoroutine(IEnumerator routine)
        {
            var coroutine = new Coroutine(this, routine);
            Engine.routines.Add(coroutine);
            coroutine.Resume();
            return coroutine;
        }
    }

    /// <summary>
    /// Runs to its first yield at once; then resumes after a WaitForSeconds in game time, or on the
    /// next frame for anything else (null, a WWW). It ends with its object.
    /// </summary>
    public class Coroutine
    {
        readonly MonoBehaviour owner;
        readonly IEnumerator body;
        float wakeAt;
        int frame = -1;

        internal Coroutine(MonoBehaviour owner, IEnumerator body)
        {
            this.owner = owner;
            this.body = body;
        }

        internal void Resume()
        {
            if (owner == null || !owner.gameObject.activeInHierarchy)
            {
                Engine.routines.Remove(this);
                return;
            }
            if (frame == Time.frameCount || Time.time < wakeAt - 0.001f)
            {
                return;
            }
            frame = Time.frameCount;
            if (!body.MoveNext())
            {
                Engine.routines.Remove(this);
                return;
            }
            var wait = body.Current as WaitForSeconds;
            // A yielded Coroutine or WWW resumes on the next frame; Unity waits for the inner
            // coroutine to end or the download to finish.
            wakeAt = wait == null ? 0 : Time.time + wait.seconds;
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// The host's part: the objects alive, the scene builders, and the frame loop.
    /// </summary>
    public static class Engine
    {
        public static readonly List<GameObject> objects = new List<GameObject>();
        public static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        public static string scene;
        internal static string nextScene;
        internal static readonly List<Coroutine> routines = new List<Coroutine>();
        internal static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();

        public static void Reset()
        {
            foreach (GameObject obj in objects.ToArray())
            {
                Kill(obj);
            }
            routines.Clear();
            doomed.Clear();
            DG.Tweening.Tweener.running.Clear();
            Time.frameCount = 0;
            scene = nextScene = null;
        }

        public static void Run(float seconds)
        {
            for (int i = (int)Math.Round(seconds / Time.deltaTime); i > 0; i--)
            {
                Frame();
            }
        }

        public static void Frame()
        {
            AwakeAll();
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    Call(behaviour, "Start");
                }
            }
            foreach (MonoBehaviour behaviour in Behaviours())
            {
                Call(behaviour, "Update");
            }
            foreach (Coroutine routine in routines.ToArray())
            {
                routine.Resume();
            }
            DG.Tweening.Tweener.UpdateAll(Time.deltaTime);
            Input.touches = new Touch[0];
            Input.mouseHeld = false;
            Time.frameCount++;
            foreach (KeyValuePair<Object, float> entry in doomed.ToArray())
            {
                if (entry.Value <= Time.time + 0.001f)
                {
                    doomed.Remove(entry);
                    Kill(entry.Key);
                }
            }
            if (nextScene != null)
            {
                scene = nextScene;
                nextScene = null;
                foreach (GameObject obj in objects.ToArray())
                {
                    if (obj.transform.parent == null && !obj.kept)
                    {
                        Kill(obj);
                    }
                }
                scenes[scene]();
                AwakeAll();
            }
        }

        internal static void AwakeAll()
        {
            foreach (GameObject obj in objects.ToArray())
            {
                foreach (Component component in obj.components.ToArray())
                {
                    var behaviour = component as MonoBehaviour;
                    if (behaviour != null && !behaviour.awoke && !obj.destroyed && obj.activeInHierarchy)
                    {
                        behaviour.awoke = true;
                        Call(behaviour, "Awake");
                    }
                }
            }
        }

        static List<MonoBehaviour> Behaviours()
        {
            var list = new List<MonoBehaviour>();
            foreach (GameObject obj in objects)
            {
                foreach (Component component in obj.components)
                {
                    var behaviour = component as MonoBehaviour;
                    if (behaviour != null && behaviour.enabled && obj.activeInHierarchy)
                    {
                        list.Add(behaviour);
                    }
                }
            }
            return list;
        }

        static void Call(MonoBehaviour behaviour, string method)
        {
            MethodInfo info = behaviour.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (info != null && !behaviour.destroyed)
            {
                info.Invoke(behaviour, null);
            }
        }

        static void Kill(Object obj)
        {
            var gameObject = obj as GameObject;
            if (obj.destroyed)
            {
                return;
            }
            if ((object)gameObject == null)
            {
                var component = (Component)obj;
                component.gameObject.components.Remove(component);
                component.destroyed = true;
                return;
            }
            foreach (Transform child in gameObject.transform)
            {
                Kill(child.gameObject);
            }
            gameObject.transform.SetParent(null, false);
            gameObject.destroyed = gameObject.transform.destroyed = true;
            foreach (Component component in gameObject.components)
            {
                component.destroyed = true;
            }
            objects.Remove(gameObject);
        }
    }

    public static class Time
    {
        public static float deltaTime
        {
            // A fixed 0.02 s per frame, whatever the real time; in Unity it is the measured frame
            // time.
            get { return 0.02f; }
        }

        public static int frameCount { get; internal set; }

        public static float time
        {
            // Counted from Engine.Reset in frames × 0.02, so 50 frames read 1 s however long they
            // really took.
            get { return frameCount * deltaTime; }
        }
    }

    public struct Touch
    {
        /// <summary>
        /// Position only; Unity's Touch also carries phase and finger id.
        /// </summary>
        public Vector2 position;
    }

    /// <summary>
    /// Holds what the start sets for one frame; the frame clears it.
    /// </summary>
    public static class Input
    {
        public static Touch[] touches = new Touch[0];
        public static Vector3 mousePosition;
        public static bool mouseHeld;

        public static int touchCount
        {
            get { return touches.Length; }
        }

        public static bool GetMouseButton(int button)
        {
            // Only button 0 can be held here; Unity reports the other buttons too.
            return button == 0 && mouseHeld;
        }
    }

    /// <summary>
    /// Orthographic, 720 x 1280 pixels showing orthographicSize world units above and below its centre.
    /// </summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 720;
        /// <summary>
        /// A fixed 720 × 1280 screen; in Unity these follow the real display.
        /// </summary>
        public int pixelHeight = 1280;

        public static Camera main
        {
            // Returns the first active camera whatever its tag; Unity's main is the enabled camera
            // tagged MainCamera.
            get
            {
                foreach (GameObject obj in Engine.objects)
                {
                    var camera = obj.GetComponent<Camera>();
                    if (camera != null && obj.activeInHierarchy)
                    {
                        return camera;
                    }
                }
                return null;
            }
        }

        float pixelsPerUnit
        {
            get { return pixelHeight / (2 * orthographicSize); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 point)
        {
            return transform.position + new Vector3((point.x - pixelWidth / 2f) / pixelsPerUnit, (point.y - pixelHeight / 2f) / pixelsPerUnit, point.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 point)
        {
            Vector3 offset = point - transform.position;
            return new Vector3(offset.x * pixelsPerUnit + pixelWidth / 2f, offset.y * pixelsPerUnit + pixelHeight / 2f, offset.z);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public struct RaycastHit2D
    {
        public Collider2D collider;
    }

    public static class Physics2D
    {
        /// <summary>
        /// Only the zero direction is cast: the topmost (newest) circle that holds the point.
        /// </summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction)
        {
            var hit = new RaycastHit2D();
            foreach (GameObject obj in Engine.objects)
            {
                var circle = obj.GetComponent<CircleCollider2D>();
                Vector3 centre = obj.transform.position;
                centre.z = 0;
                if (circle != null && circle.enabled && obj.activeInHierarchy && Vector3.Distance(origin, centre) <= circle.radius * obj.transform.lossyScale.x)
                {
                    hit.collider = circle;
                }
            }
            return hit;
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        bool isPlaying;

        public void Play()
        {
            isPlaying = true;
            Console.WriteLine("music " + clip.name + " starts");
        }

        public void Stop()
        {
            if (isPlaying)
            {
                Console.WriteLine("music " + clip.name + " stops");
            }
            isPlaying = false;
        }
    }

    public class Texture : Object
    {
    }

    public enum TextureFormat { DXT5 }

    public class Texture2D : Texture
    {
        public Texture2D(int width, int height)
        {
            // Width and height are ignored and no pixels exist; the name "blank" is what Show
            // prints, where Unity leaves a new texture's name empty.
            name = "blank";
        }

        public Texture2D(int width, int height, TextureFormat format, bool mipChain) : this(width, height)
        {
        }
    }

    public class Sprite : Object
    {
        public Texture2D texture;

        public static Sprite Create(Texture2D texture, Rect rect, Vector2 pivot)
        {
            // Rect and pivot are ignored, and the sprite takes the texture's name.
            return new Sprite { name = texture.name, texture = texture };
        }
    }

    public struct Rect
    {
        /// <summary>
        /// Keeps none of its values; Unity's Rect stores position and size.
        /// </summary>
        public Rect(float x, float y, float width, float height)
        {
        }
    }

    public class WWW
    {
        public string error;

        public WWW(string url)
        {
        }

        public void LoadImageIntoTexture(Texture2D texture)
        {
            // No network here: the texture stays blank.
        }

        public void Dispose()
        {
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }
    }

    public class HideInInspector : Attribute
    {
    }

    public static class Mathf
    {
        public static float Min(float a, float b)
        {
            return Math.Min(a, b);
        }

        public static float Max(float a, float b)
        {
            return Math.Max(a, b);
        }
    }

    public static class Random
    {
        static readonly System.Random generator = new System.Random();

        public static int Range(int min, int max)
        {
            return generator.Next(min, max);
        }

        public static float Range(float min, float max)
        {
            // Never returns max; Unity's float Range can.
            return min + (float)generator.NextDouble() * (max - min);
        }
    }

    public struct Vector2
    {
        public float x, y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0, 0); }
        }
    }

    public struct Vector3
    {
        public float x, y, z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0, 0, 0); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1, 1, 1); }
        }

        public static float Distance(Vector3 a, Vector3 b)
        {
            Vector3 d = a - b;
            return (float)Math.Sqrt(d.x * d.x + d.y * d.y + d.z * d.z);
        }

        public static Vector3 Scale(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x * b.x, a.y * b.y, a.z * b.z);
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public static bool operator ==(Vector3 a, Vector3 b)
        {
            return Distance(a, b) < 1e-5f;
        }

        public static bool operator !=(Vector3 a, Vector3 b)
        {
            return !(a == b);
        }

        public override bool Equals(object other)
        {
            return other is Vector3 && this == (Vector3)other;
        }

        public override int GetHashCode()
        {
            return x.GetHashCode() ^ y.GetHashCode() ^ z.GetHashCode();
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0);
        }

        public static implicit operator Vector2(Vector3 v)
        {
            return new Vector2(v.x, v.y);
        }
    }

    public struct Quaternion
    {
        public Vector3 eulerAngles;

        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }

        public static Quaternion Euler(Vector3 euler)
        {
            // Stores the angles as given, so eulerAngles reads back exactly what Euler got,
            // unwrapped; Unity stores a quaternion and reads angles back within 0 to 360.
            return new Quaternion { eulerAngles = euler };
        }
    }
}

namespace UnityEngine.UI
{
    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class RawImage : Behaviour
    {
        public Texture texture;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// At the end of the frame: removes what DontDestroyOnLoad did not keep and builds the scene
        /// through the builder registered in Engine.scenes.
        /// </summary>
        public static void LoadScene(string sceneName)
        {
            Engine.nextScene = sceneName;
        }
    }
}
