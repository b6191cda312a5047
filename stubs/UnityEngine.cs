// Stand-in for the Unity engine (UnityEngine), which cannot be had here: only the members that the
// game's scripts and the example call. It keeps one scene of GameObjects that UnityStandIn.Host
// runs frame by frame. Transforms hold plain world positions, drawing is replaced by printing and
// physics by an overlap check of 2D boxes.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityStandIn;

namespace UnityEngine
{
    public class Object
    {
        public string name;

        internal bool destroyed;

        public static GameObject Instantiate(GameObject original)
        {
            return Host.Clone(original);
        }

        public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
        {
            GameObject copy = Host.Clone(original);
            // The rotation argument is ignored here, whereas Unity applies it to the copy's
            // transform.
            copy.transform.position = position;
            return copy;
        }

        public static void Destroy(Object obj)
        {
            Host.Destroy(obj, 0f);
        }

        public static void Destroy(Object obj, float t)
        {
            Host.Destroy(obj, t);
        }

        internal Object Copy()
        {
            return (Object)MemberwiseClone();
        }
    }

    public class GameObject : Object
    {
        public string tag = "Untagged";
        public Transform transform;

        internal bool active = true;
        internal List<Component> components = new List<Component>();

        public GameObject(string name)
        {
            this.name = name;
            this.transform = new RectTransform();
            this.transform.gameObject = this;
            this.components.Add(this.transform);
            Host.Scene.Add(this);
        }

        public GameObject gameObject
        {
            get { return this; }
        }

        public bool activeSelf
        {
            get { return this.active; }
        }

        public bool activeInHierarchy
        {
            get { return this.active && (this.transform.parent == null || this.transform.parent.gameObject.activeInHierarchy); }
        }

        public void SetActive(bool value)
        {
            this.active = value;
        }

        public bool CompareTag(string tag)
        {
            // A tag that is not defined here simply compares unequal, whereas Unity reports an
            // error for it.
            return this.tag == tag;
        }

        public T AddComponent<T>() where T : Component, new()
        {
            T component = new T();
            component.gameObject = this;
            this.components.Add(component);
            return component;
        }

        /// <summary>
        /// Also finds a component by an interface that it implements.
        /// </summary>
        public T GetComponent<T>()
        {
            foreach (Component component in this.components)
            {
                if (component is T found)
                {
                    return found;
                }
            }
            return default(T);
        }

        public Component GetComponent(Type type)
        {
            return this.components.Find(type.IsInstanceOfType);
        }

        public T[] GetComponents<T>()
        {
            List<T> found = new List<T>();
            foreach (Component component in this.components)
            {
                if (component is T match)
                {
                    found.Add(match);
                }
            }
            return found.ToArray();
        }

        /// <summary>
        /// This object first, then its children depth first, inactive ones included.
        /// </summary>
        public T GetComponentInChildren<T>()
        {
            // Unity's GetComponentInChildren without arguments skips inactive objects, so a lookup
            // that finds a component here can give null in Unity.
            T found = GetComponent<T>();
            for (int i = 0; found == null && i < this.transform.childCount; i++)
            {
                found = this.transform.GetChild(i).gameObject.GetComponentInChildren<T>();
            }
            return found;
        }

