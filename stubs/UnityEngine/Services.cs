// Stand-in for Unity's UnityEngine services: Time, Screen, Input, Application, PlayerPrefs, Debug,
// Resources and Physics, with the enums the scripts use.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;

namespace UnityEngine
{
    public enum KeyCode
    {
        None,
        Escape,
        Home,
        Menu
    }

    public enum RuntimePlatform
    {
        OSXEditor,
        WindowsEditor,
        IPhonePlayer,
        Android,
        LinuxPlayer
    }

    public enum SystemLanguage
    {
        Chinese,
        English
    }

    public enum SendMessageOptions
    {
        RequireReceiver,
        DontRequireReceiver
    }

    public static class Time
    {
        public static float deltaTime
        {
            get { return Engine.deltaTime; }
        }

        /// <summary>Game time at the start of this frame.</summary>
        public static float time
        {
            get { return (float)Engine.time; }
        }

        public static float timeScale
        {
            // Fixed at 1 with no setter, while Unity lets scripts set the time scale to slow or
            // pause the game.
            get { return 1.0f; }
        }
    }

    public static class Screen
    {
        public static int width { get; internal set; } = 640;
        public static int height { get; internal set; } = 960;
    }

    public static class Input
    {
        internal static Vector3 mouse;
        internal static bool fireDown;
        internal static bool fireHeld;
        internal static bool fireUp;
        internal static readonly List<KeyCode> keys = new List<KeyCode>();
        internal static Touch[] touchList = new Touch[0];

        public static Vector3 mousePosition
        {
            get { return mouse; }
        }

        public static bool GetButtonDown(string buttonName)
        {
            // Only "Fire1" is known, and any other name gives false. Unity throws for a button
            // that is not set up in the Input Manager.
            return buttonName == "Fire1" && fireDown;
        }

        public static bool GetButton(string buttonName)
        {
            return buttonName == "Fire1" && fireHeld;
        }

        public static bool GetButtonUp(string buttonName)
        {
            return buttonName == "Fire1" && fireUp;
        }

        public static bool GetKeyDown(KeyCode key)
        {
            return keys.Contains(key);
        }

        public static Touch[] touches
        {
            get { return (Touch[])touchList.Clone(); }
        }

        public static int touchCount
        {
            get { return touchList.Length; }
        }

        public static Touch GetTouch(int index)
        {
            return touchList[index];
        }

        internal static void EndFrame()
        {
            fireDown = fireHeld = fireUp = false;
            keys.Clear();
            touchList = new Touch[0];
        }
    }

    public static class Application
    {
        public static int targetFrameRate { get; set; }

        /// <summary>A desktop player, so the scripts take their mouse paths.</summary>
        public static RuntimePlatform platform
        {
            get { return RuntimePlatform.LinuxPlayer; }
        }

        public static SystemLanguage systemLanguage
        {
            // Any language but Chinese reports English here, while Unity reports each language it
            // recognises.
            get { return CultureInfo.CurrentUICulture.TwoLetterISOLanguageName == "zh" ? SystemLanguage.Chinese : SystemLanguage.English; }
        }

        /// <summary>PERSISTENT_DATA_PATH, else "data" under the current folder; made when missing.</summary>
        public static string persistentDataPath
        {
            get
            {
                string path = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH");
                if (string.IsNullOrEmpty(path))
                {
                    path = Path.Combine(Directory.GetCurrentDirectory(), "data");
                }
                Directory.CreateDirectory(path);
                return path;
            }
        }

        public static string loadedLevelName
        {
            get { return Engine.loadedScene; }
        }

        /// <summary>The scene is loaded at the end of the frame.</summary>
        public static void LoadLevel(string name)
        {
            Engine.RequestLoad(name);
        }

        public static AsyncOperation LoadLevelAsync(string name)
        {
            AsyncOperation op = new AsyncOperation();
            Engine.RequestLoad(name);
            if (Engine.pendingScene == name)
            {
                Engine.pendingOps.Add(op);
            }
            return op;
        }

        public static void Quit()
        {
            Engine.quit = true;
        }
    }

    /// <summary>Keys kept in the file PlayerPrefs.txt in persistentDataPath, one "key=value" a line.</summary>
    public static class PlayerPrefs
    {
        private static string FilePath
        {
            get { return Path.Combine(Application.persistentDataPath, "PlayerPrefs.txt"); }
        }

