// Stand-in for Unity's player loop: scene loading, Awake/Start/Update, triggers and the services' answers.
// Stand-in only: `Engine` is what example/ and the tests use to play the game.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> s_Objects = new List<GameObject>();
        internal static int? s_PendingScene;
        private static readonly Dictionary<int, Action> s_Builders = new Dictionary<int, Action>();
        private static List<Action> s_Later = new List<Action>();
        private static bool s_Building;
        private static readonly Dictionary<(Type, string, int), MethodInfo> s_Methods = new Dictionary<(Type, string, int), MethodInfo>();
        private static HashSet<(SphereCollider, SphereCollider)> s_Touching = new HashSet<(SphereCollider, SphereCollider)>();

        public static void Register(int p_Index, Action p_Builder) => s_Builders[p_Index] = p_Builder;

        // A service's answer: it runs in the services step of the next frame, never inside the call.
        public static void Later(Action p_Answer) => s_Later.Add(p_Answer);

        public static void Reset()
        {
            s_Objects = new List<GameObject>();
            s_Later = new List<Action>();
            s_PendingScene = null;
            Time.time = 0;
            Input.mousePosition = default;
            Application.platform = RuntimePlatform.Android;
            PlayerPrefs.DeleteAll();
            Random.InitState(0);
        }

        // The scene that it replaces is unloaded first: its scripts get OnDestroy.
        public static void LoadScene(int p_Index)
        {
            foreach (Component c in s_Objects.SelectMany(g => g.m_Components).Where(c => c.m_Awake).ToList()) Send(c, "OnDestroy");
            s_Objects = new List<GameObject>();
            s_Touching.Clear();
            s_Building = true;
            s_Builders[p_Index]();
            s_Building = false;
            // Only Awake is sent; Unity also sends OnEnable right after each Awake, which nothing
            // here sends.
            foreach (GameObject g in s_Objects.ToList().Where(g => g.activeInHierarchy))
                foreach (Component c in g.m_Components.ToList()) AwakeOnce(c);
        }

        public static void Step(float p_DeltaTime)
        {
            Time.deltaTime = p_DeltaTime;
            Time.time += p_DeltaTime;
            List<Action> l_Due = s_Later;
            s_Later = new List<Action>();
            List<Component> l_Live = f_LiveComponents();
            // Scripts are picked only by their object being active in the hierarchy; Unity also
            // skips Start and Update for a disabled Behaviour.
            foreach (Component c in l_Live.Where(c => !c.m_Started && c.gameObject.activeInHierarchy))
            {
                c.m_Started = true;
                Send(c, "Start");
            }
            foreach (Component c in l_Live.Where(c => c.m_Started && c.gameObject.activeInHierarchy)) Send(c, "Update");
            Triggers();
            foreach (Action a in l_Due) a();
            if (s_PendingScene != null)
            {
                int l_Scene = s_PendingScene.Value;
                s_PendingScene = null;
                LoadScene(l_Scene);
            }
        }

        public static void Point(float p_X, float p_Y) => Input.mousePosition = new Vector3(p_X, p_Y, 0);

        public static bool Click(string p_Name)
        {
            GameObject l_Object = GameObject.Find(p_Name);
            foreach (IPointerClickHandler h in l_Object?.GetComponents<IPointerClickHandler>() ?? new IPointerClickHandler[0])
                h.OnPointerClick(new PointerEventData());
            return l_Object != null;
        }

        public static void Quit()
        {
            foreach (Component c in f_LiveComponents()) Send(c, "OnApplicationQuit");
        }

        private static List<Component> f_LiveComponents() => s_Objects.Where(g => g.activeInHierarchy).SelectMany(g => g.m_Components).ToList();

        internal static void Awaken(GameObject p_Object)
        {
            if (s_Building || !p_Object.activeInHierarchy) return;
            foreach (Component c in p_Object.m_Components.ToList()) AwakeOnce(c);
            foreach (Transform t in p_Object.transform.m_Children.ToList()) Awaken(t.gameObject);
        }

        private static void AwakeOnce(Component p_Component)
        {
            if (p_Component.m_Awake) return;
            p_Component.m_Awake = true;
            Send(p_Component, "Awake");
        }

        private static void Triggers()
        {
            SphereCollider[] l_Colliders = Object.FindObjectsOfType<SphereCollider>();
            var l_Touching = new HashSet<(SphereCollider, SphereCollider)>();
            // Any two SphereColliders that overlap get OnTriggerEnter, with no Rigidbody or
            // isTrigger needed and no OnTriggerStay or OnTriggerExit, unlike Unity's physics.
            for (int i = 0; i < l_Colliders.Length; i++)
                for (int j = i + 1; j < l_Colliders.Length; j++)
                {
                    SphereCollider a = l_Colliders[i], b = l_Colliders[j];
                    if ((a.transform.position - b.transform.position).magnitude > a.radius + b.radius) continue;
                    l_Touching.Add((a, b));
                    if (s_Touching.Contains((a, b))) continue;
                    Enter(a, b);
                    Enter(b, a);
                }
            s_Touching = l_Touching;
        }

        private static void Enter(Collider p_Own, Collider p_Other)
        {
            if (!p_Own.gameObject.activeInHierarchy || !p_Other.gameObject.activeInHierarchy) return;
            foreach (Component c in p_Own.gameObject.m_Components.ToList()) Send(c, "OnTriggerEnter", p_Other);
        }

        // Messages are found by name whatever their access, as Unity does; an exception is logged and the loop goes on.
        internal static void Send(Component p_Target, string p_Message, params object[] p_Args)
        {
            var l_Key = (p_Target.GetType(), p_Message, p_Args.Length);
            if (!s_Methods.TryGetValue(l_Key, out MethodInfo l_Method))
            {
                for (Type t = l_Key.Item1; t != null && l_Method == null; t = t.BaseType)
                    l_Method = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                        .FirstOrDefault(m => m.Name == p_Message && m.GetParameters().Length == p_Args.Length);
                s_Methods[l_Key] = l_Method;
            }
            try { l_Method?.Invoke(p_Target, p_Args); }
            catch (TargetInvocationException e) { Debug.LogError(e.InnerException); }
        }
    }
}
