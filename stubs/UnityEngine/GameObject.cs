// Stand-in for UnityEngine.GameObject (Unity engine, not available here): active state with the
// OnEnable/OnDisable messages, tag, layer, components and Find. Objects built while EngineHost builds a
// registered resource are assets (prefabs): they get no messages until instantiated. CreatePrimitive makes the
// unit cube: a mesh filter, a renderer and a box collider of size 1.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public enum PrimitiveType
    {
        /// <summary>
        /// Only Cube is defined in this stub; Unity's enum also has Sphere, Capsule, Cylinder,
        /// Plane and Quad.
        /// </summary>
        Cube = 3
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_ActiveSelf = true;
        internal readonly bool m_IsAsset;
        internal int m_SceneHandle;
        private Transform m_Transform;

        public GameObject() : this("New Game Object") { }

        public GameObject(string name) : this(name, new Transform()) { }

        public GameObject(string name, params Type[] components) : this(name)
        {
            foreach (var type in components)
                AddComponent(type);
        }

        internal GameObject(string name, Transform transform)
        {
            this.name = name;
            m_IsAsset = EngineHost.BuildingAsset;
            m_Transform = transform;
            Attach(transform);
            EngineHost.Register(this);
        }

        public Transform transform => m_Transform;
        public GameObject gameObject => this;
        /// <summary>
        /// Any string is accepted as a tag in this stub, while Unity throws when the tag is not
        /// defined in the tag manager.
        /// </summary>
        public string tag { get; set; } = "Untagged";
        /// <summary>
        /// Any int is stored as the layer in this stub, while Unity accepts only 0 to 31 and logs
        /// an error otherwise.
        /// </summary>
        public int layer { get; set; }
        public bool activeSelf => m_ActiveSelf;
        public bool activeInHierarchy => m_ActiveSelf && (m_Transform.parent == null || m_Transform.parent.gameObject.activeInHierarchy);
        public Scene scene => SceneManager.SceneOf(this);

        public void SetActive(bool value)
        {
            if (m_ActiveSelf == value) return;
            var wasActive = activeInHierarchy;
            m_ActiveSelf = value;
            EngineHost.OnHierarchyActiveChanged(this, wasActive);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        /// <summary>Adds the RequireComponent types first, then the component; Awake and OnEnable run now when
        /// the object is active. A Transform subclass (RectTransform) replaces the object's Transform.</summary>
        public Component AddComponent(Type componentType)
        {
            // Only the first type of each RequireComponent is added here, while Unity adds each of
            // the up to three types it names.
            foreach (RequireComponent require in componentType.GetCustomAttributes(typeof(RequireComponent), true))
                if (require.m_Type0 != null && GetComponent(require.m_Type0) == null)
                    AddComponent(require.m_Type0);
            if (componentType.IsInstanceOfType(m_Transform))
                return m_Transform;
            if (typeof(Transform).IsAssignableFrom(componentType))
            {
                var replacement = (Transform)Activator.CreateInstance(componentType, true);
                m_Transform.HandOver(replacement);
                replacement.m_GameObject = this;
                m_Components[m_Components.IndexOf(m_Transform)] = replacement;
                m_Transform.m_Destroyed = true;
                return m_Transform = replacement;
            }
            var component = (Component)Activator.CreateInstance(componentType, true);
            Attach(component);
            EngineHost.OnComponentAdded(component);
            return component;
        }

        internal void Attach(Component component)
        {
            component.m_GameObject = this;
            m_Components.Add(component);
        }

        public T GetComponent<T>() => (T)(object)GetComponent(typeof(T));

        public Component GetComponent(Type type) => m_Components.FirstOrDefault(c => !c.m_Destroyed && type.IsInstanceOfType(c));

        public T[] GetComponents<T>() => m_Components.Where(c => !c.m_Destroyed).OfType<T>().ToArray();

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        public T[] GetComponentsInChildren<T>(bool includeInactive = false)
        {
            var found = new List<T>();
            Collect(this, includeInactive, found);
            return found.ToArray();
        }

        private static void Collect<T>(GameObject go, bool includeInactive, List<T> found)
        {
            if (!includeInactive && !go.activeInHierarchy) return;
            found.AddRange(go.GetComponents<T>());
            foreach (var child in go.transform.m_Children)
                Collect(child.gameObject, includeInactive, found);
        }

        public static GameObject CreatePrimitive(PrimitiveType type) =>
            new GameObject(type.ToString(), typeof(MeshFilter), typeof(MeshRenderer), typeof(BoxCollider));

        /// <summary>Finds an active object by name, or by a path of names separated by '/'; a leading '/'
        /// asks for a root.</summary>
        public static GameObject Find(string name)
        {
            var parts = name.Split('/');
            var rooted = parts[0].Length == 0;
            foreach (var go in EngineHost.SceneObjects().Where(g => g.activeInHierarchy))
            {
                var t = go.transform;
                var matches = true;
                for (var i = parts.Length - 1; i >= (rooted ? 1 : 0) && matches; i--, t = t?.parent)
                    matches = t != null && t.name == parts[i];
                if (matches && (!rooted || t == null)) return go;
            }
            return null;
        }
    }
}
