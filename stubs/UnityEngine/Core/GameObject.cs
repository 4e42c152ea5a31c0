// Stand-in for UnityEngine.GameObject (Unity can't be had here): only what the scripts and the other stand-ins call.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        internal bool isAsset;
        internal bool dontDestroyOnLoad;

        public GameObject(string name)
        {
            this.name = name;
            transform = (Transform)CreateComponent(typeof(Transform));
            Engine.Register(this);
        }

        public Transform transform { get; }

        /// <summary>
        /// Any string is taken and later just compared, so an undefined tag is never rejected here,
        /// unlike Unity, which raises an error for a tag not defined in the project.
        /// </summary>
        public string tag { get; set; } = "Untagged";

        public int layer { get; set; }

        public bool activeSelf { get; internal set; } = true;

        /// <summary>Active itself and all its parents, and part of the scene (a prefab asset never is).</summary>
        public bool activeInHierarchy => !isAsset && ActiveInTree;

        internal bool ActiveInTree => activeSelf && (transform.parent == null || transform.parent.gameObject.ActiveInTree);

        public void SetActive(bool value)
        {
            if (activeSelf != value)
            {
                activeSelf = value;
                Engine.RefreshTree(this);
            }
        }

        /// <summary>Creates the component without sending any message (Awake comes from the caller).</summary>
        internal Component CreateComponent(Type type)
        {
            GameObject outer = Component.constructingFor;
            Component.constructingFor = this;
            Component component;
            try
            {
                component = (Component)Activator.CreateInstance(type, true);
            }
            finally
            {
                Component.constructingFor = outer;
            }
            component.gameObject = this;
            components.Add(component);
            if (component is MonoBehaviour behaviour)
            {
                Engine.behaviours.Add(behaviour);
            }
            return component;
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Awake runs at once if the object is active (after the builder, inside Engine.Build).</summary>
        public Component AddComponent(Type componentType)
        {
            if (componentType.IsDefined(typeof(DisallowMultipleComponent), true) && components.Any(c => !c.destroyed && c.GetType() == componentType))
            {
                Debug.LogError("Can't add " + componentType.Name + " to " + name + ": it already has one.");
                return null;
            }
            Component component = CreateComponent(componentType);
            if (component is MonoBehaviour behaviour)
            {
                Engine.Refresh(behaviour);
            }
            return component;
        }

        public T GetComponent<T>() => components.Where(c => !c.destroyed).OfType<T>().FirstOrDefault();

        public Component GetComponent(Type type) => components.FirstOrDefault(c => !c.destroyed && type.IsInstanceOfType(c));

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T[] GetComponents<T>() => components.Where(c => !c.destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>() => GetComponentsInChildren<T>().FirstOrDefault();

        /// <summary>This object (always searched) and its descendants, depth first; an inactive child and what
        /// lies under it are skipped.</summary>
        public T[] GetComponentsInChildren<T>()
        {
            List<T> found = new List<T>(GetComponents<T>());
            CollectInChildren(found);
            return found.ToArray();
        }

        private void CollectInChildren<T>(List<T> found)
        {
            foreach (Transform child in transform.children)
            {
                if (child.gameObject.activeSelf)
                {
                    found.AddRange(child.gameObject.GetComponents<T>());
                    child.gameObject.CollectInChildren(found);
                }
            }
        }

        public T GetComponentInParent<T>()
        {
            for (Transform t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.ActiveInTree && t.gameObject.TryGetComponent(out T found))
                {
                    return found;
                }
            }
            return default;
        }

        /// <summary>
        /// Only whole names are compared, so a name containing '/' matches nothing here, unlike
        /// Unity, which reads it as a path through the hierarchy.
        /// </summary>
        public static GameObject Find(string name) => Engine.FindAll<GameObject>().FirstOrDefault(go => go.name == name);

        public static GameObject[] FindGameObjectsWithTag(string tag) => Engine.FindAll<GameObject>().Where(go => go.tag == tag).ToArray();
    }
}