        /// <summary>
        /// Calls the method on every MonoBehaviour of this object that has it; an exception is
        /// logged.
        /// </summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (MonoBehaviour behaviour in GetComponents<MonoBehaviour>())
            {
                Host.Call(behaviour, methodName, value == null ? new object[0] : new[] { value });
            }
        }
    }

    public class Component : Object
    {
        public GameObject gameObject;

        public Transform transform
        {
            get { return this.gameObject.transform; }
        }

        public T GetComponent<T>()
        {
            return this.gameObject.GetComponent<T>();
        }

        public T GetComponentInChildren<T>()
        {
            return this.gameObject.GetComponentInChildren<T>();
        }
    }

    public class Transform : Component
    {
        public Vector3 position;
        public Vector3 localScale = Vector3.one;

        private Transform parentTransform;
        private List<Transform> children = new List<Transform>();

        public Transform parent
        {
            get { return this.parentTransform; }
            set { SetParent(value); }
        }

        public int childCount
        {
            get { return this.children.Count; }
        }

        public Transform GetChild(int index)
        {
            return this.children[index];
        }

        public void SetParent(Transform parent)
        {
            this.parentTransform?.children.Remove(this);
            this.parentTransform = parent;
            parent?.children.Add(this);
        }

        public void Translate(Vector3 translation)
        {
            this.position += translation;
        }

        public void SetSiblingIndex(int index)
        {
            if (this.parentTransform != null)
            {
                List<Transform> siblings = this.parentTransform.children;
                siblings.Remove(this);
                siblings.Insert(Math.Min(index, siblings.Count), this);
            }
        }
    }

    /// <summary>
    /// Every GameObject of the stand-in carries a RectTransform as its transform.
    /// </summary>
    public class RectTransform : Transform
    {
        public Vector2 anchoredPosition;
    }

    public class Behaviour : Component
    {
        public bool enabled = true;
    }

    public class MonoBehaviour : Behaviour
    {
        internal bool awoken;
        internal bool started;

        public void Invoke(string methodName, float time)
        {
            Host.Invoke(this, methodName, time, -1f);
        }

        public void InvokeRepeating(string methodName, float time, float repeatRate)
        {
            Host.Invoke(this, methodName, time, repeatRate);
        }

        public static void print(object message)
        {
            Debug.Log(message);
        }
    }

    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    /// <summary>
    /// Animation is drawing: the stand-in prints the trigger.
    /// </summary>
    public class Animator : Behaviour
    {
        public void SetTrigger(string name)
        {
            Debug.Log(this.gameObject.name + " animation: " + name);
        }
    }

    /// <summary>
    /// A 2D box of size × localScale around the transform's position; UnityStandIn.Host sends
    /// OnCollisionEnter2D when two of them start to overlap.
    /// </summary>
    public class BoxCollider2D : Behaviour
    {
        public Vector2 size = Vector2.one;
    }

    public class Collision2D
    {
        public GameObject gameObject;
    }

    public struct Vector2
    {
        public float x;
        public float y;

        public Vector2(float x, float y)
        {
            this.x = x;
            this.y = y;
        }

        public static Vector2 zero
        {
            get { return new Vector2(0f, 0f); }
        }

        public static Vector2 one
        {
            get { return new Vector2(1f, 1f); }
        }

        public static Vector2 left
        {
            get { return new Vector2(-1f, 0f); }
        }

        public static Vector2 operator *(Vector2 a, float d)
        {
            return new Vector2(a.x * d, a.y * d);
        }

        public static implicit operator Vector3(Vector2 v)
        {
            return new Vector3(v.x, v.y, 0f);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({this.x:0.##}, {this.y:0.##})");
        }
    }

    public struct Vector3
    {
        public float x;
        public float y;
        public float z;

        public Vector3(float x, float y, float z)
        {
            this.x = x;
            this.y = y;
            this.z = z;
        }

        public static Vector3 zero
        {
            get { return new Vector3(0f, 0f, 0f); }
        }

        public static Vector3 one
        {
            get { return new Vector3(1f, 1f, 1f); }
        }

        public static Vector3 operator +(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x + b.x, a.y + b.y, a.z + b.z);
        }

        public static Vector3 operator -(Vector3 a, Vector3 b)
        {
            return new Vector3(a.x - b.x, a.y - b.y, a.z - b.z);
        }

        public static Vector3 operator *(Vector3 a, float d)
        {
            return new Vector3(a.x * d, a.y * d, a.z * d);
        }

        public override string ToString()
        {
            return FormattableString.Invariant($"({this.x:0.##}, {this.y:0.##}, {this.z:0.##})");
        }
    }

    public struct Quaternion
    {
        public static Quaternion identity
        {
            get { return new Quaternion(); }
        }
    }

    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float time { get; internal set; }
    }

    public static class Random
    {
        private static System.Random generator = new System.Random();

        public static void InitState(int seed)
        {
            generator = new System.Random(seed);
        }

        /// <summary>
        /// The upper bound is excluded.
        /// </summary>
        public static int Range(int minInclusive, int maxExclusive)
        {
            return maxExclusive <= minInclusive ? minInclusive : generator.Next(minInclusive, maxExclusive);
        }

        public static float value
        {
            // NextDouble never returns 1, whereas Unity's Random.value can return both 0 and 1.
            get { return (float)generator.NextDouble(); }
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogException(Exception exception)
        {
            // Only the type name and message are printed, whereas Unity's LogException also logs
            // the stack trace.
            Console.WriteLine(exception.GetType().Name + ": " + exception.Message);
        }
    }

    public static class Application
    {
        /// <summary>
        /// The folder named by GAME_DATA_DIR, ./data when it is not set.
        /// </summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Path.GetFullPath(Environment.GetEnvironmentVariable("GAME_DATA_DIR") ?? "data");
                Directory.CreateDirectory(path);
                return path;
            }
        }
    }

    /// <summary>
    /// Kept in PlayerPrefs.json in the data folder, written on every change, so that a restart
    /// sees what was saved. Each value is stored with its type, as Unity does.
    /// </summary>
    public static class PlayerPrefs
    {
        private static Dictionary<string, string> values;

        private static Dictionary<string, string> Values
        {
            get
            {
                if (values == null)
                {
                    values = File.Exists(FilePath) ? JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(FilePath)) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.json"); }
        }

        internal static void Reload()
        {
            values = null;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static string GetString(string key)
        {
            return Values.TryGetValue(key, out string value) && value.StartsWith("string:") ? value.Substring(7) : "";
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out string value) && value.StartsWith("int:") ? int.Parse(value.Substring(4)) : 0;
        }

        public static void SetString(string key, string value)
        {
            Set(key, "string:" + value);
        }

        public static void SetInt(string key, int value)
        {
            Set(key, "int:" + value);
        }

        private static void Set(string key, string typedValue)
        {
            Values[key] = typedValue;
            File.WriteAllText(FilePath, JsonSerializer.Serialize(Values));
        }
    }

    /// <summary>
    /// Replaces the config server: a URL is answered from the file GAME_WEB_DIR/host/path, and
    /// error is set when GAME_WEB_DIR is not set or the file is missing.
    /// </summary>
    public class WWW
    {
        public string text = "";
        public string error;

        public WWW(string url)
        {
            string folder = Environment.GetEnvironmentVariable("GAME_WEB_DIR");
            Uri uri = new Uri(url);
            string file = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, uri.Host, uri.AbsolutePath.TrimStart('/'));
            if (file == null)
            {
                this.error = "Cannot resolve destination host: GAME_WEB_DIR is not set";
            }
            else if (!File.Exists(file))
            {
                this.error = "404 Not Found: " + file;
            }
            else
            {
                this.text = File.ReadAllText(file);
            }
        }
    }

    /// <summary>
    /// Hands on to System.Text.Json, with public fields serialized as Unity does.
    /// </summary>
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions options = new JsonSerializerOptions { IncludeFields = true };

        public static string ToJson(object obj)
        {
            // System.Text.Json also writes public properties, which Unity's JsonUtility ignores,
            // so the JSON here can hold more members than Unity would write.
            return JsonSerializer.Serialize(obj, obj.GetType(), options);
        }

        public static T FromJson<T>(string json)
        {
            return JsonSerializer.Deserialize<T>(json, options);
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Method)]
    public class ContextMenu : Attribute
    {
        public ContextMenu(string itemName)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
        public SpaceAttribute(float height)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }
}
