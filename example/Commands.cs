/*
 * Turns one typed command into an action on the running app and reports what followed. Run splits
 * the line into a verb and the rest, hands the rest to the matching helper, lets the host run
 * frames until idle, then adds any error lines logged meanwhile and a printout of what the screen
 * shows. Object names resolve through Find over AllObjects, which walks the same
 * root-then-depth-first order Show prints in. Call finds a type and method by reflection and
 * invokes it on the first live component, filling extra parameters with pointer data or cached
 * reporting callbacks. The static inspect flag is set by each Show call and read by Describe.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Linq.Expressions;
using System.Reflection;
using System.Text;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Welridor.Avatar;

namespace Welridor.Example
{
    /// <summary>
    /// The typed commands: what a person does to the running app (a button's persistent listener,
    /// a tap, typing, a slider, keys), each followed by the frames until the app is idle and by
    /// what the screen then shows.
    /// </summary>
    public static class Commands
    {
        /// <summary>
        /// Returned as the whole result for an unknown verb: no frames run and no screen is printed
        /// then.
        /// </summary>
        public const string Help = "commands: call Type.Method [arg] | click <object>[#n] | type <object> <text> | " +
            "set <object> <value> | key <KeyCode> [down|up] | axis <name> <value> | touch [x,y,dx,dy ...] | " +
            "wait <seconds> | show [object] | quit";

        /// <summary>Runs one command line and returns the error lines it caused and the screen.</summary>
        public static string Run(string line)
        {
            line = line.Trim();
            // The verb is everything before the first space and rest keeps its inner spaces, so
            // "type Box hello world" gives verb "type" and rest "Box hello world".
            int space = line.IndexOf(' ');
            string verb = space < 0 ? line : line.Substring(0, space);
            string rest = space < 0 ? string.Empty : line.Substring(space + 1).Trim();
            var output = new StringBuilder();
            // Stays null unless the verb is show, so Show prints from every root.
            string under = null;
            // The log size before the command; only entries added after this count are scanned
            // below.
            int logged = Debug.Logged.Count;
            try
            {
                switch (verb)
                {
                    case "call": output.Append(Call(rest)); break;
                    // click only reaches active objects, while type and set may reach inactive
                    // ones.
                    case "click": Click(Find(rest, false)); break;
                    // type, set and axis split rest at its first space, so the object or axis name
                    // cannot hold a space but the value can ("Box hello world" types "hello
                    // world").
                    case "type": Find(Head(rest), true).GetComponent<InputField>().text = Tail(rest); break;
                    case "set": Set(Find(Head(rest), true), Tail(rest)); break;
                    case "key": Key(rest); break;
                    case "axis": Input.SetAxis(Head(rest), Number(Tail(rest))); break;
                    case "touch": Touch(rest); break;
                    case "wait": Host.Run(Number(rest)); break;
                    case "show": under = rest; break;
                    case "": break;
                    // Unknown verbs return here, before the idle wait, the log scan and the
                    // screen.
                    default: return Help;
                }
                // Runs only when the action did not throw; after an exception the log scan and the
                // screen still follow.
                Host.RunUntilIdle();
            }
            catch (Exception e)
            {
                // A failing command becomes one output line, so Run returns instead of throwing.
                output.AppendLine(Describe(e));
            }

            // Errors the app logged meanwhile (Unity shows them in the console).
            foreach (var entry in Debug.Logged.Skip(logged))
                if (entry.StartsWith("Error: ")) output.AppendLine(entry.Split('\n')[0].TrimEnd());

            // Show has its own try, so a bad "show" name still returns the earlier output together
            // with its own error line.
            try { output.Append(Show(under)); }
            catch (Exception e) { output.AppendLine(Describe(e)); }
            // TrimEnd drops the newline the last printed object leaves.
            return output.ToString().TrimEnd();
        }

        /// <summary>
        /// Head("a b c") is "a" and Tail("a b c") is "b c"; with no space Head is the whole string
        /// and Tail is empty.
        /// </summary>
        static string Head(string s) { int i = s.IndexOf(' '); return i < 0 ? s : s.Substring(0, i); }
        static string Tail(string s) { int i = s.IndexOf(' '); return i < 0 ? string.Empty : s.Substring(i + 1); }
        /// <summary>
        /// Invariant culture makes "1.5" parse the same on any device locale; bad text throws
        /// FormatException, which Run reports.
        /// </summary>
        static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }

        /// <summary>
        /// Unwraps the TargetInvocationException that method.Invoke wraps around a called method's
        /// exception, so the app's own exception type and message are shown.
        /// </summary>
        static string Describe(Exception e)
        {
            while (e is TargetInvocationException && e.InnerException != null) e = e.InnerException;
            // Where an app or engine exception came from; the start's own complaints need no place.
            var at = (e.StackTrace ?? string.Empty).Split('\n').FirstOrDefault()?.Trim();
            if (at != null && at.Contains("Welridor.Example.")) at = null;
            // A complaint thrown by this class reads, for example, "Exception: ArgumentException:
            // No active object Foo", with no location in parentheses.
            return "Exception: " + e.GetType().Name + ": " + e.Message + (string.IsNullOrEmpty(at) ? "" : " (" + at + ")");
        }

        // ---- call: a persistent listener or a context menu item, on the live component of that type

        static string Call(string rest)
        {
            // "call Screen.Open 3" gives target "Screen.Open" and arg "3"; everything after the
            // first space is one argument, spaces included.
            string target = Head(rest), arg = Tail(rest);
            // The last dot splits type from method, so a full name such as
            // "Welridor.Example.Commands.Show" gives type "Welridor.Example.Commands".
            int dot = target.LastIndexOf('.');
            if (dot < 0) throw new ArgumentException("call Type.Method [arg]");
            string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
            // At most one typed argument: a non-empty arg counts as one, whatever it contains.
            int args = arg.Length == 0 ? 0 : 1;

            var type = FindType(typeName);
            // Searches public and private, instance and static methods, including static ones
            // inherited. Sorting on "count differs" puts false first, so a method taking exactly
            // the typed arguments wins over one padded with optional or supplied parameters.
            var method = type.GetMethods(BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static | BindingFlags.FlattenHierarchy)
                .Where(m => m.Name == methodName && Fits(m, args))
                .OrderBy(m => m.GetParameters().Length != args)
                .FirstOrDefault() ?? throw new MissingMethodException(typeName + "." + methodName + " taking " + args + " argument(s)");

            object instance = null;
            if (!method.IsStatic)
            {
                // The first component of that type in show order, with active objects sorted
                // before inactive ones (false sorts first); an inactive one is used only when no
                // active one exists.
                instance = AllObjects().Select(t => t.GetComponent(type)).Where(c => c != null)
                    .OrderBy(c => !c.gameObject.activeInHierarchy).FirstOrDefault();
                if (instance == null) throw new InvalidOperationException("No live " + type.Name);
            }

            var parameters = method.GetParameters();
            var values = new object[parameters.Length];
            // The first args parameters take the typed text; later ones get event data or a
            // reporting callback when Supplied, else their declared default. For M(string s,
            // Action<int> cb) and "call T.M x", s is "x" and cb is the callback cached under ("T",
            // Action<int>).
            for (int i = 0; i < parameters.Length; i++)
                values[i] = i < args ? Convert(arg, parameters[i].ParameterType)
                    : Supplied(parameters[i].ParameterType) ? Supply(parameters[i].ParameterType, typeName) : parameters[i].DefaultValue;

            var result = method.Invoke(instance, values);
            // An IEnumerator returned by an instance method on a MonoBehaviour is started as a
            // coroutine on it, so it runs over the frames that follow; any other non-void result
            // prints as "= value".
            if (result is IEnumerator routine && instance is MonoBehaviour behaviour)
                behaviour.StartCoroutine(routine);
            else if (method.ReturnType != typeof(void))
                return "= " + (result ?? "null") + Environment.NewLine;
            return string.Empty;
        }

        /// <summary>
        /// A method fits when its parameter count equals args, or when it has more and every extra
        /// one is optional or Supplied. With no typed argument, M(string s) does not fit but
        /// M(string s = "") does.
        /// </summary>
        static bool Fits(MethodInfo m, int args)
        {
            var p = m.GetParameters();
            return p.Length == args || (p.Length > args && p.Skip(args).All(x => x.IsOptional || Supplied(x.ParameterType)));
        }

        // What the caller hands besides a typed argument: the event system's data at the pointer,
        // and a callback (what the calling screen would do with the result) that prints what it gets,
        // the same one each time for a type (so what one call subscribes, another can unsubscribe).
        static bool Supplied(Type t) { return typeof(Delegate).IsAssignableFrom(t) || typeof(BaseEventData).IsAssignableFrom(t); }

        /// <summary>
        /// Keyed by the type name as typed and the delegate type; the same key returns the same
        /// delegate instance, so a listener one call adds can be removed by a later call.
        /// </summary>
        static readonly Dictionary<(string, Type), Delegate> callbacks = new Dictionary<(string, Type), Delegate>();

        static object Supply(Type t, string label)
        {
            // Non-delegate supplied parameters get a PointerEventData at the current mouse
            // position.
            if (!typeof(Delegate).IsAssignableFrom(t)) return new PointerEventData(EventSystem.current) { position = Input.mousePosition };
            if (callbacks.TryGetValue((label, t), out var known)) return known;
            // Builds a lambda with the delegate's Invoke parameters that boxes each argument into
            // an object array and passes it to Report with the label; it is compiled once per key.
            var ps = t.GetMethod("Invoke").GetParameters().Select(p => Expression.Parameter(p.ParameterType)).ToArray();
            var report = Expression.Call(typeof(Commands).GetMethod(nameof(Report), BindingFlags.NonPublic | BindingFlags.Static), Expression.Constant(label),
                Expression.NewArrayInit(typeof(object), ps.Select(p => Expression.Convert(p, typeof(object)))));
            return callbacks[(label, t)] = Expression.Lambda(t, report, ps).Compile();
        }

        static void Report(string label, object[] values)
        {
            // Textures are described by their size and null values print as "null", for example
            // "Screen handed: picture 512x512, null".
            Debug.Log(label + " handed: " + string.Join(", ", values.Select(v => v is Texture t && t != null ? (object)("picture " + t.width + "x" + t.height) : v ?? "null")));
        }

        static Type FindType(string name)
        {
            // Distinct drops repeated assemblies, since several of these types may live in the
            // same one; only these assemblies are searched.
            var assemblies = new[] { typeof(AppManager).Assembly, typeof(TipsLoadingPanel).Assembly, typeof(GameObject).Assembly, typeof(Button).Assembly }.Distinct();
            // Matches the simple or full name; Component types sort first, then top-level before
            // nested types, so a name shared by several types prefers a top-level component.
            return assemblies.SelectMany(a => a.GetTypes())
                .Where(t => t.Name == name || t.FullName == name)
                .OrderBy(t => !typeof(Component).IsAssignableFrom(t)).ThenBy(t => t.IsNested)
                .FirstOrDefault() ?? throw new TypeLoadException("No type " + name);
        }

        /// <summary>
        /// The checks run in order, and the first one that applies decides the conversion.
        /// </summary>
        static object Convert(string arg, Type type)
        {
            if (type == typeof(string)) return arg;
            if (type.IsEnum) return Enum.Parse(type, arg, true);
            // Only "on", "1" or "true" in any case give true; every other text gives false.
            if (type == typeof(bool)) return arg == "on" || arg == "1" || arg.Equals("true", StringComparison.OrdinalIgnoreCase);
            // An unparsable colour falls through to ChangeType at the end.
            if (type == typeof(Color) && ColorUtility.TryParseHtmlString(arg, out var color)) return color;
            if (type == typeof(List<string>)) return arg.Split(',').ToList();
            // "120,300" becomes pointer data at that screen position, parsed through the Vector3
            // rule below.
            if (type == typeof(PointerEventData)) return new PointerEventData(EventSystem.current) { position = (Vector2)(Vector3)Convert(arg, typeof(Vector3)) };
            // "x,y" or "x,y,z" with z defaulting to 0; at least two numbers are needed.
            if (type == typeof(Vector3)) { var xy = arg.Split(',').Select(v => float.Parse(v, CultureInfo.InvariantCulture)).ToArray(); return new Vector3(xy[0], xy[1], xy.Length > 2 ? xy[2] : 0); }
            // Other types, such as int or float, go through ChangeType with invariant culture.
            return System.Convert.ChangeType(arg, type, CultureInfo.InvariantCulture);
        }

        // ---- click, type, set, key, touch

        static void Click(GameObject go)
        {
            // Uses the object's own Button, else the first active Button below it, so clicking a
            // panel presses its first visible button.
            var button = go.GetComponent<Button>() ?? go.GetComponentsInChildren<Button>().FirstOrDefault(b => b.gameObject.activeInHierarchy);
            if (button == null) throw new InvalidOperationException(go.name + " has no button");
            // Goes through Button's own pointer handling, so a button that is not interactable
            // ignores the click.
            button.OnPointerClick(new PointerEventData(EventSystem.current));
        }

        static void Set(GameObject go, string value)
        {
            // A slider takes priority when the object has both a slider and a toggle; a toggle
            // takes its value by the bool rules of Convert.
            var slider = go.GetComponent<Slider>();
            if (slider != null) { slider.value = Number(value); return; }
            var toggle = go.GetComponent<Toggle>();
            if (toggle == null) throw new InvalidOperationException(go.name + " is no slider or toggle");
            toggle.isOn = (bool)Convert(value, typeof(bool));
        }

        // "key K" presses and releases over one frame; "key K down" / "key K up" hold or release it.
        static void Key(string rest)
        {
            // Key names ignore case, so "key space" finds KeyCode.Space.
            var key = (KeyCode)Enum.Parse(typeof(KeyCode), Head(rest), true);
            string state = Tail(rest);
            // Any state but "up", including an empty one, presses the key.
            Input.SetKey(key, state != "up");
            if (state.Length > 0) return;
            // A bare "key K" keeps the key down for exactly one frame, then releases it before
            // Run's idle wait.
            Host.Frame();
            Input.SetKey(key, false);
        }

        // The fingers move for one frame, then rest where they are until the next touch line; the
        // mouse follows the first finger (Unity simulates the mouse with touches).
        static void Touch(string rest)
        {
            var touches = Touches(rest);
            Input.SetTouches(touches);
            // With no touches the mouse position stays where it was.
            if (touches.Length > 0) Input.mousePosition = touches[0].position;
            // No finger moved, including the empty line that lifts every finger: the new state
            // simply stays, with no extra frame.
            if (touches.All(t => t.deltaPosition == Vector2.zero)) return;
            Host.Frame();
            // After the one moving frame the same fingers stay at their positions as Stationary
            // with no delta, so they stop moving.
            Input.SetTouches(touches.Select(t => new Touch { fingerId = t.fingerId, position = t.position, phase = TouchPhase.Stationary }).ToArray());
        }

        // Each touch is "x,y,dx,dy" (position and this frame's movement); no touches lifts every finger.
        static Touch[] Touches(string rest)
        {
            // fingerId is the touch's place in the line, so listing fingers in the same order
            // keeps their ids across lines. "100,200,5,0" gives position (100,200) and delta
            // (5,0), Moved; "100,200" gives delta zero, Stationary. Fewer than two numbers throws.
            return rest.Split(' ', StringSplitOptions.RemoveEmptyEntries).Select((s, i) =>
            {
                var v = s.Split(',').Select(Number).ToArray();
                var delta = new Vector2(v.Length > 2 ? v[2] : 0, v.Length > 3 ? v[3] : 0);
                return new Touch
                {
                    fingerId = i,
                    position = new Vector2(v[0], v[1]),
                    deltaPosition = delta,
                    phase = delta == Vector2.zero ? TouchPhase.Stationary : TouchPhase.Moved,
                };
            }).ToArray();
        }

        // ---- finding objects

        // Every live object, in the order show prints them (each root, then its children depth first).
        static IEnumerable<Transform> AllObjects()
        {
            // Inactive objects are included; only roots are taken here and Tree then expands each
            // one.
            return UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null).SelectMany(Tree);
        }

        /// <summary>
        /// Depth first, each object before its children and children in sibling order.
        /// </summary>
        static IEnumerable<Transform> Tree(Transform t)
        {
            yield return t;
            foreach (Transform child in t)
                foreach (var x in Tree(child)) yield return x;
        }

        /// <summary>
        /// "name", "name#n" (the n-th, from 1) or "a/b/name" (a and b are ancestors, in order, not
        /// necessarily direct). A name also matches its clones ("Tile" finds "Tile(Clone)"). Active
        /// objects come first; inactive ones only when allowed and no active one matches.
        /// </summary>
        public static GameObject Find(string spec, bool allowInactive)
        {
            // "#n" counts only when the hash is not first and the rest parses: "Tile#2" gives
            // "Tile" and n 2, while "#2" or "Tile#x" keep the whole spec with n 1. The else resets
            // n because a failed TryParse leaves it 0.
            int n = 1, hash = spec.LastIndexOf('#');
            if (hash > 0 && int.TryParse(spec.Substring(hash + 1), out n)) spec = spec.Substring(0, hash);
            else n = 1;
            var parts = spec.Split('/');
            var found = AllObjects().Where(t => Matches(t, parts)).Select(t => t.gameObject).ToList();
            var active = found.Where(g => g.activeInHierarchy).ToList();
            // Inactive objects are considered only when allowed and no active one matches; n then
            // counts within the chosen list.
            var pick = active.Count > 0 || !allowInactive ? active : found;
            if (pick.Count < n) throw new ArgumentException("No " + (allowInactive ? "" : "active ") + "object " + spec + (n > 1 ? "#" + n : ""));
            return pick[n - 1];
        }

        static bool Matches(Transform t, string[] parts)
        {
            // The last part must name the object itself; the remaining parts are then matched
            // against its ancestors right to left, skipping ancestors that do not match.
            // "Menu/Cart" finds Canvas/Menu/Cart and also Canvas/Menu/Box/Cart.
            if (!Named(t, parts[parts.Length - 1])) return false;
            int i = parts.Length - 2;
            for (var p = t.parent; p != null && i >= 0; p = p.parent)
                if (Named(p, parts[i])) i--;
            return i < 0;
        }

        /// <summary>
        /// "Tile" matches "Tile" and "Tile(Clone)", but not "Tile (1)".
        /// </summary>
        static bool Named(Transform t, string name) { return t.name == name || t.name == name + "(Clone)"; }

        // ---- show

        /// <summary>
        /// The active objects (under the given one) that show something, with their ancestors,
        /// indented by depth: texts, inputs, buttons, images, sliders, toggles and what an avatar wears.
        /// </summary>
        public static string Show(string under = null)
        {
            var sb = new StringBuilder();
            // Component states are listed only for "show <object>"; the flag holds until the next
            // Show call.
            inspect = !string.IsNullOrEmpty(under);
            // With a name, only that object's subtree is printed; if it is inactive, nothing is
            // printed.
            var tops = string.IsNullOrEmpty(under) ? UnityEngine.Object.FindObjectsOfType<Transform>(true).Where(t => t.parent == null) : new[] { Find(under, true).transform };
            foreach (var t in tops) Print(t, 0, sb);
            return sb.ToString();
        }

        static void Print(Transform t, int depth, StringBuilder sb)
        {
            // An inactive object hides its whole subtree.
            if (!t.gameObject.activeInHierarchy) return;
            var below = new StringBuilder();
            // Children print into their own buffer first, so an object appears only when it or
            // something below it shows something, and then above its children.
            foreach (Transform child in t) Print(child, depth + 1, below);
            var own = Describe(t.gameObject);
            if (own.Length == 0 && below.Length == 0) return;
            // Two spaces of indent per level of depth.
            sb.Append(' ', depth * 2).Append(t.name).Append(own).AppendLine().Append(below);
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            var text = go.GetComponent<Text>();
            // Line breaks in a text become " / ", so each object stays on one printed line.
            if (text != null && text.enabled && text.text.Length > 0) sb.Append(" \"" + text.text.Replace("\n", " / ").Replace("\r", "") + "\"");
            var input = go.GetComponent<InputField>();
            if (input != null) sb.Append(" [input \"" + input.text + "\"]");
            var button = go.GetComponent<Button>();
            if (button != null) sb.Append(button.interactable ? " [button]" : " [button, off]");
            var image = go.GetComponent<Image>();
            // An image on a button is not printed; the button stands for it.
            if (image != null && image.enabled && button == null) sb.Append(image.sprite != null ? " [image]" : " [blank image]");
            var raw = go.GetComponent<RawImage>();
            if (raw != null && raw.enabled) sb.Append(raw.texture != null ? " [picture " + raw.texture.width + "x" + raw.texture.height + "]" : " [blank picture]");
            var slider = go.GetComponent<Slider>();
            if (slider != null) sb.Append(" [slider " + slider.value.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            var toggle = go.GetComponent<Toggle>();
            if (toggle != null) sb.Append(toggle.isOn ? " [toggle on]" : " [toggle off]");
            var dresser = go.GetComponent<AvatarDresser>();
            if (dresser != null)
                sb.Append(" wears: " + (dresser.Worn.Count == 0 ? "nothing" : string.Join(", ", dresser.Worn
                    .Where(w => w.Value.gameObjects.Any(x => x != null))
                    .Select(w => w.Key + "=" + (w.Value.id ?? "null") + (w.Value.genId != null && w.Value.genId != w.Value.id ? " (" + w.Value.genId + ")" : "")))));
            // Scenery at the scene's root (the backdrop): its mesh and height.
            var mesh = go.GetComponent<MeshFilter>();
            // Only root objects show their mesh, so meshes inside avatars and garments stay
            // unprinted.
            if (mesh != null && go.transform.parent == null)
                sb.Append(" [mesh " + mesh.sharedMesh?.name + " at height " + go.transform.position.y.ToString("0.##", CultureInfo.InvariantCulture) + "]");
            if (inspect)
                foreach (var c in go.GetComponents<Component>())
                    if (State(c) is string state) sb.Append(" [" + state + "]");
            return sb.ToString();
        }

        // "show <object>" also tells what the view and sound parts under it are doing.
        static bool inspect;

        /// <summary>
        /// Each component gives at most one state; the first matching case wins, and components
        /// with no case add nothing.
        /// </summary>
        static string State(Component c)
        {
            string on(Behaviour b, string what) => b.enabled ? what : what + " off";
            switch (c)
            {
                // Position with two decimals and rotation as whole degrees.
                case Camera cam: return cam.enabled ? "camera at " + cam.transform.position.ToString("0.00") + ", turned " + cam.transform.eulerAngles.ToString("0") : "camera off";
                case UnityEngine.Animator a:
                    var info = a.GetCurrentAnimatorStateInfo(0);
                    // The clip whose name matches the current state of layer 0; "nothing" when no
                    // clip name matches.
                    var clip = a.runtimeAnimatorController?.animationClips.FirstOrDefault(x => info.IsName(x.name));
                    return "animator " + a.runtimeAnimatorController?.name + " playing " + (clip?.name ?? "nothing") + (a.GetBool("isHeeled") ? ", heeled" : "");
                case Renderer r: return "materials " + string.Join(", ", r.sharedMaterials.Select(m => m == null ? "none" : m.name + " " + ColorUtility.ToHtmlStringRGB(m.color)));
                // Images are listed only when tinted away from white.
                case Image image when image.color != Color.white: return "tint " + ColorUtility.ToHtmlStringRGB(image.color);
                // Only worn entries whose colour has some alpha are listed, each with its RGB hex.
                case AvatarDresser d when d.Worn.Values.Any(w => w.color.a > 0):
                    return string.Join(", ", d.Worn.Where(w => w.Value.color.a > 0).Select(w => w.Key + " colour " + ColorUtility.ToHtmlStringRGB(w.Value.color)));
                case AudioSource s: return "sound " + (s.isPlaying ? "playing " + s.clip.name : "stopped") + ", volume " + s.volume.ToString("0.##", CultureInfo.InvariantCulture) + (s.LastOneShot != null ? ", last " + s.LastOneShot.name : "");
                // A canvas that overrides sorting is reported with its order; "off" is appended to
                // any disabled behaviour.
                case Canvas canvas: return on(canvas, canvas.overrideSorting ? "canvas in front, order " + canvas.sortingOrder : "canvas");
                case Light light: return on(light, "light");
                case GraphicRaycaster raycaster: return on(raycaster, "raycaster");
                case ScrollRect scroll: return on(scroll, "scroll view");
                default: return null;
            }
        }
    }
}
