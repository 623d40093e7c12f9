// Host-only API of the engine stand-in (not a Unity name): what the Unity player/editor does; used by the player, stand-ins and tests.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;

namespace UnityEngine
{
    public static partial class Host
    {
        public struct GUIDrawn
        {
            public string kind;
            public Rect rect;
            public string text;
        }

        public static float frameTime = 0.02f;
        public static bool printLog = true;
        public static event Action<TouchPhase, int, Vector2> onTouch;

        internal static readonly List<GUIDrawn> _gui = new List<GUIDrawn>();
        static readonly List<string> _presses = new List<string>();
        static readonly List<string> _log = new List<string>();
        static readonly string[] _displayOnly = { "Label", "Box", "TextArea", "DrawTexture", "Window" };
        [ThreadStatic] static bool _inLogCallback;
        static string _repoRoot;

        public static string repoRoot
        {
            get
            {
                if (_repoRoot == null)
                {
                    DirectoryInfo dir = new DirectoryInfo(AppContext.BaseDirectory);
                    while (dir != null && !File.Exists(Path.Combine(dir.FullName, "Landenor.sln")))
                    {
                        dir = dir.Parent;
                    }
                    _repoRoot = dir != null ? dir.FullName : Environment.CurrentDirectory;
                }
                return _repoRoot;
            }
        }

        public static void Reset()
        {
            Engine.Reset();
            Time.Reset();
            Input.Reset();
            _gui.Clear();
            _presses.Clear();
            lock (_log)
            {
                _log.Clear();
            }
            Application._logCallback = null;
            Application._platform = RuntimePlatform.WindowsEditor;
            quitRequested = false;
            AudioListener.volume = 1f;
            UnityPlayer.currentActivity.Reset();
            LightmapSettings.Reset();
            Event.current = null;
            Screen.width = 1024;
            Screen.height = 768;
            string project = Path.Combine(repoRoot, "003_FactorySample");
            if (Directory.Exists(project))
            {
                Environment.CurrentDirectory = project;
            }
        }

        public static void Frame()
        {
            Engine.Frame();
        }

        public static void Frames(int n)
        {
            for (int i = 0; i < n; i++)
            {
                Engine.Frame();
            }
        }

        public static IEnumerable<GameObject> objects
        {
            get { return Engine.objects.ToArray(); }
        }

        public static GameObject Find(string path)
        {
            string[] parts = path.Trim('/').Split('/');
            string rest = string.Join("/", parts, 1, parts.Length - 1);
            foreach (GameObject go in Engine.objects.Where(o => o.transform.parent == null).Concat(Engine.objects.Where(o => o.transform.parent != null)).ToArray())
            {
                if (go.name == parts[0])
                {
                    Transform found = rest.Length == 0 ? go.transform : go.transform.Find(rest);
                    if (found != null)
                    {
                        return found.gameObject;
                    }
                }
            }
            return null;
        }

        public static void SetKey(KeyCode key, bool down) { Input.SetKey(key, down); }
        public static void SetAxis(string name, float value) { Input.SetAxis(name, value); }
        public static void SetButton(string name, bool down) { Input.SetButton(name, down); }
        public static void SetMouse(Vector3 position) { Input.SetMouse(position); }
        public static void SetMouseButton(int button, bool down) { Input.SetKey(KeyCode.Mouse0 + button, down); }

        public static void Touch(TouchPhase phase, int fingerId, Vector2 position)
        {
            Input.AddTouch(phase, fingerId, position);
            if (onTouch != null)
            {
                onTouch(phase, fingerId, position);
            }
        }

        public static void SetScreen(int width, int height)
        {
            Screen.width = width;
            Screen.height = height;
        }

        public static void SetPlatform(RuntimePlatform platform)
        {
            Application._platform = platform;
        }

        public static bool quitRequested { get; internal set; }

        public static List<GUIDrawn> lastGUI { get { return _gui; } }

        public static void PressGUI(string text)
        {
            _presses.Add(text);
        }

        public static bool Draw(string kind, Rect rect, string text)
        {
            _gui.Add(new GUIDrawn { kind = kind, rect = rect, text = text });
            return text != null && Array.IndexOf(_displayOnly, kind) < 0 && _presses.Remove(text);
        }

        public static List<string> log
        {
            get
            {
                lock (_log)
                {
                    return _log.ToList();
                }
            }
        }

        internal static void Write(LogType type, string message, string stackTrace)
        {
            string line = (type == LogType.Log ? "[Log] " : type == LogType.Warning ? "[Warning] " : "[Error] ") + message;
            lock (_log)
            {
                _log.Add(line);
                if (printLog)
                {
                    Console.WriteLine(line);
                }
            }
            Application.LogCallback callback = Application._logCallback;
            if (callback != null && !_inLogCallback && Thread.CurrentThread.ManagedThreadId == Engine.mainThread)
            {
                _inLogCallback = true;
                try
                {
                    callback(message, stackTrace, type);
                }
                catch (Exception e)
                {
                    Write(LogType.Exception, e.GetType().Name + ": " + e.Message, e.StackTrace);
                }
                finally
                {
                    _inLogCallback = false;
                }
            }
        }
    }
}
