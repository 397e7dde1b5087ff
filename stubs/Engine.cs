// Stand-in for the rest of the Unity API the scripts call (Time, Input, Debug, Application,
// JsonUtility, LayerMask, Animator, AudioSource, Camera, sprites, attributes, UI Text and Image,
// SceneManager) and for the Odin Inspector attributes: a plain replacement written
// from the scripts' own calls, not their code. Nothing is drawn or heard.
using System;
using System.Collections.Generic;
using System.Linq;
using Newtonsoft.Json;

namespace UnityEngine
{
    /// <summary>A clock that only the host's frame step advances.</summary>
    public static class Time
    {
        public static float deltaTime { get; private set; }
        public static float smoothDeltaTime => deltaTime;
        public static float time { get; private set; }
        public static float realtimeSinceStartup => time;

        internal static void Advance(float delta)
        {
            deltaTime = delta;
            time += delta;
        }

        internal static void Reset() => time = deltaTime = 0f;
    }

    public enum KeyCode { Space, I, L, S }

    /// <summary>
    /// A device whose named axes, buttons and keys the host sets; a value holds until changed.
    /// Down and up are true in the first frame after a change.
    /// </summary>
    public static class Input
    {
        static readonly Dictionary<string, float> s_Values = new Dictionary<string, float>();
        static readonly Dictionary<string, float> s_LastFrame = new Dictionary<string, float>();
        static readonly HashSet<string> s_Down = new HashSet<string>(), s_Up = new HashSet<string>();

        internal static void Set(string name, float value) => s_Values[name] = value;

        internal static void BeginFrame()
        {
            s_Down.Clear();
            s_Up.Clear();
            foreach (var pair in s_Values)
            {
                bool wasDown = s_LastFrame.TryGetValue(pair.Key, out float last) && last != 0;
                if (pair.Value != 0 && !wasDown) s_Down.Add(pair.Key);
                if (pair.Value == 0 && wasDown) s_Up.Add(pair.Key);
                s_LastFrame[pair.Key] = pair.Value;
            }
        }

        internal static void Clear()
        {
            s_Values.Clear();
            s_LastFrame.Clear();
            s_Down.Clear();
            s_Up.Clear();
        }

        public static float GetAxis(string axisName) => s_Values.TryGetValue(axisName, out float value) ? value : 0f;
        public static bool GetButton(string buttonName) => GetAxis(buttonName) != 0;
        public static bool GetButtonDown(string buttonName) => s_Down.Contains(buttonName);
        public static bool GetButtonUp(string buttonName) => s_Up.Contains(buttonName);
        public static bool GetKeyDown(KeyCode key) => s_Down.Contains(key.ToString());
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);
        public static void LogError(object message) => Console.Error.WriteLine(message);
    }

    public static class Application
    {
        public static string dataPath { get; internal set; } = DefaultDataPath;
        internal static string DefaultDataPath => AppContext.BaseDirectory.TrimEnd('/', '\\');
    }

    public static class JsonUtility
    {
        public static string ToJson(object obj) => JsonConvert.SerializeObject(obj);
        public static T FromJson<T>(string json) => JsonConvert.DeserializeObject<T>(json);
    }

    public struct LayerMask
    {
        // Unity's built-in layers and the project's own Debris and DebrisBall.
        static readonly string[] s_Names = { "Default", "TransparentFX", "Ignore Raycast", null, "Water", "UI", null, null, "Debris", "DebrisBall" };

        public static int NameToLayer(string layerName) => Array.IndexOf(s_Names, layerName);
        public static int GetMask(params string[] layerNames)
            => layerNames.Select(NameToLayer).Where(layer => layer >= 0).Aggregate(0, (mask, layer) => mask | 1 << layer);
    }

    /// <summary>Keeps the values it is given; animates nothing.</summary>
    public class Animator : Component
    {
        readonly Dictionary<string, object> m_Values = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => m_Values[name] = value;
        public void SetBool(string name, bool value) => m_Values[name] = value;
        public void SetTrigger(string name) => m_Values[name] = true;
        public float GetFloat(string name) => m_Values.TryGetValue(name, out var value) ? (float)value : 0f;
    }

    public class AudioSource : Component
    {
        public bool isPlaying { get; private set; }
        public void Play() => isPlaying = true;
    }

    public class Camera : Component
    {
        public static Camera main => FindObjectsOfType<Camera>().FirstOrDefault();
    }

    public class Sprite : Object
    {
    }

    public class SpriteRenderer : Component
    {
        public Sprite sprite;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public class RequireComponent : Attribute
    {
        public RequireComponent(Type type) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }
}

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Image : Component
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        internal static readonly Dictionary<string, Action> s_Builders = new Dictionary<string, Action>();
        internal static string s_Pending;

        // Takes effect at the end of the frame.
        public static void LoadScene(string sceneName) => s_Pending = sceneName;
    }
}

namespace Sirenix.OdinInspector
{
    // Inspector-only attributes; they have no behaviour.
    public class ButtonAttribute : Attribute
    {
    }

    public class EnumToggleButtonsAttribute : Attribute
    {
    }
}