        private static Dictionary<string, string> Load()
        {
            Dictionary<string, string> prefs = new Dictionary<string, string>();
            if (File.Exists(FilePath))
            {
                foreach (string line in File.ReadAllLines(FilePath))
                {
                    int eq = line.IndexOf('=');
                    if (eq > 0)
                    {
                        prefs[line.Substring(0, eq)] = line.Substring(eq + 1);
                    }
                }
            }
            return prefs;
        }

        private static void Set(string key, string value)
        {
            Dictionary<string, string> prefs = Load();
            // Line breaks become spaces, and every set rewrites the file at once. Unity stores the
            // string unchanged and writes to disk on Save or at quit.
            prefs[key] = value.Replace("\n", " ");
            List<string> lines = new List<string>();
            foreach (KeyValuePair<string, string> pair in prefs)
            {
                lines.Add(pair.Key + "=" + pair.Value);
            }
            File.WriteAllLines(FilePath, lines);
        }

        public static int GetInt(string key, int defaultValue)
        {
            string value;
            int n;
            return Load().TryGetValue(key, out value) && int.TryParse(value, out n) ? n : defaultValue;
        }

        public static void SetInt(string key, int value)
        {
            Set(key, value.ToString(CultureInfo.InvariantCulture));
        }

        public static void SetString(string key, string value)
        {
            Set(key, value);
        }
    }

    /// <summary>Writes to standard error.</summary>
    public static class Debug
    {
        public static bool isDebugBuild
        {
            // Always true here, while Unity gives false in a release player.
            get { return true; }
        }

        public static void Log(object message)
        {
            Console.Error.WriteLine(message);
        }

        public static void Log(object message, Object context)
        {
            Console.Error.WriteLine(message);
        }

        public static void LogWarning(object message)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogWarning(object message, Object context)
        {
            Console.Error.WriteLine("Warning: " + message);
        }

        public static void LogError(object message)
        {
            Console.Error.WriteLine("Error: " + message);
        }

        public static void LogError(object message, Object context)
        {
            Console.Error.WriteLine("Error: " + message);
        }
    }

    public static class Resources
    {
        /// <summary>The placeholder the host registered under that path, or null.</summary>
        public static Object Load(string path)
        {
            GameObject asset;
            return Engine.resources.TryGetValue(path, out asset) ? asset : null;
        }
    }

    public static class Physics
    {
        /// <summary>Tests the ray against the BoxColliders of active objects on the masked layers; nearest hit first.</summary>
        public static bool Raycast(Ray ray, out RaycastHit hitInfo, float distance, int layerMask)
        {
            hitInfo = new RaycastHit();
            bool hit = false;
            foreach (GameObject go in Engine.objects)
            {
                if (go.destroyed || (layerMask & (1 << go.layer)) == 0 || !go.activeInHierarchy || !go.InScene)
                {
                    continue;
                }
                BoxCollider box = go.GetComponent<BoxCollider>();
                if (box == null || !box.enabled)
                {
                    continue;
                }
                Vector3 scale = go.transform.lossyScale;
                // The box stays axis-aligned in world space, so the object's rotation turns
                // neither the centre offset nor the extents, unlike Unity's BoxCollider.
                Vector3 centre = go.transform.position + Vector3.Scale(scale, box.center);
                Vector3 half = Vector3.Scale(scale, box.extents);
                float t;
                if (HitBox(ray, centre, half, out t) && t <= distance && (!hit || t < hitInfo.distance))
                {
                    hit = true;
                    hitInfo.transform = go.transform;
                    hitInfo.distance = t;
                }
            }
            return hit;
        }

        private static bool HitBox(Ray ray, Vector3 centre, Vector3 half, out float distance)
        {
            float[] o = { ray.origin.x, ray.origin.y, ray.origin.z };
            float[] d = { ray.direction.x, ray.direction.y, ray.direction.z };
            float[] c = { centre.x, centre.y, centre.z };
            float[] h = { Math.Abs(half.x), Math.Abs(half.y), Math.Abs(half.z) };
            // Starting at 0 means a ray that begins inside a box hits it at distance 0. Unity's
            // Raycast ignores colliders that contain the ray's origin.
            float near = 0;
            float far = float.PositiveInfinity;
            for (int i = 0; i < 3; i++)
            {
                if (d[i] == 0)
                {
                    if (o[i] < c[i] - h[i] || o[i] > c[i] + h[i])
                    {
                        distance = 0;
                        return false;
                    }
                    continue;
                }
                float t1 = (c[i] - h[i] - o[i]) / d[i];
                float t2 = (c[i] + h[i] - o[i]) / d[i];
                near = Math.Max(near, Math.Min(t1, t2));
                far = Math.Min(far, Math.Max(t1, t2));
            }
            distance = near;
            return near <= far;
        }
    }
}
