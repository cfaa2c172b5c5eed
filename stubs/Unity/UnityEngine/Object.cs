// Stand-in for UnityEngine.Object: names, Destroy (end of frame), Instantiate (deep clone of a
// GameObject tree with its components; references inside the clone point into the clone), lookups,
// and Unity's "destroyed object equals null" rule. Part of the Unity stand-in (stubs/Unity).
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public class Object
    {
        internal bool destroyed;
        string _name;
        static int nextId = 1;
        readonly int instanceId = nextId++;

        public virtual string name { get => _name ?? ""; set => _name = value; }
        public HideFlags hideFlags { get; set; }
        public int GetInstanceID() => instanceId;
        public override string ToString() => name + " (" + GetType().Name + ")";
        public override bool Equals(object other) => ReferenceEquals(this, other) || (other == null && destroyed);
        public override int GetHashCode() => instanceId;

        static bool IsNull(Object o) => ReferenceEquals(o, null) || o.destroyed;
        public static bool operator ==(Object a, Object b)
        {
            if (IsNull(a) && IsNull(b)) return true;
            return ReferenceEquals(a, b);
        }
        public static bool operator !=(Object a, Object b) => !(a == b);
        public static implicit operator bool(Object o) => !IsNull(o);

        public static void Destroy(Object obj) => Destroy(obj, 0f);
        public static void Destroy(Object obj, float t)
        {
            if (IsNull(obj)) return;
            EngineHost.ScheduleDestroy(obj, t);
        }
        public static void DestroyImmediate(Object obj) => DestroyImmediate(obj, false);
        public static void DestroyImmediate(Object obj, bool allowDestroyingAssets)
        {
            if (IsNull(obj)) return;
            EngineHost.DestroyNow(obj);
        }
        public static void DontDestroyOnLoad(Object target)
        {
            GameObject go = target as GameObject ?? (target as Component)?.gameObject;
            if (go != null && go.transform.parent == null) go.dontDestroy = true;
        }

        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));
        public static T FindObjectOfType<T>(bool includeInactive) where T : Object => FindObjectsOfType<T>(includeInactive).FirstOrDefault();
        public static Object FindObjectOfType(Type type) => FindObjectsOfType(type).FirstOrDefault();
        public static T[] FindObjectsOfType<T>() where T : Object => FindObjectsOfType<T>(false);
        public static T[] FindObjectsOfType<T>(bool includeInactive) where T : Object
            => EngineHost.AllObjects(includeInactive).SelectMany(g => g.components).OfType<T>()
                .Concat(EngineHost.AllObjects(includeInactive).OfType<T>()).Distinct().ToArray();
        public static Object[] FindObjectsOfType(Type type)
            => EngineHost.AllObjects(false).Cast<Object>().Concat(EngineHost.AllObjects(false).SelectMany(g => g.components))
                .Where(type.IsInstanceOfType).ToArray();

        public static T Instantiate<T>(T original) where T : Object => (T)Clone(original, null, false);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => (T)Clone(original, parent, false);
        public static T Instantiate<T>(T original, Transform parent, bool worldPositionStays) where T : Object => (T)Clone(original, parent, worldPositionStays);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object
        {
            var o = (T)Clone(original, null, false);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object
        {
            var o = (T)Clone(original, parent, false);
            Transform t = (o as GameObject)?.transform ?? (o as Component)?.transform;
            if (t != null) { t.position = position; t.rotation = rotation; }
            return o;
        }
        public static Object Instantiate(Object original) => Clone(original, null, false);
        public static Object Instantiate(Object original, Transform parent) => Clone(original, parent, false);

        static Object Clone(Object original, Transform parent, bool worldPositionStays)
        {
            if (IsNull(original)) throw new ArgumentException("The Object you want to instantiate is null.");
            GameObject srcGo = original as GameObject ?? (original as Component)?.gameObject;
            if (srcGo == null)
            {
                var copy = (Object)original.MemberwiseClone();
                copy.destroyed = false;
                copy.name = original.name + "(Clone)";
                return copy;
            }
            var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
            GameObject clone = CloneTree(srcGo, map);
            clone.name = srcGo.name + "(Clone)";
            foreach (var pair in map.ToList())
                if (pair.Value is Component c) RemapFields(c, map);
            EngineHost.OnCloned(clone, parent);
            if (original is Component oc) return (Object)map[oc];
            return clone;
        }

        static GameObject CloneTree(GameObject src, Dictionary<object, object> map)
        {
            var go = GameObject.CreateBlank(src.name, src.transform is RectTransform);   // the same kind of Transform, so map[src.transform] stays the clone's
            go.activeSelfField = src.activeSelf;
            go.tag = src.tag;
            go.layer = src.layer;
            map[src] = go;
            map[src.transform] = go.transform;
            go.transform.CopyFrom(src.transform);
            foreach (var c in src.components)
            {
                if (c is Transform) continue;
                var cc = (Component)c.MemberwiseClone();
                cc.destroyed = false;
                cc.gameObjectField = go;
                cc.ResetRuntimeState();
                go.components.Add(cc);
                map[c] = cc;
            }
            foreach (Transform child in src.transform.children.ToList())
            {
                var cg = CloneTree(child.gameObject, map);
                cg.transform.SetParentRaw(go.transform);
            }
            return go;
        }

        static void RemapFields(Component c, Dictionary<object, object> map)
        {
            for (Type t = c.GetType(); t != null && t != typeof(Component); t = t.BaseType)
            {
                foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly && f.FieldType.IsValueType) continue;
                    object v = f.GetValue(c);
                    if (v == null) continue;
                    if (v is Object && map.TryGetValue(v, out var nv)) f.SetValue(c, nv);
                    else if (v is Array arr && typeof(Object).IsAssignableFrom(f.FieldType.GetElementType()))
                    {
                        var na = (Array)arr.Clone();
                        for (int i = 0; i < na.Length; i++)
                            if (na.GetValue(i) is object e && map.TryGetValue(e, out var ne)) na.SetValue(ne, i);
                        f.SetValue(c, na);
                    }
                    else if (v is System.Collections.IList list && f.FieldType.IsGenericType && list.GetType().GetGenericArguments().Length == 1
                             && typeof(Object).IsAssignableFrom(list.GetType().GetGenericArguments()[0]))
                    {
                        var nl = (System.Collections.IList)Activator.CreateInstance(list.GetType());
                        foreach (var e in list) nl.Add(e != null && map.TryGetValue(e, out var ne) ? ne : e);
                        f.SetValue(c, nl);
                    }
                }
            }
        }
    }

    [Flags]
    public enum HideFlags { None = 0, HideInHierarchy = 1, HideInInspector = 2, DontSaveInEditor = 4, NotEditable = 8, DontSaveInBuild = 16, DontUnloadUnusedAsset = 32, DontSave = 52, HideAndDontSave = 61 }
}
