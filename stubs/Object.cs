// Stand-in for the Unity engine: objects, game objects and components, with no rendering.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;

        public string name { get; set; }

        public static implicit operator bool(Object obj) => obj is not null && !obj.destroyed;

        /// <summary>
        /// Clones the hierarchy with its components; references inside it point at the clones.
        /// </summary>
        public static GameObject Instantiate(GameObject original, Transform parent)
        {
            Dictionary<Object, Object> clones = new();
            GameObject clone = Clone(original, clones);
            List<Component> components = clones.Values.OfType<Component>().ToList();
            foreach (Component component in components)
                Engine.Remap(component, clones);
            clone.name = original.name + "(Clone)";
            clone.transform.SetParent(parent, false);
            foreach (Component component in components)
                Engine.Send(component, "Awake");
            return clone;
        }

        static GameObject Clone(GameObject original, Dictionary<Object, Object> clones)
        {
            GameObject clone = new(original.name);
            clone.SetActive(original.activeSelf);
            clone.components.Clear();
            clones[original] = clone;
            foreach (Component component in original.components)
            {
                Component copy = (Component)component.MemberwiseClone();
                copy.started = false;
                clones[component] = copy;
                clone.components.Add(copy);
            }
            clone.transform = clone.GetComponent<Transform>();
            clone.transform.children = new();
            clone.transform.parent = null;
            foreach (Transform child in original.transform)
                Clone(child.gameObject, clones).transform.SetParent(clone.transform, false);
            return clone;
        }

        public static T FindObjectOfType<T>() where T : Object => Engine.Find<T>(false).FirstOrDefault();

        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object => Engine.Find<T>(includeInactive);

        public static T[] FindObjectsByType<T>(FindObjectsSortMode sortMode) where T : Object => Engine.Find<T>(false);
    }

    public enum FindObjectsSortMode { None }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new();
        // Only a root's scene counts: children follow their root. Objects made outside a scene
        // load are assets (prefabs), never found nor run.
        internal Scene ownScene = SceneManager.building;

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<RectTransform>();
            Engine.objects.Add(this);
        }

        public Transform transform { get; internal set; }
        public bool activeSelf { get; private set; } = true;
        public bool activeInHierarchy => activeSelf && (transform.parent is null || transform.parent.gameObject.activeInHierarchy);
        public Scene scene => transform.parent is null ? ownScene : transform.parent.gameObject.scene;

        /// <summary>
        /// Only sets the flag: unlike Unity, no OnEnable or OnDisable is sent to the object's
        /// behaviours.
        /// </summary>
        public void SetActive(bool value) => activeSelf = value;

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            Component component = (Component)Activator.CreateInstance(type);
            component.gameObject = this;
            components.Add(component);
            Engine.Send(component, "Awake");
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            if (!includeInactive && !activeInHierarchy) return new T[0];
            return components.OfType<T>()
                .Concat(transform.children.SelectMany(child => child.gameObject.GetComponentsInChildren<T>(includeInactive)))
                .ToArray();
        }

        /// <summary>
        /// The first active object of that name in the loaded scenes.
        /// </summary>
        public static GameObject Find(string name) => Engine.Live(false).FirstOrDefault(o => o.name == name);
    }

    public class Component : Object
    {
        internal bool started;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class ScriptableObject : Object
    {
    }

    /// <summary>
    /// A real hierarchy; positions are plain values, with no layout.
    /// </summary>
    public class Transform : Component, IEnumerable
    {
        internal List<Transform> children = new();
        internal Transform parent;

        public Vector3 position;
        public Vector3 localPosition;
        public Vector3 localScale = new(1, 1, 1);
        public Quaternion rotation;

        public Transform GetChild(int index) => children[index];

        /// <summary>
        /// worldPositionStays is ignored and positions never change; Unity, given true, adjusts the
        /// local position to keep the world one.
        /// </summary>
        public void SetParent(Transform newParent, bool worldPositionStays)
        {
            parent?.children.Remove(this);
            parent = newParent;
            parent?.children.Add(this);
        }

        /// <summary>
        /// Subtracts position only, unlike Unity, which also undoes rotation and scale.
        /// </summary>
        public Vector3 InverseTransformPoint(Vector3 point) => point - position;

        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();
    }

    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
        public Vector2 sizeDelta;
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class CreateAssetMenuAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HideInInspectorAttribute : Attribute { }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }
}
