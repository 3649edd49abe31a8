// Stand-in for the Unity engine: scene objects, their components and the assets that the scripts
// hold. Textures, materials and clips are named placeholders; nothing is drawn or heard.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        /// <summary>
        /// Adds a scene object with the original's name and tag at the given pose, and returns its
        /// Transform.
        /// </summary>
        public static Object Instantiate(Object original, Vector3 position, Quaternion rotation)
        {
            GameObject source = ((Component)original).gameObject;
            GameObject copy = new GameObject(source.name);
            copy.tag = source.tag;
            copy.transform.position = position;
            copy.transform.rotation = rotation;
            Engine.Log("Instantiate " + copy.name + " at " + position);
            return copy.transform;
        }

        public static void Destroy(GameObject gameObject)
        {
            Engine.Objects.Remove(gameObject);
            Engine.Log("Destroy " + gameObject.name);
        }
    }

    public class Texture : Object
    {
    }

    public class Material : Object
    {
        public Texture mainTexture;
    }

    public class AudioClip : Object
    {
    }

    public static class RenderSettings
    {
        public static Material skybox;
    }

    /// <summary>
    /// An object of the scene: it joins the scene that is loaded when it is made.
    /// </summary>
    public class GameObject : Object
    {
        public string tag = "Untagged";
        public readonly Transform transform;
        readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
            Engine.Objects.Add(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            components.Add(component);
            return component;
        }

        /// <summary>
        /// The components of that type, in the order they were added.
        /// </summary>
        public Component[] GetComponents(Type type)
        {
            return components.FindAll(type.IsInstanceOfType).ToArray();
        }

        public static GameObject FindGameObjectWithTag(string tag)
        {
            return Engine.Objects.Find(gameObject => gameObject.tag == tag);
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform
        {
            get { return gameObject.transform; }
        }

        public Rigidbody rigidbody
        {
            get { return (Rigidbody)First(typeof(Rigidbody)); }
        }

        public AudioSource audio
        {
            get { return (AudioSource)First(typeof(AudioSource)); }
        }

        public Camera camera
        {
            get { return (Camera)First(typeof(Camera)); }
        }

        public Component[] GetComponents(Type type)
        {
            return gameObject.GetComponents(type);
        }

        Component First(Type type)
        {
            Component[] found = GetComponents(type);
            return found.Length > 0 ? found[0] : null;
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Quaternion rotation;

        /// <summary>
        /// The unit vector that the object looks along.
        /// </summary>
        public Vector3 forward
        {
            get { return rotation * new Vector3(0, 0, 1); }
        }

        public void LookAt(Transform target)
        {
            Vector3 direction = (target.position - position).normalized;
            rotation.eulerAngles = new Vector3(-MathF.Asin(direction.y), MathF.Atan2(direction.x, direction.z), 0) * (180 / MathF.PI);
        }
    }

    public class MonoBehaviour : Component
    {
        internal bool started;

        public void StartCoroutine(IEnumerator routine)
        {
            Engine.StartRoutine(this, routine);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Engine.AddInvoke(this, methodName, time, repeatRate);
        }

        public void CancelInvoke(string methodName)
        {
            Engine.CancelInvoke(this, methodName);
        }
    }

    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public Vector3 angularVelocity;
        public bool useGravity = true;
    }

    /// <summary>
    /// A sphere round the object's position, which Physics.Raycast can hit.
    /// </summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
    }

    public class AudioSource : Component
    {
        public AudioClip clip;

        public void Play()
        {
            Engine.Log("Play " + (clip == null ? "nothing" : clip.name));
        }

        public void Pause()
        {
            Engine.Log("Pause " + (clip == null ? "nothing" : clip.name));
        }
    }

    /// <summary>
    /// A pinhole camera with a 60 degree vertical field of view on its object's transform. Screen
    /// points have their origin at the bottom left, y up.
    /// </summary>
    public class Camera : Component
    {
        static readonly float tanHalfView = MathF.Tan(MathF.PI / 6);

        public static Camera main
        {
            get
            {
                GameObject found = GameObject.FindGameObjectWithTag("MainCamera");
                return found == null ? null : found.transform.camera;
            }
        }

        public Ray ScreenPointToRay(Vector3 position)
        {
            float x = (position.x / Screen.width * 2 - 1) * tanHalfView * Screen.width / Screen.height;
            float y = (position.y / Screen.height * 2 - 1) * tanHalfView;
            Quaternion rotation = transform.rotation;
            return new Ray(transform.position, rotation * new Vector3(x, y, 1));
        }

        /// <summary>
        /// The screen point of a world point; z is its depth in front of the camera.
        /// </summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Quaternion rotation = transform.rotation;
            Vector3 offset = position - transform.position;
            float depth = Vector3.Dot(offset, rotation * new Vector3(0, 0, 1));
            float x = Vector3.Dot(offset, rotation * new Vector3(1, 0, 0)) / (depth * tanHalfView * Screen.width / Screen.height);
            float y = Vector3.Dot(offset, rotation * new Vector3(0, 1, 0)) / (depth * tanHalfView);
            return new Vector3((x + 1) / 2 * Screen.width, (y + 1) / 2 * Screen.height, depth);
        }
    }

    public struct RaycastHit
    {
        public Collider collider;
    }

    public static class Physics
    {
        public static Vector3 gravity = new Vector3(0, -9.81f, 0);

        /// <summary>
        /// Finds the nearest collider of the scene that the ray enters.
        /// </summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo)
        {
            hitInfo = new RaycastHit();
            float nearest = float.MaxValue;
            foreach (GameObject gameObject in Engine.Objects)
            {
                foreach (Collider collider in gameObject.GetComponents(typeof(Collider)))
                {
                    Vector3 toCentre = collider.transform.position - ray.origin;
                    float along = Vector3.Dot(toCentre, ray.direction);
                    float inside = collider.radius * collider.radius - (Vector3.Dot(toCentre, toCentre) - along * along);
                    if (inside < 0)
                    {
                        continue;
                    }
                    float distance = along - MathF.Sqrt(inside);
                    if (distance >= 0 && distance < nearest)
                    {
                        nearest = distance;
                        hitInfo.collider = collider;
                    }
                }
            }
            return hitInfo.collider != null;
        }
    }
}
