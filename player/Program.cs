using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// Plays Unity's part: a 1080x1920 portrait phone that loads scene 0, runs frames, turns typed
/// commands into input and prints what the screen shows.
/// </summary>
public static class Program {
    const int FramesPerSecond = 30;

    public static int Main(string[] args) {
        var data = Path.Combine(Directory.GetCurrentDirectory(), "data");
        for (int i = 0; i + 1 < args.Length; i++) {
            if (args[i] == "--data") data = args[i + 1];
        }
        Console.WriteLine(Boot(data));
        Console.WriteLine(Screen());
        string line;
        while (!Engine.Quitting && (line = Console.ReadLine()) != null && line.Trim() != "quit") {
            if (line.Trim().Length == 0) continue;
            Console.WriteLine("> " + line.Trim());
            Console.WriteLine(Command(line));
        }
        if (!Engine.Quitting) Application.Quit();
        return 0;
    }

    /// <summary>Starts the reader with a data folder; returns the splash's printout.</summary>
    public static string Boot(string data) {
        Directory.CreateDirectory(data);
        Engine.Reset();
        UnityEngine.Screen.shortSide = 1080;
        UnityEngine.Screen.longSide = 1920;
        UnityEngine.Screen.dpi = 326;
        UnityEngine.Screen.orientation = ScreenOrientation.Portrait;
        Input.deviceOrientation = DeviceOrientation.Portrait;
        Application.persistentDataPath = data;
        Scenes.Register();
        UnityEngine.SceneManagement.SceneManager.LoadScene(0);
        Engine.Frame();
        Engine.Frame();
        var splash = Screen();
        while (!Engine.Quitting && UnityEngine.Object.FindObjectOfType<ScreenManager>() == null) Frame();
        Run(1);
        return splash;
    }

    static void Run(int frames) {
        for (int i = 0; i < frames && !Engine.Quitting; i++) {
            Frame();
            Input.touches = new Touch[0];
            Input.keysDown.Clear();
        }
    }

    /// <summary>
    /// One frame; while the boot scene lays the book out on its worker thread, a frame takes its
    /// real 1/30 s, as on a phone.
    /// </summary>
    static void Frame() {
        if (UnityEngine.Object.FindObjectOfType<Loader>() != null) System.Threading.Thread.Sleep(1000 / FramesPerSecond);
        Engine.Frame();
    }

    static Touch Touch(Vector2 p, TouchPhase phase, int taps = 1, Vector2 delta = default(Vector2)) {
        return new Touch { position = p, phase = phase, tapCount = taps, deltaPosition = delta };
    }

    /// <summary>A press and release, as a finger and as pointer events, one frame each.</summary>
    static void Press(Vector2 down, Vector2 up) {
        Input.touches = new[] { Touch(down, TouchPhase.Began) };
        Engine.Pointer(down, true);
        Run(1);
        Input.touches = new[] { Touch(up, down == up ? TouchPhase.Ended : TouchPhase.Moved, 1, up - down) };
        if (down != up) {
            Run(1);
            Input.touches = new[] { Touch(up, TouchPhase.Ended) };
        }
        Engine.Pointer(up, false);
        Run(1);
    }

    /// <summary>Carries out one command, runs a second of frames and returns the printout.</summary>
    public static string Command(string line) {
        var w = line.Trim().Split(' ', StringSplitOptions.RemoveEmptyEntries);
        float N(int i) => float.Parse(w[i], CultureInfo.InvariantCulture);
        int frames = FramesPerSecond;
        switch (w[0]) {
            case "tap":
                Press(new Vector2(N(1), N(2)), new Vector2(N(1), N(2)));
                break;
            case "swipe":
                Press(new Vector2(N(1), N(2)), new Vector2(N(3), N(4)));
                break;
            case "doubletap":
                Input.touches = new[] { Touch(new Vector2(N(1), N(2)), TouchPhase.Began, 2) };
                Run(1);
                Input.touches = new[] { Touch(new Vector2(N(1), N(2)), TouchPhase.Ended, 2) };
                break;
            case "pinch":
                Vector2 c = new Vector2(N(1), N(2)), d1 = new Vector2(N(3) / 2, 0), d2 = new Vector2(N(4) / 2, 0);
                Input.touches = new[] { Touch(c - d1, TouchPhase.Began), Touch(c + d1, TouchPhase.Began) };
                Run(1);
                Input.touches = new[] { Touch(c - d2, TouchPhase.Moved, 1, d1 - d2), Touch(c + d2, TouchPhase.Moved, 1, d2 - d1) };
                Run(1);
                Input.touches = new[] { Touch(c - d2, TouchPhase.Ended), Touch(c + d2, TouchPhase.Ended) };
                break;
            case "click":
                var name = line.Trim().Substring(5).Trim();
                var button = UnityEngine.Object.FindObjectsOfType<Button>().LastOrDefault(b => b.name == name || b.GetComponentsInChildren<Text>().Any(t => t.text == name));
                if (button == null) return "no button " + name;
                button.onClick.Invoke();
                break;
            case "slide":
                UnityEngine.Object.FindObjectsOfType<Slider>().Last(s => s.name == "PageSlider").value = N(1);
                break;
            case "back":
                Input.keysDown.Add(KeyCode.Escape);
                break;
            case "rotate":
                bool portrait = Input.deviceOrientation == DeviceOrientation.Portrait;
                Input.deviceOrientation = portrait ? DeviceOrientation.LandscapeLeft : DeviceOrientation.Portrait;
                break;
            case "pause":
            case "resume":
                Engine.Send("OnApplicationPause", w[0] == "pause");
                break;
            case "wait":
                frames = (int)(N(1) * FramesPerSecond);
                break;
            default:
                return "unknown command " + w[0];
        }
        Run(frames);
        return Screen();
    }

