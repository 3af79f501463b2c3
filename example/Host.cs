using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace Example
{
    /// <summary>
    /// The player's hands and eyes: clicks, typing, touches and waits go to the running game, and
    /// show lists what the active scene shows.
    /// </summary>
    public static class Host
    {
        private static bool hooked;
        private static HashSet<string> lastShown = new HashSet<string>();

        public static string Scene { get { return SceneManager.GetActiveScene().name; } }

        /// <summary>Boots as Unity does (BeforeSceneLoad methods, then the scene) and runs one frame.</summary>
        public static void Boot(string scene)
        {
            if (!hooked) SceneManager.sceneLoaded += (loaded, mode) => Scenes.Build(loaded.name);
            hooked = true;
            EngineLoop.Boot(scene);
            EngineLoop.Step();
            lastShown = new HashSet<string>(Show());
        }

        public static GameObject Find(string name) { return GameObject.Find(name); }

        /// <summary>Clicks the Button on the active object of that name, if it is enabled; then a frame runs.</summary>
        public static bool Click(string name)
        {
            var clicked = false;
            EngineLoop.Step(() =>
            {
                var button = EngineLoop.Objects.Where(go => go.name == name && go.activeInHierarchy)
                    .Select(go => go.GetComponent<Button>()).FirstOrDefault(b => b != null);
                clicked = button != null && button.enabled;
                if (clicked) button.onClick.Invoke();
            });
            return clicked;
        }

        public static void Type(string name, string text)
        {
            EngineLoop.Step(() => Find(name).GetComponent<InputField>().text = text);
        }

        public static void Touch() { EngineLoop.Touch(); }

        public static void Wait(float seconds) { EngineLoop.Wait(seconds); }

        public static List<string> Show()
        {
            var lines = new List<string> { "scene: " + Scene };
            foreach (var go in EngineLoop.Objects.Where(o => o.activeInHierarchy))
            {
                var name = go.transform.parent == null ? go.name : go.transform.parent.gameObject.name + "/" + go.name;
                var text = go.GetComponent<Text>();
                if (text != null && text.text.Length > 0) lines.Add($"text {name}: {text.text.Replace("\n", " / ")}");
                var image = go.GetComponent<Image>();
                if (image != null) lines.Add($"image {name}" + (image.sprite == null ? "" : ": " + image.sprite.name));
                var renderer = go.GetComponent<SpriteRenderer>();
                if (renderer != null && renderer.enabled && renderer.sprite != null) lines.Add($"sprite {name}: {renderer.sprite.name}");
                var button = go.GetComponent<Button>();
                if (button != null && button.enabled) lines.Add("button " + name);
                var animation = go.GetComponent<Animation>();
                if (animation != null && animation.isPlaying) lines.Add("animating " + name);
                foreach (var source in go.GetComponents<AudioSource>().Where(s => s.loop && s.isPlaying))
                    lines.Add("music: " + source.clip.name);
            }
            lines.Add("fade: " + GUI.color.a.ToString("0.00", CultureInfo.InvariantCulture));
            return lines;
        }

        public static string Inspect(string name)
        {
            var go = Find(name);
            if (go == null) return name + " is not an active object";
            return string.Join("\n", go.GetComponents<Component>().Select(c => c.GetType().Name + " " + JsonUtility.ToJson(c)));
        }

        /// <summary>Runs one typed command and prints what changed.</summary>
        public static void Execute(string line)
        {
            var words = line.Split(' ', 3);
            switch (words[0])
            {
                case "click":
                    if (!Click(words[1])) Console.WriteLine($"  ({words[1]} is not an enabled button here)");
                    break;
                case "type":
                    Type(words[1], words.Length > 2 ? words[2] : "");
                    break;
                case "touch":
                    Touch();
                    break;
                case "wait":
                    Wait(float.Parse(words[1], CultureInfo.InvariantCulture));
                    break;
                case "scene":
                    SceneManager.LoadScene(words[1]);
                    EngineLoop.Step();
                    EngineLoop.Step();
                    break;
                case "show":
                    lastShown.Clear();
                    break;
                case "inspect":
                    Console.WriteLine(Inspect(words[1]));
                    break;
                default:
                    Console.WriteLine("  unknown command: " + words[0]);
                    break;
            }
            var shown = Show();
            foreach (var gone in lastShown.Where(l => !shown.Contains(l) && !l.StartsWith("scene") && !l.StartsWith("fade"))) Console.WriteLine("  - " + gone);
            foreach (var changed in shown.Where(l => !lastShown.Contains(l))) Console.WriteLine("  + " + changed);
            lastShown = new HashSet<string>(shown);
        }
    }
}
