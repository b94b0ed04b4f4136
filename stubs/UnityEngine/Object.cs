// Stand-in for Unity's object model: objects, game objects, components, transforms and behaviours.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class Object
    {
        private string objectName;

        public virtual string name
        {
            get { return objectName; }
            set { objectName = value; }
        }

        internal virtual bool destroyed
        {
            get { return false; }
        }

        /// <summary>
        /// Copies the whole tree of a game object, or of a component's game object, and returns the
        /// copy of the original.
        /// </summary>
        public static T Instantiate<T>(T original) where T : Object
        {
            return Engine.Copy(original);
        }

        /// <summary>Takes effect at the end of the frame in which the delay runs out.</summary>
        public static void Destroy(Object obj, float t = 0f)
        {
            Engine.Destroy(obj, t);
        }

        private static bool IsNull(Object o)
        {
            return ReferenceEquals(o, null) || o.destroyed;
        }

        public static bool operator ==(Object a, Object b)
        {
            return IsNull(a) ? IsNull(b) : !IsNull(b) && ReferenceEquals(a, b);
        }

        public static bool operator !=(Object a, Object b)
        {
            return !(a == b);
        }

        public static implicit operator bool(Object o)
        {
            return !IsNull(o);
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isDestroyed;
        public string tag = "Untagged";
        public bool isStatic;

        public GameObject(string name = "GameObject")
        {
            this.name = name;
            transform = new Transform();
            Attach(transform);
            Engine.objects.Add(this);
        }

        public Transform transform { get; }

        public bool activeSelf { get; internal set; } = true;

        public bool activeInHierarchy
        {
            get { return activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy); }
        }

        internal override bool destroyed
        {
            get { return isDestroyed; }
        }

        public void SetActive(bool value)
        {
            activeSelf = value;
            // Only Awake is sent, and only when the object becomes active; OnEnable and OnDisable
            // never run, here or when enabled changes, whereas Unity sends them as objects and
            // behaviours turn on and off.
            Engine.Wake(this);
        }

        public T GetComponent<T>()
        {
            return components.OfType<T>().FirstOrDefault();
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            Attach(component);
            Engine.Wake(this);
            return component;
        }

        internal void Attach(Component component)
        {
            component.gameObject = this;
            components.Add(component);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public override string name
        {
            get { return gameObject.name; }
            set { gameObject.name = value; }
        }

        internal override bool destroyed
        {
            get { return gameObject.isDestroyed; }
        }

        public T GetComponent<T>()
        {
            return gameObject.GetComponent<T>();
        }
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    /// <summary>
    /// The engine calls Awake, Start, Update and the OnMouse messages by name, even when private.
    /// </summary>
    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;
        internal readonly List<IEnumerator> coroutines = new List<IEnumerator>();
        internal readonly List<KeyValuePair<float, string>> invokes = new List<KeyValuePair<float, string>>();

        /// <summary>Runs at once up to the first yield; stopped when the object goes inactive.</summary>
        public void StartCoroutine(IEnumerator routine)
        {
            if (!gameObject.activeInHierarchy)
            {
                Debug.Log("Coroutine couldn't be started because " + name + " is inactive");
                return;
            }
            if (Engine.Step(routine))
            {
                coroutines.Add(routine);
            }
        }

        public void Invoke(string methodName, float time)
        {
            invokes.Add(new KeyValuePair<float, string>(Time.time + time, methodName));
        }
    }

    public class WaitForSeconds
    {
        internal readonly float seconds;
        internal float until;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    /// <summary>
    /// World position is the parent's position plus localPosition scaled by the parent's lossy
    /// scale. Rotation is kept but not applied to positions.
    /// </summary>
    public class Transform : Component
    {
        private Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Vector3 localScale { get; set; } = new Vector3(1f, 1f, 1f);
        public Vector3 eulerAngles { get; set; }

        public Vector3 lossyScale
        {
            get { return parent == null ? localScale : Vector3.Scale(parent.lossyScale, localScale); }
        }

        public Vector3 position
        {
            get { return parent == null ? localPosition : parent.position + Vector3.Scale(localPosition, parent.lossyScale); }
            set
            {
                if (parent == null)
                {
                    localPosition = value;
                    return;
                }
                Vector3 s = parent.lossyScale;
                Vector3 d = value - parent.position;
                localPosition = new Vector3(Divide(d.x, s.x), Divide(d.y, s.y), Divide(d.z, s.z));
            }
        }

        /// <summary>Setting the parent keeps the world position.</summary>
        public Transform parent
        {
            get { return parentTransform; }
            set
            {
                Vector3 world = position;
                SetParent(value);
                position = world;
                Engine.Wake(gameObject);
            }
        }

        public void Rotate(Vector3 eulers)
        {
            // Angles are summed axis by axis, which matches Unity only for turns about a single
            // axis; Unity composes the rotation in local space.
            eulerAngles = eulerAngles + eulers;
        }

        internal void SetParent(Transform value)
        {
            if (parentTransform != null)
            {
                parentTransform.children.Remove(this);
            }
            parentTransform = value;
            if (value != null)
            {
                value.children.Add(this);
            }
        }

        private static float Divide(float a, float b)
        {
            return b == 0f ? 0f : a / b;
        }
    }
}
