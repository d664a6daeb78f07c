// Stand-in for the Unity engine's platform side: time, screen, input, application, logging,
// resources and player prefs, set by the host (the player) where a device would.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;

namespace UnityEngine {
    /// <summary>
    /// Time.deltaTime is fixed at 1/30 s whatever the frame really took, unlike Unity, which
    /// measures it; time is a plain settable field here, where Unity's is read-only.
    /// </summary>
    public static class Time {
        public static float deltaTime => 1F / 30F;
        public static float time;
    }

    public static class Screen {
        /// <summary>The device's short and long side in pixels, set by the host.</summary>
        public static int shortSide = 1080, longSide = 1920;
        public static float dpi;
        public static ScreenOrientation orientation;
        public static bool autorotateToLandscapeLeft, autorotateToLandscapeRight, autorotateToPortrait, autorotateToPortraitUpsideDown;

        static bool Portrait => orientation == ScreenOrientation.Portrait || orientation == ScreenOrientation.PortraitUpsideDown;
        public static int width => Portrait ? shortSide : longSide;
        public static int height => Portrait ? longSide : shortSide;
    }

    /// <summary>What the host set for the current frame.</summary>
    public static class Input {
        public static DeviceOrientation deviceOrientation;
        public static bool multiTouchEnabled;
        public static Touch[] touches = new Touch[0];
        public static readonly HashSet<KeyCode> keysDown = new HashSet<KeyCode>();

        public static int touchCount => touches.Length;
        public static Touch GetTouch(int i) => touches[i];
        public static bool GetKeyDown(KeyCode key) => keysDown.Contains(key);
    }

    public static class Application {
        public static string persistentDataPath = ".";

        public static SystemLanguage systemLanguage {
            get {
                switch (CultureInfo.CurrentUICulture.TwoLetterISOLanguageName) {
                    case "en": return SystemLanguage.English;
                    case "ru": return SystemLanguage.Russian;
                    case "zh": return SystemLanguage.ChineseSimplified;
                    default: return SystemLanguage.Unknown;
                }
            }
        }

        public static void OpenURL(string url) {
            Console.WriteLine("OpenURL " + url);
        }

        public static void Quit() {
            Engine.Quit();
        }
    }

    public class Logger {
        public bool logEnabled = true;
    }

    /// <summary>Logs go to standard error.</summary>
    public static class Debug {
        public static bool isDebugBuild = true;
        public static readonly Logger logger = new Logger();

        public static void Log(object message) {
            if (logger.logEnabled) Console.Error.WriteLine(message);
        }
        public static void LogFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogError(object message) => Log(message);
        public static void LogErrorFormat(string format, params object[] args) => Log(string.Format(format, args));
        public static void LogException(Exception e) => Log(e);
    }

    /// <summary>Reads the Resources folder copied beside the build; a sprite is the file's name.</summary>
    public static class Resources {
        public static string Folder => Path.Combine(AppContext.BaseDirectory, "Resources");

        /// <summary>
        /// The type argument is ignored: a Sprite named after the path's last part is returned
        /// whenever a file of that name with any extension exists, and null otherwise, unlike
        /// Unity, which returns the asset of the requested type.
        /// </summary>
        public static Object Load(string path, Type type) {
            var dir = Path.Combine(Folder, Path.GetDirectoryName(path));
            var file = Directory.Exists(dir) ? Directory.GetFiles(dir, Path.GetFileName(path) + ".*").FirstOrDefault() : null;
            return file == null ? null : new Sprite(Path.GetFileName(path));
        }

        public static void UnloadUnusedAssets() {
        }
    }

    public static class PlayerPrefs {
        static readonly Dictionary<string, object> prefs = new Dictionary<string, object>();

        public static void DeleteAll() => prefs.Clear();
    }

    public class TextAsset : Object {
        public TextAsset(string text) {
            this.text = text;
        }
        public string text { get; }
        public byte[] bytes => System.Text.Encoding.UTF8.GetBytes(text);
    }

    public class Sprite : Object {
        public Sprite(string name) {
            this.name = name;
        }
    }

    public class Texture : Object {
    }

    public class Material : Object {
        public Texture mainTexture = new Texture();
    }

    public struct CharacterInfo {
        public int advance, minX, maxX, minY, maxY;
        public Vector2 uvBottomLeft, uvBottomRight, uvTopLeft, uvTopRight;
    }

    /// <summary>
    /// No rasteriser: a glyph's advance grows with the size (square for CJK, a space narrower than
    /// a letter, control characters have no glyph), and each glyph has its own uv cell, x = its code.
    /// </summary>
    public class Font : Object {
        public static event Action<Font> textureRebuilt;
        public Material material = new Material();
        readonly HashSet<(char, int)> requested = new HashSet<(char, int)>();

        public Font(string name) {
            this.name = name;
        }

        public void RequestCharactersInTexture(string characters, int size) {
            bool added = false;
            lock (requested) {
                foreach (var c in characters) added |= requested.Add((c, size));
            }
            if (added && textureRebuilt != null) textureRebuilt(this);
        }

        public bool GetCharacterInfo(char ch, out CharacterInfo info, int size) {
            info = new CharacterInfo();
            lock (requested) {
                if (char.IsControl(ch) || !requested.Contains((ch, size))) return false;
            }
            // The metrics are made up here, not measured from the font as in Unity: at size 40,
            // 'A' advances 20, a space 10 and a CJK character 40.
            float scale = ch >= 0x2E80 ? 1F : ch == ' ' || ch == '\u00A0' ? 0.25F : 0.5F;
            info.advance = (int)Math.Round(size * scale);
            info.maxX = info.advance;
            info.maxY = size;
            info.uvBottomLeft = new Vector2(ch, 0);
            info.uvBottomRight = new Vector2(ch + 1, 0);
            info.uvTopLeft = new Vector2(ch, 1);
            info.uvTopRight = new Vector2(ch + 1, 1);
            return true;
        }
    }

    public class Animator : Behaviour {
        public readonly Dictionary<string, bool> bools = new Dictionary<string, bool>();
        public readonly List<string> triggers = new List<string>();

        public bool GetBool(string name) => bools.TryGetValue(name, out var b) && b;
        public void SetBool(string name, bool value) => bools[name] = value;
        public void SetTrigger(string name) => triggers.Add(name);
    }

    public class Canvas : Behaviour {
        /// <summary>
        /// Does nothing, unlike Unity, which brings every canvas up to date at once.
        /// </summary>
        public static void ForceUpdateCanvases() {
        }
    }

    public class BoxCollider2D : Behaviour {
        public Vector2 size;
        public Vector2 offset;
    }

    public struct RaycastHit2D {
        public Transform transform;
    }

    public static class Physics2D {
        /// <summary>The topmost active box that holds the point (only a zero direction is cast).</summary>
        public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance) {
            var hit = new RaycastHit2D();
            foreach (var box in Object.FindObjectsOfType<BoxCollider2D>()) {
                Vector2 c = (Vector2)box.transform.position + box.offset;
                // Direction and distance are ignored, unlike Unity, which casts along them; a box
                // matched later in the loop replaces an earlier one.
                if (Math.Abs(origin.x - c.x) <= box.size.x / 2 && Math.Abs(origin.y - c.y) <= box.size.y / 2) hit.transform = box.transform;
            }
            return hit;
        }
    }

    public struct UIVertex {
        public Vector3 position;
        public Vector2 uv0;
        public Color color;
    }
}
