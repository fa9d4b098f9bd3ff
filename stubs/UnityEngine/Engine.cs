// Stand-in for the Unity engine (UnityEngine): the player loop, scene loading, time, input,
// PlayerPrefs and Resources. Engine is not Unity's: it is the handle that the start drives.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();
        internal static List<Object> to_destroy = new List<Object>();
        internal static List<Coroutine> coroutines = new List<Coroutine>();
        internal static Dictionary<string, Action> scenes = new Dictionary<string, Action>();
        internal static Dictionary<string, Func<GameObject>> prefabs = new Dictionary<string, Func<GameObject>>();
        internal static TextWriter output = Console.Out;
        internal static string pending_scene;
        internal static double time;
        internal static int frame;
        static bool building;

        public static bool quit;
        internal static readonly string resources_dir = Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// Forgets every object, scene and setting, for a new run that prints to output.
        /// </summary>
        public static void Reset(TextWriter output)
        {
            Engine.output = output;
            objects.Clear();
            to_destroy.Clear();
            coroutines.Clear();
            scenes.Clear();
            prefabs.Clear();
            pending_scene = null;
            time = 0;
            frame = 0;
            quit = false;
            Time.timeScale = 1;
            Physics2D.gravity = new Vector2(0, -9.81f);
            Physics2D.contacts.Clear();
            Input.Set(new string[0], new Dictionary<string, float>());
            Input.joysticks = new string[0];
            PlayerPrefs.values.Clear();
            GUI.records.Clear();
            GUI.skin = null;
            Cursor.visible = true;
            AudioListener.volume = 1;
            Application.loadedLevelName = "";
        }

        public static void AddScene(string name, Action layout)
        {
            scenes[name] = layout;
        }

        public static void AddPrefab(string name, Func<GameObject> build)
        {
            prefabs[name] = build;
        }

        internal static void Print(string line)
        {
            output.WriteLine(line);
        }

        internal static string F(float f)
        {
            return f.ToString("0.00", CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// Runs the layout with Awake held back, then wakes what it made, as Unity does when it
        /// loads a scene or instantiates a prefab.
        /// </summary>
        internal static void Build(Action layout)
        {
            building = true;
            try
            {
                layout();
            }
            finally
            {
                building = false;
            }
            AwakeAll();
        }

        internal static void AwakeAll()
        {
            if (building) return;
            foreach (MonoBehaviour b in Behaviours(false))
            {
                if (!b.awoken)
                {
                    b.awoken = true;
                    b.Message("Awake");
                }
            }
        }

        /// <summary>
        /// The behaviours of the active objects, in the order they were made.
        /// </summary>
        static List<MonoBehaviour> Behaviours(bool enabled_only)
        {
            List<MonoBehaviour> list = new List<MonoBehaviour>();
            foreach (GameObject o in objects.ToArray())
            {
                if (!o.activeInHierarchy) continue;
                foreach (Component c in o.components.ToArray())
                {
                    if (c is MonoBehaviour b && !b.destroyed && (b.enabled || !enabled_only)) list.Add(b);
                }
            }
            return list;
        }

        static void Send(string method)
        {
            foreach (MonoBehaviour b in Behaviours(true))
            {
                if (b.started && !b.destroyed && b.gameObject.activeInHierarchy) b.Message(method);
            }
        }

        /// <summary>
        /// Loads a scene at once: every object not kept is destroyed, then the scene is laid out.
        /// </summary>
        public static void LoadScene(string name)
        {
            foreach (GameObject o in objects.ToArray())
            {
                if (!Root(o).kept) DestroyNow(o);
            }
            Application.loadedLevelName = name;
            GUI.records.Clear();
            Build(scenes[name]);
            Print("loaded " + name);
        }

        static GameObject Root(GameObject o)
        {
            return o.transform.parent == null ? o : Root(o.transform.parent.gameObject);
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToArray())
                {
                    DestroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    DestroyNow(c);
                }
                go.destroyed = true;
                objects.Remove(go);
                go.transform.parent?.children.Remove(go.transform);
                return;
            }
            Component component = (Component)target;
            if (component is MonoBehaviour b && b.awoken)
            {
                b.Message("OnDestroy");
            }
            component.destroyed = true;
            component.gameObject.components.Remove(component);
        }

        /// <summary>
        /// One frame of 0.02 s, in Unity's order: Start, FixedUpdate and the physics step, Update
        /// and the coroutines, OnGUI, then what was destroyed goes and an asked-for scene loads.
        /// </summary>
        public static void Frame()
        {
            frame++;
            time += Time.deltaTime;
            Input.NextFrame();

            List<MonoBehaviour> fresh;
            while ((fresh = Behaviours(true).FindAll(b => !b.started)).Count > 0)
            {
                foreach (MonoBehaviour b in fresh)
                {
                    b.started = true;
                    b.Message("Start");
                }
            }

            // Unity may run FixedUpdate zero or several times a frame to keep up with real time.
            // Here it runs exactly once a frame whenever timeScale is above 0.
            if (Time.timeScale > 0)
            {
                Send("FixedUpdate");
                Physics2D.Step();
            }

            Send("Update");
            coroutines.RemoveAll(c => !c.owner || !c.owner.gameObject.activeInHierarchy);
            foreach (Coroutine c in coroutines.ToArray())
            {
                if (c.frame < frame && time >= c.resume_time - 1e-6)
                {
                    coroutines.Remove(c);
                    Step(c);
                }
            }

            GUI.records.Clear();
            GUI.color = Color.white;
            Send("OnGUI");

            foreach (Object o in to_destroy.ToArray())
            {
                DestroyNow(o);
            }
            to_destroy.Clear();

            if (pending_scene != null)
            {
                string name = pending_scene;
                pending_scene = null;
                LoadScene(name);
            }
        }

        /// <summary>
        /// Runs a coroutine to its next yield and queues it for the frame that it waits for.
        /// </summary>
        internal static void Step(Coroutine c)
        {
            if (!c.routine.MoveNext()) return;
            c.frame = frame;
            c.resume_time = time + (c.routine.Current is WaitForSeconds w ? w.seconds : 0);
            coroutines.Add(c);
        }

        /// <summary>
        /// What the last frame showed: the scene, the GUI, the sprites, the camera and the music.
        /// </summary>
        public static string Describe()
        {
            StringWriter w = new StringWriter();
            w.WriteLine("scene " + Application.loadedLevelName);
            foreach (string r in GUI.records)
            {
                w.WriteLine(r);
            }
            foreach (GameObject o in objects)
            {
                Camera cam = o.GetComponent<Camera>();
                if (cam && o.activeInHierarchy)
                {
                    w.WriteLine("camera " + F(o.transform.position.x) + " " + F(o.transform.position.y) + " size " + F(cam.orthographicSize));
                }
                SpriteRenderer s = o.GetComponent<SpriteRenderer>();
                if (s && s.enabled && o.activeInHierarchy)
                {
                    Transform t = o.transform;
                    w.WriteLine("sprite " + o.name + " at " + F(t.position.x) + " " + F(t.position.y) + " scale " + F(t.lossyScale.x) + " " + F(t.lossyScale.y)
                        + (t.rotation.z_angle != 0 ? " rot " + F(t.rotation.z_angle) : "") + " color " + s.color + " " + (s.sprite == null ? "none" : s.sprite.name));
                }
                foreach (AudioSource a in o.components.OfType<AudioSource>())
                {
                    if (a.isPlaying) w.WriteLine("playing " + a.clip.name + " " + F(a.volume));
                }
            }
            return w.ToString();
        }
    }

    public class Coroutine
    {
        internal MonoBehaviour owner;
        internal IEnumerator routine;
        internal int frame;
        internal double resume_time;
    }

    public class WaitForSeconds
    {
        internal float seconds;

        public WaitForSeconds(float seconds)
        {
            this.seconds = seconds;
        }
    }

    public static class Time
    {
        public static float timeScale = 1;
        /// <summary>
        /// Unlike Unity, where deltaTime is the measured length of the last frame, every frame here
        /// lasts exactly 0.02 s times timeScale.
        /// </summary>
        public static float deltaTime { get { return 0.02f * timeScale; } }
        public static float unscaledDeltaTime { get { return 0.02f; } }
        /// <summary>
        /// This is fixed at 0.02 here, while in Unity fixedDeltaTime can be set.
        /// </summary>
        public static float fixedDeltaTime { get { return 0.02f; } }
    }

    public static class Application
    {
        public static string loadedLevelName = "";

        /// <summary>
        /// Unity ignores Quit in the editor. Here it prints "quit" and sets Engine.quit, which
        /// makes Program.Play stop running frames and return false.
        /// </summary>
        public static void Quit()
        {
            Engine.Print("quit");
            Engine.quit = true;
        }
    }

    public static class Screen
    {
        /// <summary>
        /// The size is always 1280 by 720 here, unlike Unity, where it is the real window's size.
        /// </summary>
        public static int width { get { return 1280; } }
        public static int height { get { return 720; } }
    }

    public static class Cursor
    {
        public static bool visible = true;
    }

    public static class Input
    {
        internal static string[] joysticks = new string[0];
        static HashSet<string> held = new HashSet<string>();
        static HashSet<string> prev_held = new HashSet<string>();
        static HashSet<string> next_held = new HashSet<string>();
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static Dictionary<string, float> next_axes = new Dictionary<string, float>();

        /// <summary>
        /// What the typed input holds from the next frame on.
        /// </summary>
        public static void Set(IEnumerable<string> buttons, Dictionary<string, float> axis_values)
        {
            next_held = new HashSet<string>(buttons);
            next_axes = new Dictionary<string, float>(axis_values);
        }

        public static void SetJoysticks(params string[] names)
        {
            joysticks = names;
        }

        internal static void NextFrame()
        {
            prev_held = held;
            held = next_held;
            axes = next_axes;
        }

        public static bool GetButton(string button)
        {
            return held.Contains(button);
        }

        public static bool GetButtonDown(string button)
        {
            return held.Contains(button) && !prev_held.Contains(button);
        }

        public static bool GetButtonUp(string button)
        {
            return !held.Contains(button) && prev_held.Contains(button);
        }

        /// <summary>
        /// The value comes from the typed line instead of Unity's input settings, and an axis that
        /// is not set reads 0.
        /// </summary>
        public static float GetAxisRaw(string axis)
        {
            return axes.TryGetValue(axis, out float v) ? v : 0;
        }

        public static string[] GetJoystickNames()
        {
            return joysticks;
        }
    }

    /// <summary>
    /// Kept in a plain text file, one "type key value" a line.
    /// </summary>
    public static class PlayerPrefs
    {
        internal static Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>
        /// Unity loads and saves prefs by itself in the platform's storage. Here they come only
        /// from Read and go out only through Write, which Program calls at boot and at the finish.
        /// </summary>
        public static void Read(string path)
        {
            values.Clear();
            if (!File.Exists(path)) return;
            foreach (string line in File.ReadAllLines(path))
            {
                string[] p = line.Split(' ', 3);
                if (p.Length < 3) continue;
                values[p[1]] = p[0] == "int" ? int.Parse(p[2], CultureInfo.InvariantCulture)
                    : p[0] == "float" ? float.Parse(p[2], CultureInfo.InvariantCulture) : (object)p[2];
            }
        }

        public static void Write(string path)
        {
            File.WriteAllLines(path, values.Select(kv => (kv.Value is int ? "int " : kv.Value is float ? "float " : "string ")
                + kv.Key + " " + Convert.ToString(kv.Value, CultureInfo.InvariantCulture)));
        }

        public static bool HasKey(string key)
        {
            return values.ContainsKey(key);
        }

        public static int GetInt(string key)
        {
            return values.TryGetValue(key, out object v) && v is int i ? i : 0;
        }

        public static float GetFloat(string key)
        {
            return values.TryGetValue(key, out object v) && v is float f ? f : 0;
        }

        public static void SetInt(string key, int value)
        {
            values[key] = value;
        }

        public static void SetFloat(string key, float value)
        {
            values[key] = value;
        }
    }

    public static class Resources
    {
        /// <summary>
        /// A prefab that the start lays out, or a file under Resources/ whose name is the path
        /// without extension: .wav gives an AudioClip, .png a Texture2D, .guiskin a GUISkin.
        /// </summary>
        public static Object Load(string path)
        {
            if (Engine.prefabs.TryGetValue(path, out Func<GameObject> build))
            {
                // Unity's Resources.Load returns the stored prefab asset. Here each call makes a
                // new GameObject from the registered builder.
                return new GameObject(path, build);
            }
            string dir = Path.Combine(Engine.resources_dir, Path.GetDirectoryName(path));
            string file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            if (file == null) return null;
            switch (Path.GetExtension(file))
            {
                case ".wav":
                    return new AudioClip(path, File.ReadAllBytes(file));
                case ".png":
                    // A PNG gives a 1 × 1 texture here whatever the image size, where Unity would
                    // load the real image.
                    return new Texture2D(1, 1) { name = path };
                default:
                    // Any file that is not .wav or .png loads as a GUISkin here, where Unity gives
                    // the asset's own type.
                    return new GUISkin { name = path };
            }
        }
    }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>
        /// The scene loads at the end of the frame; a name that the start does not lay out is an
        /// error that changes nothing, as a scene missing from the build is in Unity.
        /// </summary>
        public static void LoadScene(string name)
        {
            if (Engine.scenes.ContainsKey(name))
            {
                Engine.pending_scene = name;
            }
            else
            {
                Engine.Print("error: Scene '" + name + "' couldn't be loaded because it has not been added to the build settings");
            }
        }
    }
}
