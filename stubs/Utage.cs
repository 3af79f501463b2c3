// Stand-in for the Utage visual-novel engine: AdvEngine holds the game's parameter sheet once it
// has started; JumpScenario prints the label and the parameters and the scenario ends on a later
// frame. The scenarios themselves are engine content and are not played.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Utage
{
    public class AdvEngine : MonoBehaviour
    {
        /// <summary>The parameter sheet: a line each of name, type (Int, Bool, String) and default, tab-separated.</summary>
        public TextAsset ParameterSheet;

        private int endFrame;

        public AdvParamManager Param { get; } = new AdvParamManager();
        public bool IsEndScenario { get; private set; } = true;

        private void Start()
        {
            foreach (var line in ParameterSheet.text.Split('\n').Skip(1).Where(l => l.Trim().Length > 0))
            {
                var cells = line.TrimEnd('\r').Split('\t');
                var value = cells.Length > 2 ? cells[2] : "";
                Param.values[cells[0]] = cells[1] == "Int" ? int.Parse(value) : cells[1] == "Bool" ? bool.Parse(value) : (object)value;
            }
        }

        private void Update()
        {
            if (!IsEndScenario && endFrame <= Time.frameCount) IsEndScenario = true;
        }

        public void JumpScenario(string label)
        {
            Debug.Log($"[Utage] JumpScenario {label}: " + string.Join(", ", Param.values.Select(p => p.Key + "=" + p.Value)));
            IsEndScenario = false;
            endFrame = Time.frameCount + 1;
        }
    }

    public class AdvParamManager
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public bool TryGetParameter(string name, out object value) { return values.TryGetValue(name, out value); }
        public void SetParameterInt(string name, int value) { values[name] = value; }
        public void SetParameterString(string name, string value) { values[name] = value; }
        public void SetParameterBoolean(string name, bool value) { values[name] = value; }
    }
}

namespace UtageExtensions
{
    public static class RectTransformExtensions
    {
        public static void SetWidth(this RectTransform rectTransform, float width)
        {
            rectTransform.sizeDelta = new Vector2(width, rectTransform.sizeDelta.y);
        }
    }
}
