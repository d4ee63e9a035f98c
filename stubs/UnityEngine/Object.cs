// Stand-in for Unity's engine, written for this project: objects, components, their hierarchy and
// the messages that Unity sends them, found by name through reflection.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public string name { get; set; }

        public static T Instantiate<T>(T original) where T : Object
        {
            // This stub clones only GameObjects and throws when given a component, and the copy
            // gets no Awake or OnEnable. Unity instead clones a component's whole GameObject,
            // returns the copied component and sends those messages.
            return (T)(Object)((GameObject)(Object)original).Copy();
        }

        /// <summary>Destroys a behaviour; a material holds nothing to free here.</summary>
        public static void Destroy(Object obj)
        {
            if (!(obj is Behaviour behaviour))
            {
                return;
            }
            if (behaviour.isActiveAndEnabled)
            {
                behaviour.Send("OnDisable");
            }
            behaviour.Send("OnDestroy");
            behaviour.gameObject.components.Remove(behaviour);
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            transform = AddComponent<Transform>();
        }

        public Transform transform { get; }

        public bool activeSelf { get; private set; } = true;

        public bool activeInHierarchy => activeSelf && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public T AddComponent<T>() where T : Component
        {
            T component = (T)Activator.CreateInstance(typeof(T), true);
            component.gameObject = this;
            components.Add(component);
            // Awake is sent even to a component on an inactive object, unlike Unity, which waits
            // until the object first becomes active.
            component.Send("Awake");
            if (component is Behaviour behaviour && behaviour.isActiveAndEnabled)
            {
                component.Send("OnEnable");
            }
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();

        public void SetActive(bool value) => Toggle(this, () => activeSelf = value);

        public void SendMessage(string methodName)
        {
            foreach (Component component in components.ToArray())
            {
                component.Send(methodName);
            }
        }

        /// <summary>The object's components, then its children's, depth first.</summary>
        internal IEnumerable<T> InChildren<T>(bool includeInactive)
        {
            if (!includeInactive && !activeInHierarchy)
            {
                return Enumerable.Empty<T>();
            }
            return components.OfType<T>().Concat(transform.children.SelectMany(child => child.gameObject.InChildren<T>(includeInactive)));
        }

        /// <summary>Makes a change, then sends OnEnable or OnDisable to each behaviour under root whose state it changed.</summary>
        internal static void Toggle(GameObject root, Action change)
        {
            Behaviour[] behaviours = root.InChildren<Behaviour>(true).ToArray();
            bool[] before = behaviours.Select(behaviour => behaviour.isActiveAndEnabled).ToArray();
            change();
            for (int i = 0; i < behaviours.Length; i++)
            {
                if (behaviours[i].isActiveAndEnabled != before[i])
                {
                    behaviours[i].Send(before[i] ? "OnDisable" : "OnEnable");
                }
            }
        }

        internal GameObject Copy()
        {
            GameObject copy = new GameObject(name) { activeSelf = activeSelf };
            copy.transform.localPosition = transform.localPosition;
            copy.transform.localScale = transform.localScale;
            foreach (Component component in components.Where(component => !(component is Transform)))
            {
                copy.components.Add(component.CopyTo(copy));
            }
            foreach (Transform child in transform.children)
            {
                child.gameObject.Copy().transform.SetParent(copy.transform);
            }
            return copy;
        }
    }

    public class Component : Object
    {
        public GameObject gameObject { get; internal set; }

        public Transform transform => gameObject.transform;

        public T GetComponent<T>() => gameObject.GetComponent<T>();

        public T[] GetComponentsInChildren<T>(bool includeInactive) => gameObject.InChildren<T>(includeInactive).ToArray();

        internal void Send(string message)
        {
            GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null)?.Invoke(this, null);
        }

        internal Component CopyTo(GameObject owner)
        {
            Component copy = (Component)MemberwiseClone();
            copy.gameObject = owner;
            return copy;
        }
    }

    public class Behaviour : Component
    {
        private bool m_enabled = true;

        public bool enabled
        {
            get => m_enabled;
            set => GameObject.Toggle(gameObject, () => m_enabled = value);
        }

        public bool isActiveAndEnabled => m_enabled && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
    }

    public class Transform : Component
    {
        internal readonly List<Transform> children = new List<Transform>();

        public Transform parent { get; private set; }

        public Vector3 localPosition { get; set; }

        public Vector3 localScale { get; set; } = Vector3.one;

        public void SetParent(Transform parent)
        {
            // The local position is kept here, unlike Unity's SetParent, which by default keeps
            // the world position and changes the local one.
            GameObject.Toggle(gameObject, () =>
            {
                this.parent?.children.Remove(this);
                this.parent = parent;
                parent?.children.Add(this);
            });
        }
    }
}
