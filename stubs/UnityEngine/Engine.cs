// Stand-in for the Unity engine's player loop, for the host that plays the engine's part: it
// registers scenes and resources, sets the screen, feeds the pointer and keys and runs frames.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.UI;

namespace UnityEngine
{
    public static class Engine
    {
        internal static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static readonly Dictionary<string, Object> resources = new Dictionary<string, Object>();
        private static readonly List<KeyValuePair<float, Object>> destroys = new List<KeyValuePair<float, Object>>();
        private static string pendingScene;
        private static bool building;
        internal static Vector3 pointer;
        internal static bool pressed;
        private static bool wasPressed;
        private static GameObject mouseTarget;
        private static readonly HashSet<KeyCode> pendingKeys = new HashSet<KeyCode>();
        internal static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        /// <summary>Runs once a frame after the behaviours, with the frame's delta time (tweens).</summary>
        public static event Action<float> Frame;

        /// <summary>Raised by Reset, for the plug-ins to drop what they run.</summary>
        public static event Action Cleared;

        /// <summary>Set by Application.Quit.</summary>
        public static bool quit { get; internal set; }

        public static void RegisterScene(string name, Action build)
        {
            scenes[name] = build;
        }

        public static void RegisterResource(string path, Object asset)
        {
            resources[path] = asset;
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void Press(Vector3 screenPoint)
        {
            pointer = screenPoint;
            pressed = true;
        }

        public static void Move(Vector3 screenPoint)
        {
            pointer = screenPoint;
        }

        public static void Release()
        {
            pressed = false;
        }

        public static void PressKey(KeyCode key)
        {
            pendingKeys.Add(key);
        }

        /// <summary>Presses the Button on the active object of that name; false when there is none.</summary>
        public static bool Click(string name)
        {
            Button button = Find(name)?.GetComponent<Button>();
            if (button == null)
            {
                return false;
            }
            button.onClick.Invoke();
            return true;
        }

        /// <summary>The active object of that name, or null.</summary>
        public static GameObject Find(string name)
        {
            return objects.FirstOrDefault(o => o.name == name && o.activeInHierarchy);
        }

        /// <summary>A particle of the system hits other: OnParticleCollision goes to its behaviours.</summary>
        public static void Collide(ParticleSystem system, GameObject other)
        {
            system.collisions.Add(other);
            Send(system.gameObject, "OnParticleCollision", other);
        }

        /// <summary>
        /// Loads the scene at the end of the frame: every object is destroyed and the scene's
        /// builder makes the new ones, which are awoken once all of them exist.
        /// </summary>
        internal static void LoadScene(string name)
        {
            pendingScene = name;
        }

        /// <summary>Forgets every object and unsaved setting, as a new run of the game would.</summary>
        public static void Reset()
        {
            foreach (GameObject o in objects.ToArray())
            {
                DestroyNow(o);
            }
            destroys.Clear();
            pendingScene = null;
            pressed = wasPressed = false;
            mouseTarget = null;
            pendingKeys.Clear();
            quit = false;
            PlayerPrefs.Reload();
            Cleared?.Invoke();
        }

        public static void RunFrame(float deltaTime)
        {
            Time.deltaTime = deltaTime;
            Time.time += deltaTime;
            keysDown.Clear();
            keysDown.UnionWith(pendingKeys);
            pendingKeys.Clear();
            HandlePointer();

            List<MonoBehaviour> behaviours = Behaviours();
            foreach (MonoBehaviour b in behaviours.Where(b => Active(b) && !b.started))
            {
                b.started = true;
                Call(b, "Start");
            }
            foreach (MonoBehaviour b in behaviours.Where(Active))
            {
                Call(b, "Update");
            }
            foreach (MonoBehaviour b in behaviours)
            {
                RunInvokes(b);
                RunCoroutines(b);
            }
            Frame?.Invoke(deltaTime);
            EndOfFrame();
        }

        private static void HandlePointer()
        {
            if (pressed && !wasPressed)
            {
                mouseTarget = HitTest();
                Send(mouseTarget, "OnMouseDown");
            }
            else if (pressed)
            {
                Send(mouseTarget, "OnMouseDrag");
            }
            else if (wasPressed)
            {
                Send(mouseTarget, "OnMouseUp");
                if (mouseTarget != null && HitTest() == mouseTarget)
                {
                    Send(mouseTarget, "OnMouseUpAsButton");
                }
                mouseTarget = null;
            }
            wasPressed = pressed;
        }

        /// <summary>The active collider under the pointer nearest the camera.</summary>
        private static GameObject HitTest()
        {
            Camera camera = Camera.main;
            if (camera == null)
            {
                return null;
            }
            Vector3 world = camera.ScreenToWorldPoint(pointer);
            BoxCollider2D best = null;
            foreach (GameObject o in objects.Where(o => o.activeInHierarchy))
            {
                BoxCollider2D c = o.GetComponent<BoxCollider2D>();
                if (c != null && c.enabled && c.OverlapPoint(world) && (best == null || c.transform.position.z < best.transform.position.z))
                {
                    best = c;
                }
            }
            return best == null ? null : best.gameObject;
        }

        private static List<MonoBehaviour> Behaviours()
        {
            return objects.SelectMany(o => o.components.OfType<MonoBehaviour>()).ToList();
        }

        private static bool Active(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.gameObject.activeInHierarchy;
        }

        private static void RunInvokes(MonoBehaviour b)
        {
            foreach (KeyValuePair<float, string> invoke in b.invokes.Where(i => i.Key <= Time.time).ToList())
            {
                b.invokes.Remove(invoke);
                if (Active(b))
                {
                    Call(b, invoke.Value);
                }
            }
        }

        private static void RunCoroutines(MonoBehaviour b)
        {
            // A disabled behaviour loses its coroutines here, because Active checks enabled; Unity
            // stops coroutines only when the object is deactivated or destroyed, not when the
            // behaviour is disabled.
            if (!Active(b))
            {
                b.coroutines.Clear();
                return;
            }
            foreach (IEnumerator routine in b.coroutines.ToList())
            {
                if (Ready(routine.Current) && !Step(routine))
                {
                    b.coroutines.Remove(routine);
                }
            }
        }

        /// <summary>Advances a coroutine; false when it has ended.</summary>
        internal static bool Step(IEnumerator routine)
        {
            if (!routine.MoveNext())
            {
                return false;
            }
            if (routine.Current is WaitForSeconds wait)
            {
                wait.until = Time.time + wait.seconds;
            }
            return true;
        }

        private static bool Ready(object current)
        {
            return !(current is WaitForSeconds wait) || Time.time >= wait.until;
        }

        internal static void Send(GameObject target, string method, params object[] args)
        {
            if (target == null)
            {
                return;
            }
            foreach (MonoBehaviour b in target.components.OfType<MonoBehaviour>().ToList())
            {
                Call(b, method, args);
            }
        }

        private static void Call(MonoBehaviour b, string method, params object[] args)
        {
            MethodInfo m = b.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            if (m != null)
            {
                // The return value is dropped, so a Start written as an IEnumerator never runs its
                // body here, unlike Unity, which runs such a Start as a coroutine.
                m.Invoke(b, m.GetParameters().Length == 0 ? null : args);
            }
        }

        /// <summary>Awakes the behaviours of an object and its children that are active in the hierarchy.</summary>
        internal static void Wake(GameObject o)
        {
            if (building || o.destroyed || !o.activeInHierarchy)
            {
                return;
            }
            foreach (MonoBehaviour b in o.components.OfType<MonoBehaviour>().Where(b => !b.awoken).ToList())
            {
                b.awoken = true;
                Call(b, "Awake");
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                Wake(child.gameObject);
            }
        }

        internal static void Destroy(Object obj, float t)
        {
            destroys.Add(new KeyValuePair<float, Object>(Time.time + t, obj));
        }

        private static void EndOfFrame()
        {
            foreach (KeyValuePair<float, Object> d in destroys.Where(d => d.Key <= Time.time).ToList())
            {
                destroys.Remove(d);
                // The cast requires a GameObject, so destroying a component fails here, unlike
                // Unity, which removes just that component.
                DestroyNow((GameObject)d.Value);
            }
            if (pendingScene == null)
            {
                return;
            }
            string name = pendingScene;
            pendingScene = null;
            foreach (GameObject o in objects.ToArray())
            {
                DestroyNow(o);
            }
            Console.WriteLine("scene: " + name);
            building = true;
            scenes[name]();
            building = false;
            foreach (GameObject o in objects.Where(o => o.transform.parent == null).ToList())
            {
                Wake(o);
            }
        }

        private static void DestroyNow(GameObject o)
        {
            if (o.isDestroyed)
            {
                return;
            }
            foreach (Transform child in o.transform.children.ToList())
            {
                DestroyNow(child.gameObject);
            }
            // No OnDisable or OnDestroy message is sent, unlike Unity, which calls both on the
            // behaviours of a destroyed object.
            o.isDestroyed = true;
            o.transform.SetParent(null);
            objects.Remove(o);
        }

        /// <summary>
        /// Copies the tree under the original's game object. Each component of the copy is a new
        /// instance with the original's public fields; references into the tree point at the copies.
        /// </summary>
        internal static T Copy<T>(T original) where T : Object
        {
            GameObject root = original is Component component ? component.gameObject : original as GameObject;
            Dictionary<object, object> map = new Dictionary<object, object>();
            GameObject copy = CopyTree(root, map);
            copy.transform.localPosition = root.transform.position;
            foreach (KeyValuePair<object, object> pair in map.Where(p => p.Key is Component && !(p.Key is Transform)).ToList())
            {
                // Only public instance fields are carried over, and only Object references and
                // arrays of them are remapped; Unity copies every serialized field, private ones
                // marked SerializeField included, and also remaps references held in lists.
                foreach (FieldInfo f in pair.Key.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public))
                {
                    f.SetValue(pair.Value, Remap(f.GetValue(pair.Key), map));
                }
            }
            Wake(copy);
            return (T)map[original];
        }

        private static GameObject CopyTree(GameObject source, Dictionary<object, object> map)
        {
            // Every copied object keeps its source's name, whereas Unity appends (Clone) to the
            // name of the instantiated root.
            GameObject o = new GameObject(source.name) { tag = source.tag, isStatic = source.isStatic, activeSelf = source.activeSelf };
            o.transform.localPosition = source.transform.localPosition;
            o.transform.localScale = source.transform.localScale;
            o.transform.eulerAngles = source.transform.eulerAngles;
            map[source] = o;
            map[source.transform] = o.transform;
            foreach (Component c in source.components.Where(c => !(c is Transform)))
            {
                Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
                o.Attach(copy);
                map[c] = copy;
            }
            foreach (Transform child in source.transform.children)
            {
                CopyTree(child.gameObject, map).transform.SetParent(o.transform);
            }
            return o;
        }

        private static object Remap(object value, Dictionary<object, object> map)
        {
            if (value is Object o && map.TryGetValue(o, out object copy))
            {
                return copy;
            }
            if (value is Array array && typeof(Object).IsAssignableFrom(array.GetType().GetElementType()))
            {
                Array a = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    a.SetValue(Remap(array.GetValue(i), map), i);
                }
                return a;
            }
            return value;
        }
    }
}
