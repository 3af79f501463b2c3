using System;
using System.IO;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>Boots the game as the example does, on a save file of the tests' own.</summary>
    internal static class Game
    {
        private static readonly string Prefs = Path.Combine(Path.GetTempPath(), $"lastsaga-tests-{Environment.ProcessId}.json");

        static Game() { Environment.SetEnvironmentVariable("PLAYERPREFS_PATH", Prefs); }

        public static DataManager Data { get { return DataManager.Instance; } }

        /// <summary>A new save, or one made by edit on a new game; then the scene.</summary>
        public static DataManager Boot(string scene, Action<DataManager> edit = null)
        {
            File.Delete(Prefs);
            if (edit != null)
            {
                Host.Boot("Title");
                edit(Data);
                Data.Save();
            }
            Host.Boot(scene);
            return Data;
        }

        /// <summary>A game begun: name, start values, and retainers 1 and 2 if asked.</summary>
        public static void Started(DataManager data, bool retainers)
        {
            data.Profile.PlayerName = "テスト";
            GameParameters.SettingGameStartCountryData(data.Country);
            if (!retainers) return;
            data.Country.AddUnit(1);
            data.Country.AddUnit(2);
        }

        public static T Find<T>(string name) { return Host.Find(name).GetComponent<T>(); }

        public static string Text(string name) { return Find<UnityEngine.UI.Text>(name).text; }

        public static T Component<T>() where T : UnityEngine.Object { return UnityEngine.Object.FindObjectOfType<T>(); }

        public static void Fade() { Host.Wait(1.2f); }

        /// <summary>Clicks each button in turn; each must be an enabled button.</summary>
        public static void Open(params string[] buttons)
        {
            foreach (var button in buttons) Assert.True(Host.Click(button), button);
        }

        public static void OpenShop() { Open("PoliticsButton", "ChoiceButton5", "ChoiceButton4"); }

        /// <summary>What Debug logs while the action runs.</summary>
        public static string Logged(Action action)
        {
            var log = new StringWriter();
            var console = Console.Out;
            Console.SetOut(log);
            try { action(); }
            finally { Console.SetOut(console); }
            return log.ToString();
        }
    }
}
