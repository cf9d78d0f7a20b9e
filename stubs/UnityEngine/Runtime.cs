// Stand-in for Unity's runtime services and built-in components (time, input, camera, sound, prefs, log), written from the scripts' calls.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        public static float deltaTime;
        public static float time;
    }

    public static class Input
    {
        public static Vector3 mousePosition;
    }

    public static class Debug
    {
        public static void Log(object p_Message) => Console.WriteLine(p_Message);
        public static void LogError(object p_Message) => Console.WriteLine("Error: " + p_Message);
    }

    public enum RuntimePlatform { Android, IPhonePlayer }

    public static class Application
    {
        // The device the game runs on: Android unless the host or a test says otherwise.
        public static RuntimePlatform platform;
        public static void OpenURL(string p_Url) => Console.WriteLine("OpenURL: " + p_Url);
    }

    public static class SystemInfo
    {
        /// <summary>
        /// Built from the host's machine name; Unity derives it from the device itself.
        /// </summary>
        public static string deviceUniqueIdentifier => "device-" + Environment.MachineName;
    }

    public static class PlayerPrefs
    {
        private static readonly Dictionary<string, object> s_Values = new Dictionary<string, object>();
        public static bool HasKey(string p_Key) => s_Values.ContainsKey(p_Key);
        public static int GetInt(string p_Key) => s_Values.TryGetValue(p_Key, out object v) && v is int i ? i : 0;
        public static void SetInt(string p_Key, int p_Value) => s_Values[p_Key] = p_Value;
        public static void SetString(string p_Key, string p_Value) => s_Values[p_Key] = p_Value;
        public static void DeleteAll() => s_Values.Clear();
    }

    public class Sprite : Object { }

    public class Light : Behaviour
    {
        public float range = 10;
    }

    public class Collider : Component { }

    public class SphereCollider : Collider
    {
        public float radius = 0.5f;
    }

    public class TrailRenderer : Component
    {
        /// <summary>
        /// Does nothing here; Unity removes all points of the trail.
        /// </summary>
        public void Clear() { }
    }

    public class AudioSource : Behaviour
    {
        public bool mute;
        public int timesPlayed;
        /// <summary>
        /// Only counts calls; no clip plays.
        /// </summary>
        public void Play() => timesPlayed++;
    }

    // Records the states it is asked to play; a clip end event, when set, is sent to the object's scripts after clipLength seconds.
    public class Animator : Behaviour
    {
        public string lastPlayed;
        public string clipEndEvent;
        public float clipLength;
        private float m_Time;

        public void Play(string p_State) => lastPlayed = p_State;

        private void Update()
        {
            if (clipEndEvent == null || (m_Time += Time.deltaTime) < clipLength) return;
            m_Time = 0;
            foreach (Component c in gameObject.GetComponents<Component>()) Engine.Send(c, clipEndEvent);
        }
    }

    // An orthographic camera on a fixed portrait screen.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;
        public int pixelWidth = 1080, pixelHeight = 1920;

        public static Camera main => Array.Find(FindObjectsOfType<Camera>(), c => c.tag == "MainCamera");

        public Vector3 WorldToScreenPoint(Vector3 p_Position)
        {
            Vector3 l_Local = p_Position - transform.position;
            float l_Scale = pixelHeight / (2 * orthographicSize);
            // Ignores the camera's rotation and returns the raw local z, where Unity measures z
            // along the camera's forward axis.
            return new Vector3(l_Local.x * l_Scale + pixelWidth / 2f, l_Local.y * l_Scale + pixelHeight / 2f, l_Local.z);
        }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string p_Header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float p_Height) { }
    }

    public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        public static void LoadScene(int p_BuildIndex) => Engine.s_PendingScene = p_BuildIndex;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();
        public void AddListener(UnityAction p_Call) => m_Calls.Add(p_Call);
        public void Invoke() => m_Calls.ForEach(c => c());
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}

namespace UnityEngine.UI
{
    public class Text : Behaviour
    {
        public string text = "";
    }

    public class Image : Behaviour
    {
        public Sprite sprite;
    }

    public class Button : Behaviour, EventSystems.IPointerClickHandler
    {
        public bool interactable = true;
        public Events.UnityEvent onClick = new Events.UnityEvent();

        public void OnPointerClick(EventSystems.PointerEventData p_EventData)
        {
            if (interactable) onClick.Invoke();
        }
    }
}
