// The Player's user input: each line is a click, a call, typing, a choice or a wait, acting only on
// objects that are active in the hierarchy and not behind a hidden CanvasGroup, as a click on the
// screen would; keys and the mouse go through the Input stand-in. Tests drive scenes through the same commands.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Text.RegularExpressions;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace ProgramPlayer
{
    public static class Commands
    {
        public const string Help = "commands: click <path> | call <path> <Component>.<Method> [args] | type <path> <text> | select <path> <index> | key <KeyCode> [seconds] | mouse <path> | drag <button> <dx> <dy> | scroll <amount> | point <x> <y> | wait <seconds> | show [path] | add <Component> | quit";

        /// <summary>Less than a frame's time: waiting it runs one frame.</summary>
        const float OneFrame = 0.01f;

        /// <summary>Runs one command line; returns what it prints. Waiting is left to the caller (Player.Wait).</summary>
        public static string Run(string line, Action<float> wait)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) return "";
            string verb = Word(ref line);
            switch (verb)
            {
                case "click": return Click(Find(Word(ref line)));
                case "call":
                {
                    var go = Find(Word(ref line));
                    return Call(go, Word(ref line), Args(line));
                }
                case "type":
                {
                    var go = Find(Word(ref line));
                    return Type(go, line);
                }
                case "select":
                {
                    var go = Find(Word(ref line));
                    return Select(go, int.Parse(line.Trim(), CultureInfo.InvariantCulture));
                }
                case "key":
                {
                    var key = (KeyCode)Enum.Parse(typeof(KeyCode), Word(ref line), true);
                    return Key(key, line.Trim().Length > 0 ? Number(line) : OneFrame, wait);
                }
                case "mouse": return Mouse(Find(Word(ref line)), wait);
                case "drag": return Drag(int.Parse(Word(ref line), CultureInfo.InvariantCulture), Number(Word(ref line)), Number(line), wait);
                case "scroll": Input.SetAxis("Mouse ScrollWheel", Number(line)); wait(OneFrame); return "";
                case "point":
                    Input.SetMouseOver(null);   // no raycast tells what is under a screen point
                    Input.SetMousePosition(new Vector3(Number(Word(ref line)), Number(line), 0));
                    return "";
                case "wait": wait(float.Parse(line.Trim(), CultureInfo.InvariantCulture)); return "";
                case "show": return Show(Word(ref line));
                case "add": return Add(line.Trim());
                case "quit": Application.Quit(); return "";
                default: return Help;
            }
        }

        static string Word(ref string line)
        {
            line = line.TrimStart();
            if (line.StartsWith("\""))
            {
                int end = line.IndexOf('"', 1);
                string quoted = end < 0 ? line.Substring(1) : line.Substring(1, end - 1);
                line = end < 0 ? "" : line.Substring(end + 1);
                return quoted;
            }
            int sp = line.IndexOf(' ');
            string w = sp < 0 ? line : line.Substring(0, sp);
            line = sp < 0 ? "" : line.Substring(sp + 1);
            return w;
        }

        static float Number(string text) => float.Parse(text.Trim(), CultureInfo.InvariantCulture);

        static List<string> Args(string line)
        {
            var list = new List<string>();
            while (line.Trim().Length > 0) list.Add(Word(ref line));
            return list;
        }

        /// <summary>Finds an object by its path from a root ("Canvas/PKLogin/userName"); never creates one.</summary>
        public static GameObject Find(string path)
        {
            var parts = path.Split('/');
            foreach (var root in Named(EngineHost.RootObjects(), parts[0]))
            {
                var t = root.transform;
                foreach (var p in parts.Skip(1))
                {
                    t = Named(t.Cast<Transform>().Select(c => c.gameObject), p).FirstOrDefault()?.transform;
                    if (t == null) break;
                }
                if (t != null) return t.gameObject;
            }
            throw new InvalidOperationException("no object " + path);
        }

        /// <summary>The siblings a path step names: "name", or "name#n" for the n-th (from 1) of that name.</summary>
        static IEnumerable<GameObject> Named(IEnumerable<GameObject> siblings, string step)
        {
            var m = Regex.Match(step, @"^(.*)#(\d+)$");
            var named = siblings.Where(g => g.name == (m.Success ? m.Groups[1].Value : step));
            return m.Success ? named.Skip(int.Parse(m.Groups[2].Value) - 1).Take(1) : named;
        }

        static void Reachable(GameObject go)
        {
            if (!go.activeInHierarchy) throw new InvalidOperationException(go.name + " is not active");
            for (var t = go.transform; t != null; t = t.parent)
                foreach (var cg in t.GetComponents<CanvasGroup>())
                    if (!cg.interactable || !cg.blocksRaycasts) throw new InvalidOperationException(go.name + " is behind a hidden panel");
        }

        static string Click(GameObject go)
        {
            Reachable(go);
            var toggle = go.GetComponents<Toggle>().FirstOrDefault();
            if (toggle != null) { toggle.isOn = !toggle.isOn; return ""; }
            var button = go.GetComponents<Button>().FirstOrDefault();
            if (button == null) throw new InvalidOperationException(go.name + " has no Button or Toggle");
            if (button.interactable) button.onClick.Invoke();
            return "";
        }

        static string Call(GameObject go, string target, List<string> args)
        {
            Reachable(go);
            int dot = target.LastIndexOf('.');
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            var component = go.GetComponents<Component>().FirstOrDefault(c => c.GetType().Name == typeName || c.GetType().FullName == typeName)
                ?? throw new InvalidOperationException(go.name + " has no " + typeName);
            var method = component.GetType().GetMethods(BindingFlags.Instance | BindingFlags.Public)
                .FirstOrDefault(m => m.Name == methodName && m.GetParameters().Count(p => !p.IsOptional) <= args.Count && m.GetParameters().Length >= args.Count)
                ?? throw new InvalidOperationException(typeName + " has no public method " + methodName + " taking " + args.Count + " arguments");
            var ps = method.GetParameters();
            var values = ps.Select((p, i) => i < args.Count ? Convert(args[i], p.ParameterType) : p.DefaultValue).ToArray();
            var result = method.Invoke(component, values);
            if (result is System.Collections.IEnumerator routine && component is MonoBehaviour mb) mb.StartCoroutine(routine);
            return "";
        }

        static object Convert(string text, System.Type type)
        {
            if (type == typeof(string)) return text;
            if (type.IsEnum) return Enum.Parse(type, text, true);
            if (type == typeof(DateTime)) return DateTime.Parse(text, CultureInfo.InvariantCulture);
            return System.Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        static string Type(GameObject go, string text)
        {
            Reachable(go);
            var input = go.GetComponents<InputField>().FirstOrDefault();
            if (input != null) { input.Select(); input.text = text; input.onEndEdit.Invoke(text); return ""; }
            var tmp = go.GetComponents<TMP_InputField>().FirstOrDefault() ?? throw new InvalidOperationException(go.name + " has no input field");
            tmp.Select();
            tmp.text = text;
            tmp.onEndEdit.Invoke(text);
            return "";
        }

        static string Select(GameObject go, int index)
        {
            Reachable(go);
            var dd = go.GetComponents<Dropdown>().FirstOrDefault();
            if (dd != null) { dd.value = index; return ""; }
            var tmp = go.GetComponents<TMP_Dropdown>().FirstOrDefault() ?? throw new InvalidOperationException(go.name + " has no dropdown");
            tmp.value = index;
            return "";
        }

        /// <summary>The key goes down (GetKeyDown in the first frame) and is held for the given time.</summary>
        static string Key(KeyCode key, float seconds, Action<float> wait)
        {
            Input.SetKey(key, true);
            wait(seconds);
            Input.SetKey(key, false);
            return "";
        }

        /// <summary>The pointer onto an object (as if it had a collider) and a left click: OnMouseEnter,
        /// then OnMouseDown and OnMouseUp/OnMouseUpAsButton with GetMouseButtonDown/Up(0) on their frames.</summary>
        static string Mouse(GameObject go, Action<float> wait)
        {
            Reachable(go);
            Input.SetMouseOver(go);
            wait(OneFrame);
            Input.SetMouseButton(0, true);
            wait(OneFrame);
            Input.SetMouseButton(0, false);
            wait(OneFrame);
            return "";
        }

        /// <summary>A button held while the Mouse X / Mouse Y axes move by dx, dy in all over a few frames.</summary>
        static string Drag(int button, float dx, float dy, Action<float> wait)
        {
            const int steps = 5;
            Input.SetMouseButton(button, true);
            wait(OneFrame);
            for (int i = 0; i < steps; i++)
            {
                Input.SetAxis("Mouse X", dx / steps);
                Input.SetAxis("Mouse Y", dy / steps);
                wait(OneFrame);
            }
            Input.SetMouseButton(button, false);
            wait(OneFrame);
            return "";
        }

        /// <summary>The developer tools in the game's code that a developer drops into a scene and plays.</summary>
        static readonly System.Type[] Tools = { typeof(CreatSLGMap), typeof(DebugPanel), typeof(SQLTest) };

        /// <summary>The editor's Add Component on a new root object of the open scene, for a developer tool only.</summary>
        static string Add(string typeName)
        {
            var type = Tools.FirstOrDefault(t => t.Name == typeName)
                ?? throw new InvalidOperationException("add takes a developer tool: " + string.Join(", ", Tools.Select(t => t.Name)));
            // The scene stand-in's look-up adds it blank, its references filled as a scene object's.
            new GameObject(type.Name).GetComponent(type);
            return "";
        }

        /// <summary>The tree below a path (or every root): names, inactive marks, and what each control shows.</summary>
        public static string Show(string path)
        {
            var sb = new StringBuilder();
            var roots = path.Length > 0 ? new[] { Find(path) } : EngineHost.RootObjects();
            foreach (var r in roots) Describe(r, 0, sb);
            return sb.ToString();
        }

        /// <summary>An object's path step: its name, or "name#n" when siblings share it, as Find reads it.</summary>
        public static string Step(GameObject go)
        {
            var parent = go.transform.parent;
            var same = (parent == null ? EngineHost.RootObjects() : parent.Cast<Transform>().Select(t => t.gameObject)).Where(g => g.name == go.name).ToList();
            return same.Count == 1 ? go.name : go.name + "#" + (same.IndexOf(go) + 1);
        }

        static void Describe(GameObject go, int depth, StringBuilder sb)
        {
            sb.Append(' ', depth * 2).Append(Step(go));
            if (!go.activeSelf) sb.Append(" (inactive)");
            foreach (var c in go.GetComponents<Component>())
            {
                string state = State(c);
                if (state != null) sb.Append("  [").Append(state).Append(']');
            }
            sb.AppendLine();
            foreach (Transform child in go.transform) Describe(child.gameObject, depth + 1, sb);
        }

        static string State(Component c)
        {
            switch (c)
            {
                case Text t: return "Text \"" + t.text + "\"";
                case TMP_Text t: return "Text \"" + t.text + "\"";
                case InputField f: return "InputField \"" + f.text + "\"";
                case TMP_InputField f: return "InputField \"" + f.text + "\"";
                case Toggle t: return "Toggle " + (t.isOn ? "on" : "off");
                case Dropdown d: return "Dropdown " + d.value + " of [" + string.Join(", ", d.options.Select(o => o.text)) + "]";
                case TMP_Dropdown d: return "Dropdown " + d.value + " of [" + string.Join(", ", d.options.Select(o => o.text)) + "]";
                case Slider s: return "Slider " + s.value;
                case Button b: return b.interactable ? "Button" : "Button (not interactable)";
                case Image i when i.fillAmount < 1: return "Image fill " + i.fillAmount.ToString("0.00", CultureInfo.InvariantCulture);
                case CanvasGroup g: return "CanvasGroup alpha " + g.alpha.ToString("0.##", CultureInfo.InvariantCulture) + (g.interactable ? "" : " (no input)");
                case ZenFulcrum.EmbeddedBrowser.Browser b: return "Browser \"" + b.Url + "\"";
                case RenderHeads.Media.AVProVideo.MediaPlayer m: return "MediaPlayer \"" + m.MediaPath + "\"";
                case DevionGames.UIWidgets.TooltipTrigger t: return "Tooltip \"" + t.tooltipTitle + "\" \"" + t.tooltip + "\"";
                case Camera cam: return At(cam);   // where the view looks from: scrolling zooms, dragging moves it
                case MonoBehaviour mb when mb.GetType().GetMethod("OnMouseUp", BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic) != null:
                    return At(mb);   // an object clicked with the mouse: where it stands on the map
                case Transform _: return null;
                case Behaviour b when !b.enabled: return b.GetType().Name + " (disabled)";
                default: return c.GetType().Assembly == typeof(Commands).Assembly || c.GetType().Assembly == typeof(EngineHost).Assembly ? null : c.GetType().Name;
            }
        }

        static string At(Component c)
        {
            var p = c.transform.position;
            return string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.##}, {2:0.##}, {3:0.##})", c.GetType().Name, p.x, p.y, p.z);
        }
    }
}
