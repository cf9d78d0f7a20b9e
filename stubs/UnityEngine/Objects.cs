// Stand-in for Unity's scene objects: GameObject, Component, Transform and Instantiate, written from the scripts' calls.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        public virtual string name { get; set; }

        public static T FindObjectOfType<T>() where T : Object
        {
            return FindObjectsOfType<T>().FirstOrDefault();
        }

        public static T[] FindObjectsOfType<T>() where T : Object
        {
            // Only components are searched, so FindObjectsOfType<GameObject> finds nothing here,
            // while Unity returns game objects.
            return Engine.s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components.OfType<T>()).ToArray();
        }

        public static GameObject Instantiate(GameObject p_Original, Transform p_Parent)
        {
            var l_Map = new Dictionary<Object, Object>();
            GameObject l_Clone = Clone(p_Original, p_Parent, l_Map);
            l_Clone.name = p_Original.name + "(Clone)";
            foreach (var l_Pair in l_Map.Where(p => p.Key is Component))
            {
                for (Type t = l_Pair.Value.GetType(); t != typeof(Component); t = t.BaseType)
                    foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                        if (f.GetValue(l_Pair.Value) is Object o && l_Map.TryGetValue(o, out Object l_Own))
                            f.SetValue(l_Pair.Value, l_Own);
            }
            Engine.Awaken(l_Clone);
            return l_Clone;
        }

        private static GameObject Clone(GameObject p_Original, Transform p_Parent, Dictionary<Object, Object> p_Map)
        {
            var l_Clone = new GameObject(p_Original.name) { tag = p_Original.tag, m_Active = p_Original.m_Active };
            l_Clone.transform.SetParent(p_Parent);
            l_Clone.transform.localPosition = p_Original.transform.localPosition;
            l_Clone.transform.localRotation = p_Original.transform.localRotation;
            l_Clone.transform.localScale = p_Original.transform.localScale;
            p_Map[p_Original] = l_Clone;
            p_Map[p_Original.transform] = l_Clone.transform;
            foreach (Component c in p_Original.m_Components.Skip(1))
            {
                Component l_Copy = c.Copy();
                l_Copy.gameObject = l_Clone;
                l_Copy.m_Awake = false;
                l_Copy.m_Started = false;
                l_Clone.m_Components.Add(l_Copy);
                p_Map[c] = l_Copy;
            }
            foreach (Transform t in p_Original.transform.m_Children.ToList())
                Clone(t.gameObject, l_Clone.transform, p_Map);
            return l_Clone;
        }
    }

    public class GameObject : Object
    {
        internal readonly List<Component> m_Components = new List<Component>();
        internal bool m_Active = true;
        public string tag = "Untagged";
        public Transform transform { get; }

        public GameObject(string p_Name)
        {
            name = p_Name;
            transform = new Transform { gameObject = this };
            m_Components.Add(transform);
            Engine.s_Objects.Add(this);
        }

        public bool activeSelf => m_Active;
        public bool activeInHierarchy => m_Active && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public void SetActive(bool p_Value)
        {
            m_Active = p_Value;
            if (p_Value) Engine.Awaken(this);
        }

        public T AddComponent<T>() where T : Component, new()
        {
            var l_Component = new T { gameObject = this };
            m_Components.Add(l_Component);
            Engine.Awaken(this);
            return l_Component;
        }

        /// <summary>
        /// Matches the whole name only, while Unity also accepts a slash-separated path.
        /// </summary>
        public static GameObject Find(string p_Name) => Engine.s_Objects.FirstOrDefault(g => g.name == p_Name && g.activeInHierarchy);

        public T GetComponent<T>() => m_Components.OfType<T>().FirstOrDefault();
        public T[] GetComponents<T>() => m_Components.OfType<T>().ToArray();

        public T GetComponentInChildren<T>()
        {
            if (!activeInHierarchy) return default;
            T l_Own = GetComponent<T>();
            if (l_Own != null) return l_Own;
            foreach (Transform t in transform.m_Children)
            {
                T l_Found = t.gameObject.GetComponentInChildren<T>();
                if (l_Found != null) return l_Found;
            }
            return default;
        }
    }

    public class Component : Object
    {
        internal bool m_Awake, m_Started;
        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public T GetComponentInChildren<T>() => gameObject.GetComponentInChildren<T>();
        /// <summary>
        /// Copies every field, private ones included, and shares reference-type values such as
        /// lists with the original. Unity's Instantiate copies only serialized fields and gives the
        /// clone its own collections.
        /// </summary>
        internal Component Copy() => (Component)MemberwiseClone();
    }

    public class Behaviour : Component { }

    public class MonoBehaviour : Behaviour { }

    public class Transform : Component
    {
        internal readonly List<Transform> m_Children = new List<Transform>();
        public Transform parent { get; private set; }
        public Vector3 localPosition;
        public Quaternion localRotation = Quaternion.identity;
        public Vector3 localScale = new Vector3(1, 1, 1);

        public int childCount => m_Children.Count;
        public Transform GetChild(int p_Index) => m_Children[p_Index];

        public void SetParent(Transform p_Parent)
        {
            parent?.m_Children.Remove(this);
            parent = p_Parent;
            p_Parent?.m_Children.Add(this);
        }

        public Vector3 position
        {
            // Ignores parent scale, unlike Unity, where a parent's scale also stretches the
            // child's world offset.
            get => parent == null ? localPosition : parent.position + parent.rotation * localPosition;
            set => localPosition = parent == null ? value : Quaternion.Inverse(parent.rotation) * (value - parent.position);
        }

        public Quaternion rotation
        {
            get => parent == null ? localRotation : parent.rotation * localRotation;
            set => localRotation = parent == null ? value : Quaternion.Inverse(parent.rotation) * value;
        }
    }
}
