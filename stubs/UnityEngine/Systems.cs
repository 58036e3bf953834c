// Stand-in for the Unity engine: time, input, camera, 2D physics, saved settings, logging, and
// what shows and sounds, kept as plain state that the host can print.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Time
    {
        public static float time
        {
            get { return Engine.frame * Engine.step; }
        }

        public static float deltaTime
        {
            get { return Engine.step; }
        }

        /// <summary>
        /// With no time scale here, this always equals deltaTime.
        /// </summary>
        public static float unscaledDeltaTime
        {
            get { return Engine.step; }
        }
    }

    public enum TouchPhase { Began, Moved, Ended }

    public enum KeyCode { UpArrow, DownArrow, RightArrow, LeftArrow }

    public struct Touch
    {
        public Vector2 position;
        public TouchPhase phase;
    }

    // What the host fed for this frame (Engine.Click, Touch, Key).
    public static class Input
    {
        internal static Touch[] touchList = new Touch[0];
        internal static bool click;
        internal static Vector3 mouse;
        internal static KeyCode? key;

        public static Touch[] touches
        {
            get { return touchList; }
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetMouseButtonDown(int button)
        {
            return button == 0 && click;
        }

        public static bool GetKeyDown(KeyCode code)
        {
            return key == code;
        }
    }

    public static class Screen
    {
        public static int width = 1080;
        public static int height = 1920;
    }

    // Orthographic only: screen pixels map to world units around the camera's position.
    public class Camera : Behaviour
    {
        public float orthographicSize = 5;

        public static Camera main
        {
            // The first Camera found is taken, whereas Unity returns the first enabled camera
            // tagged MainCamera.
            get { return FindObjectOfType<Camera>(); }
        }

        public Vector3 ScreenToWorldPoint(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 centre = transform.position;
            return new Vector3(centre.x + (position.x - Screen.width / 2f) * unit, centre.y + (position.y - Screen.height / 2f) * unit, centre.z + position.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            float unit = 2 * orthographicSize / Screen.height;
            Vector3 centre = transform.position;
            return new Vector3(Screen.width / 2f + (position.x - centre.x) / unit, Screen.height / 2f + (position.y - centre.y) / unit, position.z - centre.z);
        }
    }

    public class Collider2D : Behaviour
    {
    }

    public class CircleCollider2D : Collider2D
    {
        public float radius = 0.5f;
    }

    public static class Physics2D
    {
        public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask)
        {
            // Only CircleCollider2D is tested, centred on its transform's position with no offset
            // and its radius not scaled by the transform, whereas Unity checks every 2D collider
            // shape.
            return Object.FindObjectsOfType<CircleCollider2D>()
                .Where(c => c.enabled && (layerMask & 1 << c.gameObject.layer) != 0 && Vector2.Distance(point, c.transform.position) <= radius + c.radius)
                .ToArray();
        }
    }

    public struct LayerMask
    {
        public int value;

        public static implicit operator int(LayerMask mask)
        {
            return mask.value;
        }

        public static implicit operator LayerMask(int value)
        {
            return new LayerMask { value = value };
        }

        public static int NameToLayer(string layerName)
        {
            return Engine.layers.TryGetValue(layerName, out int layer) ? layer : -1;
        }
    }

    // Kept in a file under Application.persistentDataPath, written at each change.
    public static class PlayerPrefs
    {
        static Dictionary<string, string> values;
        static string file;

        static Dictionary<string, string> Values
        {
            get
            {
                string path = Path.Combine(Application.persistentDataPath, "playerprefs.txt");
                if (path != file)
                {
                    file = path;
                    values = File.Exists(path) ? File.ReadAllLines(path).Select(line => line.Split('\t')).ToDictionary(pair => pair[0], pair => pair[1]) : new Dictionary<string, string>();
                }
                return values;
            }
        }

        public static int GetInt(string key)
        {
            return Values.TryGetValue(key, out string value) ? int.Parse(value) : 0;
        }

        public static float GetFloat(string key)
        {
            return Values.TryGetValue(key, out string value) ? float.Parse(value, CultureInfo.InvariantCulture) : 0;
        }

        public static bool HasKey(string key)
        {
            return Values.ContainsKey(key);
        }

        public static void SetInt(string key, int value)
        {
            Values[key] = value.ToString();
            Save();
        }

        public static void SetFloat(string key, float value)
        {
            Values[key] = value.ToString(CultureInfo.InvariantCulture);
            Save();
        }

        public static void Save()
        {
            Dictionary<string, string> all = Values;
            File.WriteAllLines(file, all.Select(pair => pair.Key + "\t" + pair.Value));
        }
    }

    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum RuntimePlatform { LinuxPlayer, OSXPlayer, IPhonePlayer }

    public static class Application
    {
        static string dataPath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.UserProfile), ".local", "share", "isometric-puzzle");

        public static NetworkReachability internetReachability = NetworkReachability.NotReachable;

        public static string persistentDataPath
        {
            get { return Directory.CreateDirectory(dataPath).FullName; }
            set { dataPath = value; }
        }

        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static void OpenURL(string url)
        {
            // Only logs the address, whereas Unity opens it with the system's handler.
            Debug.Log("OpenURL: " + url);
        }
    }

    public static class Debug
    {
        public static void Log(object message)
        {
            Console.WriteLine(message);
        }

        public static void LogError(object message)
        {
            Console.WriteLine("Error: " + message);
        }
    }

    // A named blank placeholder for the game's art.
    public class Sprite : Object
    {
        public Sprite(string name)
        {
            this.name = name;
        }
    }

    public class Renderer : Component
    {
        public int sortingOrder;
    }

    public class SpriteRenderer : Renderer
    {
        public Sprite sprite;
        public Color color = new Color(1, 1, 1, 1);
    }

    public class MeshRenderer : Renderer
    {
    }

    // Plays one clip: its event method is sent to the object that long after the object shows.
    public class Animator : Behaviour
    {
        public string trigger;
        public string eventName;
        public float length = 1;
        float shown;

        public void SetTrigger(string name)
        {
            // Only the name is kept; no state machine reacts to it as it would in Unity.
            trigger = name;
        }

        internal void Tick()
        {
            if (!gameObject.activeInHierarchy)
            {
                shown = 0;
                return;
            }
            shown += Time.deltaTime;
            if (eventName != null && shown >= length && shown - Time.deltaTime < length)
            {
                gameObject.SendMessage(eventName);
            }
        }
    }

    public class AudioClip : Object
    {
        public AudioClip(string name)
        {
            this.name = name;
        }
    }

    public class AudioListener : Behaviour
    {
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        public readonly List<AudioClip> oneShots = new List<AudioClip>();

        public bool isPlaying { get; private set; }

        public void Play()
        {
            // isPlaying stays true until Stop, whereas in Unity it turns false once a non-looping
            // clip ends.
            isPlaying = clip != null;
        }

        public void Stop()
        {
            isPlaying = false;
        }

        public void PlayOneShot(AudioClip oneShot)
        {
            oneShots.Add(oneShot);
        }
    }
}
