// Stand-in for Unity's built-in components and input: camera, screen, renderers, sound,
// colliders, particles. Nothing is drawn or heard; sounds print what plays.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public static class Screen
    {
        /// <summary>
        /// Width and height begin at fixed values and change only through Engine.SetScreen, unlike
        /// Unity, where they follow the actual window or display.
        /// </summary>
        public static int width { get; internal set; } = 1080;
        public static int height { get; internal set; } = 1920;
        public static bool fullScreen { get; set; } = true;
    }

    /// <summary>An orthographic camera looking along +z; rect is its viewport, in screen fractions.</summary>
    public class Camera : Behaviour
    {
        public float orthographicSize = 5f;
        public float depth;
        public float nearClipPlane = 0.3f;
        public Rect rect = new Rect(0f, 0f, 1f, 1f);

        /// <summary>The active camera tagged MainCamera.</summary>
        public static Camera main
        {
            get
            {
                // Only the object's active state is checked, not whether the Camera itself is
                // enabled, unlike Unity, which returns the first enabled camera tagged MainCamera.
                return Engine.objects.Where(o => o.tag == "MainCamera" && o.activeInHierarchy)
                    .Select(o => o.GetComponent<Camera>()).FirstOrDefault(c => c != null);
            }
        }

        private float Aspect
        {
            get { return rect.width * Screen.width / (rect.height * Screen.height); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float nx = (position.x - rect.x * Screen.width) / (rect.width * Screen.width) * 2f - 1f;
            float ny = (position.y - rect.y * Screen.height) / (rect.height * Screen.height) * 2f - 1f;
            Vector3 c = transform.position;
            return new Vector3(c.x + nx * orthographicSize * Aspect, c.y + ny * orthographicSize, c.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Vector3 c = transform.position;
            float nx = (position.x - c.x) / (orthographicSize * Aspect);
            float ny = (position.y - c.y) / orthographicSize;
            return new Vector3(rect.x * Screen.width + (nx + 1f) / 2f * rect.width * Screen.width,
                rect.y * Screen.height + (ny + 1f) / 2f * rect.height * Screen.height, position.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            return new Ray { origin = ScreenToWorldPoint(new Vector3(position.x, position.y, nearClipPlane)), direction = new Vector3(0f, 0f, 1f) };
        }
    }

    public static class Input
    {
        public static Vector3 mousePosition
        {
            get { return Engine.pointer; }
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return Engine.keysDown.Contains(key);
        }
    }

    public class Sprite : Object
    {
    }

    public class Material
    {
        public Color color = Color.white;
    }

    public class SpriteRenderer : Behaviour
    {
        private Material rendererMaterial;
        public Sprite sprite;

        /// <summary>Each renderer has its own material.</summary>
        public Material material
        {
            get { return rendererMaterial ?? (rendererMaterial = new Material()); }
        }
    }

    public class AudioClip : Object
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Pause because nothing plays to an end here, whereas Unity
            // sets it false once a clip that does not loop finishes.
            isPlaying = true;
            Console.WriteLine("music: " + clip?.name);
        }

        public void Pause()
        {
            isPlaying = false;
            Console.WriteLine("music paused: " + clip?.name);
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            Console.WriteLine("sound: " + oneShot.name);
        }
    }

    public class BoxCollider2D : Behaviour
    {
        public Vector2 offset;
        public Vector2 size = new Vector2(1f, 1f);

        public bool OverlapPoint(Vector2 point)
        {
            Vector3 scale = transform.lossyScale;
            Vector3 center = transform.position + Vector3.Scale(offset, scale);
            // The box ignores the transform's rotation, unlike Unity, where a 2D box collider
            // turns with its object.
            return Math.Abs(point.x - center.x) <= Math.Abs(size.x * scale.x) / 2f
                && Math.Abs(point.y - center.y) <= Math.Abs(size.y * scale.y) / 2f;
        }
    }

    public struct ParticleCollisionEvent
    {
        public Component colliderComponent;
    }

    public class ParticleSystem : Behaviour
    {
        internal bool collisionEnabled = true;
        internal readonly List<GameObject> collisions = new List<GameObject>();

        public CollisionModule collision
        {
            get { return new CollisionModule(this); }
        }

        /// <summary>Hands over the collisions with other since the last call.</summary>
        public int GetCollisionEvents(GameObject other, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            foreach (GameObject o in collisions.Where(o => o == other).ToList())
            {
                collisionEvents.Add(new ParticleCollisionEvent { colliderComponent = o.transform });
                collisions.Remove(o);
            }
            return collisionEvents.Count;
        }

        /// <summary>Writes through to its particle system.</summary>
        public struct CollisionModule
        {
            private readonly ParticleSystem system;

            internal CollisionModule(ParticleSystem system)
            {
                this.system = system;
            }

            public bool enabled
            {
                get { return system.collisionEnabled; }
                set { system.collisionEnabled = value; }
            }
        }
    }
}