    static string Colour(Color c) => c == Color.white || c == Color.black ? "" : " colour " + c;

    /// <summary>What a person would see, compactly.</summary>
    public static string Screen() {
        var sb = new StringBuilder();
        sb.AppendLine($"screen {UnityEngine.Screen.width}x{UnityEngine.Screen.height}");
        // Pages left to right, then the rest in drawing order.
        foreach (var page in UnityEngine.Object.FindObjectsOfType<BPage>().OrderBy(p => p.transform.position.x)) PrintPage(sb, page);
        // The menu's panels are off screen while its animator shows neither.
        var menu = UnityEngine.Object.FindObjectOfType<BookMenuController>();
        bool menuHidden = menu != null && !menu.MenuVisible && !menu.TopPanelVisible;
        foreach (var go in Engine.AllActive()) {
            if (menuHidden && go.GetComponentInParent<BookMenuController>() != null) continue;
            foreach (var a in go.GetComponents<Animator>().Where(a => a.bools.Any(b => b.Value))) {
                sb.AppendLine($"animator {go.name}: {string.Join(" ", a.bools.Where(b => b.Value).Select(b => b.Key))}");
            }
            foreach (var t in go.GetComponents<Text>().Where(t => !string.IsNullOrEmpty(t.text))) sb.AppendLine($"text {go.name}: {t.text}{Colour(t.color)}");
            foreach (var i in go.GetComponents<Image>()) {
                if (i.GetComponent<BBookImage>() != null || (i.sprite == null && Colour(i.color) == "")) continue;
                var fill = i.fillAmount < 1 ? $" fill {i.fillAmount:0.00}" : "";
                var scale = go.transform.localScale.x != 1 ? $" scale {go.transform.localScale.x:0.##}" : "";
                sb.AppendLine($"image {go.name}: {i.sprite?.name}{fill}{scale}{Colour(i.color)}");
            }
        }
        return sb.ToString();
    }

    static void PrintPage(StringBuilder sb, BPage page) {
        var r = ((RectTransform)page.transform).ScreenRect;
        sb.AppendLine($"page at {r.x:0},{r.y:0} {r.width:0}x{r.height:0}");
        foreach (var img in page.GetComponentsInChildren<BBookImage>()) {
            var ir = ((RectTransform)img.transform).ScreenRect;
            sb.AppendLine($"  [image {img.bookImage.config.source} {ir.width:0}x{ir.height:0} at {ir.x + ir.width / 2:0},{ir.y + ir.height / 2:0}]");
        }
        // Every glyph quad of the four texts: its character (the uv cell), style, place and colour.
        var glyphs = new List<(float x, float y, float right, char c, string style, Color colour)>();
        foreach (var text in page.GetComponentsInChildren<CustomText>()) {
            var tr = ((RectTransform)text.transform).ScreenRect;
            string style = text.name == "Italic" ? "_" : text.name == "Bold" ? "*" : text.name == "BoldItalic" ? "*_" : "";
            foreach (var q in text.mesh.quads) {
                glyphs.Add((tr.x + q[3].position.x, tr.y + tr.height + q[3].position.y, tr.x + q[1].position.x, (char)q[3].uv0.x, style, q[0].color));
            }
        }
        if (glyphs.Count > 0 && glyphs[0].colour != Color.black) sb.AppendLine("  text" + Colour(glyphs[0].colour) + (glyphs[0].colour == Color.white ? " white" : ""));
        foreach (var line in glyphs.GroupBy(g => (int)Math.Round(g.y)).OrderByDescending(l => l.Key)) {
            var ordered = line.OrderBy(g => g.x).ToList();
            var s = new StringBuilder();
            string style = "";
            for (int i = 0; i < ordered.Count; i++) {
                var g = ordered[i];
                bool gap = i > 0 && g.x - ordered[i - 1].right >= 3;
                if (g.style != style) {
                    s.Append(new string(style.Reverse().ToArray()));
                    if (gap) s.Append(' ');
                    s.Append(g.style);
                    style = g.style;
                }
                else if (gap) s.Append(' ');
                s.Append(g.c);
            }
            s.Append(new string(style.Reverse().ToArray()));
            sb.AppendLine($"  {ordered[0].x:0},{line.Key} {s}");
        }
    }
}
