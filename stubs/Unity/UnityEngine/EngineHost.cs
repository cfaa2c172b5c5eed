// The host side of the Unity stand-in: the live objects, the frame loop (Start, Update, coroutines,
// LateUpdate, end of frame, destroys, scene loads), the life-cycle messages and the scene stand-in
// switch. The Player and the tests drive it; the game's code never calls it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        internal class Invocation { public string method; public float due; public float repeat; }

        static readonly List<GameObject> all = new List<GameObject>();
        static readonly List<(Object obj, float due)> destroyQueue = new List<(Object, float)>();
        static readonly List<MonoBehaviour> startQueue = new List<MonoBehaviour>();
        static readonly List<Coroutine> endOfFrame = new List<Coroutine>();
        static List<Component> building;
        static string pendingScene;
        internal static Scene ActiveSceneValue = new Scene("", 0);

        /// <summary>When true, what the code looks up on an object exists blank on first look-up (see DESIGN).</summary>
        public static bool SceneStandIn = true;
        /// <summary>Builds the named scene's objects; set by the host (the Player or a test).</summary>
        public static Action<string> SceneBuilder;
        /// <summary>Raised when Application.Quit ends the program.</summary>
        public static event Action Quitting;
        public static bool HasQuit { get; internal set; }
        public static int SceneBuildIndex(string name) => SceneIndexes.TryGetValue(name, out var i) ? i : -1;
        public static readonly Dictionary<string, int> SceneIndexes = new Dictionary<string, int>();

        internal static void Register(GameObject go) { if (!all.Contains(go)) all.Add(go); }
        internal static IEnumerable<GameObject> AllObjects(bool includeInactive)
            => all.Where(g => !g.destroyed && (includeInactive || g.activeInHierarchy)).ToList();
        internal static IEnumerable<GameObject> Roots() => all.Where(g => !g.destroyed && g.transform.parent == null).ToList();
        internal static int RootIndex(GameObject go) => Roots().ToList().IndexOf(go);
        public static GameObject[] RootObjects() => Roots().ToArray();

        internal static bool CanCreateBlank(Type t)
            => SceneStandIn && t != null && typeof(Component).IsAssignableFrom(t) && !t.IsAbstract && !t.IsInterface && !t.ContainsGenericParameters
               && t.GetConstructor(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null) != null;

        internal static Transform CreateBlankChild(Transform parent, string name)
        {
            var go = GameObject.CreateBlank(name, parent is RectTransform);
            go.sceneField = parent.gameObject.scene;
            go.transform.SetParentRaw(parent);
            Register(go);
            return go.transform;
        }

        internal static void OnCloned(GameObject clone, Transform parent)
        {
            foreach (var g in Walk(clone)) { Register(g); g.sceneField = ActiveSceneValue; }
            if (parent != null) clone.transform.SetParentRaw(parent);
            var outer = building;
            var fill = building = new List<Component>(Walk(clone).SelectMany(g => g.components));
            try { for (int i = 0; i < fill.Count; i++) FillReferences(fill[i]); }
            finally { building = outer; }
            if (outer != null) { outer.AddRange(fill); return; }
            foreach (var g in Walk(clone))
                foreach (var c in g.components.ToList()) ComponentAdded(c);
        }

        static IEnumerable<GameObject> Walk(GameObject g)
        {
            yield return g;
            foreach (Transform c in g.transform.children.ToList()) foreach (var x in Walk(c.gameObject)) yield return x;
        }

        /// <summary>
        /// The scene stand-in: serialized fields a scene or prefab would have set and that are null are
        /// filled. A game component type is the scene's object of that type if there is one; any other
        /// object reference is a blank child named after the field; art is a blank placeholder; strings,
        /// lists, arrays and [Serializable] classes are empty, as Unity deserializes them.
        /// </summary>
        internal static void FillReferences(Component c)
        {
            // Unity leaves an unset reference to a component, GameObject or asset null; while
            // SceneStandIn is on, such a field gets a scene object or a blank one here, so code
            // that would throw NullReferenceException in Unity runs on.
            if (!SceneStandIn || c.destroyed || c.GetType().Assembly == typeof(EngineHost).Assembly) return;
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(EngineHost).Assembly; t = t.BaseType)
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized || (!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null)) continue;
                    if (f.GetValue(c) is object v && !(v is Object o && o.destroyed)) continue;
                    var value = BlankValue(c, f.Name, f.FieldType);
                    if (value != null) f.SetValue(c, value);
                }
        }

        /// <summary>The nearest descendant with this name (a scene names an object after the field that holds it).</summary>
        static Transform Named(Transform root, string name)
        {
            var queue = new Queue<Transform>(root.children);
            while (queue.Count > 0)
            {
                var t = queue.Dequeue();
                if (t.name == name) return t;
                foreach (var c in t.children) queue.Enqueue(c);
            }
            return null;
        }

        static object BlankValue(Component owner, string name, Type type)
        {
            if (type == typeof(string)) return "";
            if (type.IsArray) return Array.CreateInstance(type.GetElementType(), 0);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Activator.CreateInstance(type);
            var named = Named(owner.transform, name);
            if (type == typeof(GameObject)) return (named ?? CreateBlankChild(owner.transform, name)).gameObject;
            if (typeof(Transform).IsAssignableFrom(type))
            {
                var child = named ?? CreateBlankChild(owner.transform, name);
                if (type == typeof(RectTransform) && !(child is RectTransform)) { child.ConvertToRect(); child = child.gameObject.transform; }
                return child;
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                if (!CanCreateBlank(type)) return null;
                if (type.Assembly != typeof(EngineHost).Assembly)
                {
                    var existing = AllObjects(true).Where(g => g.scene == owner.gameObject.scene)
                        .SelectMany(g => g.components).FirstOrDefault(x => x != owner && !x.destroyed && type.IsInstanceOfType(x));
                    if (existing != null) return existing;
                }
                if (named != null) return named.gameObject.GetComponentStrict(type) ?? named.gameObject.AddComponent(type, true);
                return CreateBlankChild(owner.transform, name).gameObject.AddComponent(type, true);
            }
            if (type == typeof(TextAsset) || type.IsAbstract) return null;
            if (typeof(Object).IsAssignableFrom(type))
            {
                var art = (Object)Activator.CreateInstance(type, true);
                art.name = name;
                return art;
            }
            if (type.IsClass && type.IsDefined(typeof(SerializableAttribute), false) && type.GetConstructor(Type.EmptyTypes) != null && !typeof(Delegate).IsAssignableFrom(type))
                return JsonUtility.FromJson("{}", type); // its own lists and classes empty too, as Unity deserializes it
            return null;
        }

        internal static void ComponentAdded(Component c, bool blank = false)
        {
            if (building != null) { building.Add(c); return; }
            if (blank) FillReferences(c);
            if (c is MonoBehaviour mb && c.gameObject.activeInHierarchy) Wake(mb);
        }

        static void Wake(MonoBehaviour mb)
        {
            if (mb.destroyed) return;
            if (!mb.awoken)
            {
                mb.awoken = true;
                Send(mb, "Awake");
            }
            if (mb.enabledField && !mb.destroyed && mb.gameObject.activeInHierarchy)
            {
                Send(mb, "OnEnable");
                QueueStart(mb);
            }
        }

        static void QueueStart(MonoBehaviour mb)
        {
            if (!mb.started && !mb.startQueued) { mb.startQueued = true; startQueue.Add(mb); }
        }

        internal static void ActivationChanged(GameObject go, bool active)
        {
            if (building != null) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList())
            {
                if (active)
                {
                    if (!mb.awoken) Wake(mb);
                    else if (mb.enabledField) { Send(mb, "OnEnable"); QueueStart(mb); }
                }
                else if (mb.awoken && mb.enabledField)
                {
                    foreach (var co in mb.coroutines.ToList()) co.Stop();
                    Send(mb, "OnDisable");
                }
            }
            foreach (Transform child in go.transform.children.ToList())
                if (child.gameObject.activeSelf) ActivationChanged(child.gameObject, active);
        }

        internal static void EnabledChanged(Behaviour b, bool enabled)
        {
            if (!(b is MonoBehaviour mb) || building != null) return;
            if (enabled) { if (!mb.awoken) Wake(mb); else { Send(mb, "OnEnable"); QueueStart(mb); } }
            else if (mb.awoken) Send(mb, "OnDisable");
        }

        /// <summary>Builds a scene: objects made inside <paramref name="build"/> wake (Awake, OnEnable) after it returns.</summary>
        public static void BuildScene(string name, Action build)
        {
            ActiveSceneValue = new Scene(name, SceneBuildIndex(name));
            building = new List<Component>();
            var list = building;
            try
            {
                build();
                for (int i = 0; i < list.Count; i++) FillReferences(list[i]);
            }
            finally { building = null; }
            foreach (var c in list.OfType<MonoBehaviour>())
                if (c.gameObject.activeInHierarchy && !c.awoken) Wake(c);
            SceneManagement.SceneManager.RaiseLoaded(ActiveSceneValue);
        }

        internal static void RequestSceneLoad(string name) => pendingScene = name;

        internal static void ScheduleDestroy(Object obj, float t) => destroyQueue.Add((obj, Time.time + t));

        internal static void DestroyNow(Object obj)
        {
            if (obj.destroyed) return;
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform.children.ToList()) DestroyNow(child.gameObject);
                foreach (var c in go.components.ToList()) DestroyComponent(c, go.activeInHierarchy);
                go.destroyed = true;
                go.transform.destroyed = true;
                go.transform.parentField?.children.Remove(go.transform);
                all.Remove(go);
            }
            else if (obj is Transform tr) DestroyNow(tr.gameObject);
            else if (obj is Component c)
            {
                DestroyComponent(c, c.gameObject != null && c.gameObject.activeInHierarchy);
                c.gameObject?.components.Remove(c);
            }
            else obj.destroyed = true;
        }

        static void DestroyComponent(Component c, bool active)
        {
            if (c.destroyed) return;
            if (c is MonoBehaviour mb)
            {
                foreach (var co in mb.coroutines.ToList()) co.Stop();
                mb.invocations.Clear();
                if (mb.awoken && active && mb.enabledField) Send(mb, "OnDisable");
                if (mb.awoken) Send(mb, "OnDestroy");
            }
            c.destroyed = true;
        }

        /// <summary>Runs one frame of <paramref name="deltaTime"/> seconds of real time.</summary>
        public static void Frame(float deltaTime)
        {
            Time.Advance(deltaTime);
            var starts = startQueue.ToList();
            startQueue.Clear();
            foreach (var mb in starts)
            {
                mb.startQueued = false;
                if (mb.destroyed || mb.started || !mb.isActiveAndEnabled) continue;
                mb.started = true;
                var r = Send(mb, "Start");
                if (r is IEnumerator e && mb.gameObject.activeInHierarchy) mb.StartCoroutine(e);
            }
            SendMouseEvents();
            // No FixedUpdate is ever sent by this loop, unlike Unity, which calls it on a fixed
            // timestep before Update.
            var behaviours = AllObjects(false).SelectMany(g => g.components).OfType<MonoBehaviour>().Where(m => m.started && m.enabledField).ToList();
            foreach (var mb in behaviours) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "Update");
            foreach (var mb in AllObjects(true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList())
            {
                foreach (var inv in mb.invocations.ToList())
                {
                    if (inv.due > Time.time || mb.destroyed) continue;
                    if (inv.repeat < 0) mb.invocations.Remove(inv); else inv.due += Math.Max(inv.repeat, 0.0001f);
                    Send(mb, inv.method);
                }
                foreach (var co in mb.coroutines.ToList()) if (!co.done && !(co.waiting is WaitForEndOfFrame)) Step(co);
            }
            foreach (var mb in behaviours) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, "LateUpdate");
            var eof = endOfFrame.ToList();
            endOfFrame.Clear();
            foreach (var co in eof) if (!co.done) { co.waiting = null; Step(co); }
            // Delayed destroys happen only after end-of-frame coroutines have resumed; in Unity
            // they are done before rendering, so they are already gone when WaitForEndOfFrame
            // returns.
            foreach (var d in destroyQueue.Where(d => d.due <= Time.time).ToList()) { destroyQueue.Remove(d); DestroyNow(d.obj); }
            Input.EndFrame();
            if (pendingScene != null)
            {
                var scene = pendingScene;
                pendingScene = null;
                foreach (var root in Roots().Where(r => !r.dontDestroy).ToList()) DestroyNow(root);
                if (SceneBuilder == null) throw new InvalidOperationException("No host builds scene " + scene);
                BuildScene(scene, () => SceneBuilder(scene));
            }
        }

        static GameObject mouseOver, mouseDownOn;

        /// <summary>Unity's mouse messages, before Update: Enter/Exit as the object under the pointer
        /// (Input.SetMouseOver) changes, Down on it with the left button, Up to the object the button went down on.</summary>
        static void SendMouseEvents()
        {
            // OnMouseOver and OnMouseDrag are never sent, unlike Unity, which sends them each
            // frame while the pointer stays over the object or the button stays held on it; Unity
            // also needs a collider, while here only Input.MouseOver decides.
            var over = Input.MouseOver != null && !Input.MouseOver.destroyed && Input.MouseOver.activeInHierarchy ? Input.MouseOver : null;
            if (over != mouseOver) { SendMouse(mouseOver, "OnMouseExit"); mouseOver = over; SendMouse(over, "OnMouseEnter"); }
            if (Input.GetMouseButtonDown(0) && over != null) { mouseDownOn = over; SendMouse(over, "OnMouseDown"); }
            if (Input.GetMouseButtonUp(0) && mouseDownOn != null)
            {
                var down = mouseDownOn;
                mouseDownOn = null;
                SendMouse(down, "OnMouseUp");
                if (down == over) SendMouse(down, "OnMouseUpAsButton");
            }
        }

        static void SendMouse(GameObject go, string message)
        {
            if (go == null || go.destroyed) return;
            foreach (var mb in go.components.OfType<MonoBehaviour>().ToList()) if (!mb.destroyed && mb.isActiveAndEnabled) Send(mb, message);
        }

        /// <summary>Advances a coroutine if what it waits for is over.</summary>
        internal static void Step(Coroutine co)
        {
            if (co.done) return;
            if (!Ready(co)) return;
            co.waiting = null;
            while (co.stack.Count > 0)
            {
                var top = co.stack.Peek();
                bool moved;
                try { moved = top.MoveNext(); }
                catch (Exception ex) { Debug.LogException(ex); co.Stop(); return; }
                if (co.done) return;
                if (!moved) { co.stack.Pop(); continue; }
                var y = top.Current;
                if (y is IEnumerator nested && !(y is CustomYieldInstruction)) { co.stack.Push(nested); continue; }
                co.waiting = y;
                if (y is WaitForSeconds w) co.waitUntil = Time.time + w.seconds;
                if (y is WaitForEndOfFrame) endOfFrame.Add(co);
                return;
            }
            co.done = true;
            co.owner?.coroutines.Remove(co);
        }

        static bool Ready(Coroutine co)
        {
            switch (co.waiting)
            {
                case null: return true;
                case WaitForSeconds _: return Time.time >= co.waitUntil;
                case Coroutine other: return other.done;
                case CustomYieldInstruction cy: return !cy.keepWaiting;
                case AsyncOperation op: return op.isDone;
                default: return true;
            }
        }

        internal static MethodInfo FindMethod(Type t, string name)
        {
            for (; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                var m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .Where(x => x.Name == name).OrderBy(x => x.GetParameters().Length).FirstOrDefault();
                if (m != null) return m;
            }
            return null;
        }

        static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();

        internal static object Send(MonoBehaviour mb, string message)
        {
            var key = (mb.GetType(), message);
            if (!cache.TryGetValue(key, out var m)) cache[key] = m = FindMethod(mb.GetType(), message);
            if (m == null) return null;
            try { return m.Invoke(mb, m.GetParameters().Length == 0 ? null : new object[m.GetParameters().Length]); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); return null; }
        }

        internal static void Invoke(Component c, string methodName, object value)
        {
            var m = FindMethod(c.GetType(), methodName);
            if (m == null) return;
            try { m.Invoke(c, m.GetParameters().Length == 0 ? null : new[] { value }); }
            catch (TargetInvocationException ex) { Debug.LogException(ex.InnerException ?? ex); }
        }

        internal static void Quit()
        {
            foreach (var mb in AllObjects(true).SelectMany(g => g.components).OfType<MonoBehaviour>().ToList()) Send(mb, "OnApplicationQuit");
            HasQuit = true;
            Quitting?.Invoke();
        }

        /// <summary>Forgets every object and pending work (tests start each case from nothing).</summary>
        public static void Reset()
        {
            foreach (var go in all) { go.destroyed = true; foreach (var c in go.components) c.destroyed = true; }
            Application.ResetEvents();
            all.Clear(); destroyQueue.Clear(); startQueue.Clear(); endOfFrame.Clear();
            pendingScene = null; building = null; HasQuit = false; SceneBuilder = null;
            mouseOver = mouseDownOn = null; Input.MouseOver = null;
            Time.ResetClock();
        }
    }
}
