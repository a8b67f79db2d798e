// Stand-in for the game engine's player loop, written for this project. The host (the start in example/,
// the tests) calls RunFrame for each frame of 1/60 s and Reset between games; the rest is the engine's rules:
// Awake on first activation, OnEnable/OnDisable, Start before the first Update, trigger contacts,
// Invoke, coroutines and delayed Destroy, all following Time.timeScale.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
    public static class EngineHost
    {
        public const float FrameTime = 1f / 60f;
        /// <summary>Errors the engine logged (exceptions in scripts, failed Invoke or SendMessage).</summary>
        public static readonly List<string> Errors = new List<string>();

        internal static readonly List<GameObject> objects = new List<GameObject>();
        internal static readonly List<Pending> invokes = new List<Pending>();
        static readonly List<Coroutine> coroutines = new List<Coroutine>();
        static readonly List<(Object target, float time)> destroys = new List<(Object, float)>();
        static HashSet<(int, int)> contacts = new HashSet<(int, int)>();
        static readonly Dictionary<(Type, string, int), MethodInfo> methods = new Dictionary<(Type, string, int), MethodInfo>();

        internal class Pending
        {
            internal readonly MonoBehaviour owner;
            internal readonly string method;
            internal readonly float time;

            internal Pending(MonoBehaviour owner, string method, float time)
            {
                this.owner = owner;
                this.method = method;
                this.time = time;
            }
        }

        public static void RunFrame()
        {
            Time.Advance();
            foreach (Behaviour b in Live()) if (!b.started && b.live && !b.destroyed)
            {
                b.started = true;
                Call(b, "Start", null, false);
            }
            if (Time.deltaTime > 0)
            {
                // FixedUpdate and the trigger check run exactly once in every frame where time
                // passes, whereas the engine runs FixedUpdate once per fixed timestep, which can
                // be zero or several times in one frame.
                ForEachLive("FixedUpdate");
                Triggers();
            }
            ForEachLive("Update");
            foreach (Pending p in invokes.Where(p => p.time <= Time.time).ToList())
            {
                invokes.Remove(p);
                if (!p.owner.destroyed) Invoke(p);
            }
            // A coroutine that yields anything other than null, WaitForSeconds or
            // WaitForEndOfFrame matches neither resume test and is never stepped again, whereas
            // the engine also waits on nested coroutines and its other yield instructions.
            Resume(c => c.frame < Time.frameCount && (c.wait == null || (c.wait is WaitForSeconds && c.until <= Time.time)));
            GUI.drawnLabels.Clear();
            // OnGUI is called once per frame here, whereas the engine calls it once for each GUI
            // event, which is several times per frame.
            ForEachLive("OnGUI");
            Resume(c => c.wait is WaitForEndOfFrame);
            foreach (var d in destroys.Where(d => d.time <= Time.time).ToList())
            {
                destroys.Remove(d);
                DestroyNow(d.target);
            }
        }

        public static void Reset()
        {
            foreach (GameObject o in objects.ToList()) MarkDestroyed(o);
            invokes.Clear();
            coroutines.Clear();
            destroys.Clear();
            contacts.Clear();
            Errors.Clear();
            Resources.prefabs.Clear();
            Time.Reset();
        }

        static List<Behaviour> Live() => SceneComponents<Behaviour>(false).Where(b => b.live).ToList();

        static void ForEachLive(string message)
        {
            foreach (Behaviour b in Live()) if (b.live && b.started && !b.destroyed) Call(b, message, null, false);
        }

        internal static IEnumerable<T> SceneComponents<T>(bool includeInactive) where T : class
        {
            foreach (GameObject o in objects.ToList())
            {
                if (!o.InScene || (!includeInactive && !o.activeInHierarchy)) continue;
                foreach (T c in o.components.OfType<T>().ToList()) yield return c;
            }
        }

        /// <summary>Brings every behaviour under o to the state its activity implies: Awake, OnEnable, OnDisable.</summary>
        internal static void Refresh(GameObject o)
        {
            if (o.destroyed || !o.InScene) return;
            bool active = o.activeInHierarchy;
            foreach (Behaviour b in o.components.OfType<Behaviour>().ToList())
            {
                if (b.destroyed || o.activeInHierarchy != active) break;
                if (active && !b.awake)
                {
                    b.awake = true;
                    Call(b, "Awake", null, false);
                }
                bool shouldLive = active && b.enabled && b.awake && !b.destroyed;
                if (shouldLive == b.live) continue;
                b.live = shouldLive;
                Call(b, shouldLive ? "OnEnable" : "OnDisable", null, false);
            }
            if (!active) coroutines.RemoveAll(c => c.owner.gameObject == o);
            for (int i = 0; i < o.transform.childCount; i++) Refresh(o.transform.GetChild(i).gameObject);
        }

        internal static MethodInfo Method(Type type, string name, int parameters)
        {
            if (methods.TryGetValue((type, name, parameters), out MethodInfo found)) return found;
            for (Type t = type; t != null && found == null; t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == name && m.GetParameters().Length == parameters);
            }
            return methods[(type, name, parameters)] = found;
        }

        /// <summary>Calls a script's method by name, with the argument when it takes one; exceptions are logged.</summary>
        internal static bool Call(Component c, string name, object arg, bool withArg)
        {
            MethodInfo m = withArg ? Method(c.GetType(), name, 1) : null;
            if (m != null && arg != null && !m.GetParameters()[0].ParameterType.IsInstanceOfType(arg)) m = null;
            object[] args = m != null ? new[] { arg } : null;
            m ??= Method(c.GetType(), name, 0);
            if (m == null) return false;
            try
            {
                m.Invoke(c, args);
            }
            catch (TargetInvocationException e)
            {
                Debug.LogError(e.InnerException);
            }
            return true;
        }

        static void Invoke(Pending p)
        {
            if (!Call(p.owner, p.method, null, false))
            {
                Debug.LogError("Trying to Invoke method: " + p.owner.GetType().Name + "." + p.method + " couldn't be called.");
            }
        }

        internal static void Step(Coroutine c)
        {
            if (c.owner.destroyed || c.stopped) return;
            bool more;
            try
            {
                more = c.routine.MoveNext();
            }
            catch (Exception e)
            {
                Debug.LogError(e);
                more = false;
            }
            coroutines.Remove(c);
            if (!more || c.stopped) return;
            c.wait = c.routine.Current;
            c.frame = Time.frameCount;
            if (c.wait is WaitForSeconds w) c.until = Time.time + w.seconds;
            coroutines.Add(c);
        }

        static void Resume(Func<Coroutine, bool> due)
        {
            foreach (Coroutine c in coroutines.Where(due).ToList()) Step(c);
        }

        internal static void StopCoroutines(MonoBehaviour owner)
        {
            foreach (Coroutine c in coroutines.Where(c => c.owner == owner).ToList())
            {
                c.stopped = true;
                coroutines.Remove(c);
            }
        }

        internal static void ScheduleDestroy(Object o, float t)
        {
            if (!ReferenceEquals(o, null)) destroys.Add((o, Time.time + t));
        }

        static void DestroyNow(Object target)
        {
            if (target.destroyed) return;
            if (target is GameObject o)
            {
                o.SetActive(false);
                o.transform.SetParent(null, false);
                // A destroyed object's behaviours get OnDisable through SetActive(false) but never
                // OnDestroy, which the engine sends after OnDisable; the same holds for a single
                // destroyed component below.
                MarkDestroyed(o);
            }
            else if (target is Component c && !(c is Transform))
            {
                if (c is Behaviour b && b.live)
                {
                    b.live = false;
                    Call(b, "OnDisable", null, false);
                }
                c.gameObject.components.Remove(c);
                c.destroyed = true;
            }
            else target.destroyed = true;
        }

        static void MarkDestroyed(GameObject o)
        {
            o.destroyed = true;
            objects.Remove(o);
            foreach (Component c in o.components) c.destroyed = true;
            coroutines.RemoveAll(c => c.owner.gameObject == o);
            invokes.RemoveAll(p => p.owner.gameObject == o);
            for (int i = 0; i < o.transform.childCount; i++) MarkDestroyed(o.transform.GetChild(i).gameObject);
        }

        /// <summary>Sends OnTriggerEnter2D to both objects when two enabled colliders start to overlap.</summary>
        static void Triggers()
        {
            // Every enabled collider is paired with every other without checking isTrigger or a
            // Rigidbody2D, whereas the engine sends trigger messages only when one collider is a
            // trigger and one object has a Rigidbody2D. Overlap is also judged only by the
            // distance between transform positions against the sum of WorldRadius, not by the
            // colliders' real shapes.
            List<Collider2D> all = SceneComponents<Collider2D>(false).Where(c => c.enabled).ToList();
            HashSet<(int, int)> now = new HashSet<(int, int)>();
            for (int i = 0; i < all.Count; i++)
            {
                for (int j = i + 1; j < all.Count; j++)
                {
                    Collider2D a = all[i], b = all[j];
                    if (((Vector2)(a.transform.position - b.transform.position)).magnitude > a.WorldRadius + b.WorldRadius) continue;
                    (int, int) key = (Math.Min(a.id, b.id), Math.Max(a.id, b.id));
                    now.Add(key);
                    if (contacts.Contains(key)) continue;
                    foreach (Component c in a.gameObject.components.ToList()) Call(c, "OnTriggerEnter2D", b, true);
                    foreach (Component c in b.gameObject.components.ToList()) Call(c, "OnTriggerEnter2D", a, true);
                }
            }
            // Contacts that end are just dropped from the set, so no OnTriggerExit2D or
            // OnTriggerStay2D is ever sent, unlike the engine.
            contacts = now;
        }
    }

    /// <summary>Instantiate: clones a hierarchy, its components and their serialized fields, references inside the
    /// clone pointing at the clone.</summary>
    static class Cloner
    {
        internal static GameObject Clone(GameObject source, Transform parent)
        {
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            GameObject clone = Copy(source, map);
            clone.name = source.name + "(Clone)";
            foreach (KeyValuePair<Object, Object> pair in map.ToList())
            {
                if (pair.Key is Component c && !(c is Transform)) CopyFields(c, pair.Value, c.GetType(), map);
            }
            clone.transform.SetParent(parent, false);
            Activate(source, map);
            EngineHost.Refresh(clone);
            return clone;
        }

        static GameObject Copy(GameObject source, Dictionary<Object, Object> map)
        {
            GameObject clone = new GameObject(source.name) { active = false };
            map[source] = clone;
            foreach (Component c in source.components)
            {
                Component copy = c is Transform ? (c is RectTransform ? new RectTransform() : clone.transform)
                    : (Component)Activator.CreateInstance(c.GetType(), true);
                if (copy != clone.transform) clone.Attach(copy);
                map[c] = copy;
                if (c is Behaviour b) typeof(Behaviour).GetField("isEnabled", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(copy, b.enabled);
            }
            Transform t = clone.transform;
            t.localPosition = source.transform.localPosition;
            t.localRotation = source.transform.localRotation;
            t.localScale = source.transform.localScale;
            if (t is RectTransform r) r.sizeDelta = ((RectTransform)source.transform).sizeDelta;
            for (int i = 0; i < source.transform.childCount; i++)
            {
                Copy(source.transform.GetChild(i).gameObject, map).transform.SetParent(t, false);
            }
            return clone;
        }

        static void Activate(GameObject source, Dictionary<Object, Object> map)
        {
            ((GameObject)map[source]).active = source.active;
            for (int i = 0; i < source.transform.childCount; i++) Activate(source.transform.GetChild(i).gameObject, map);
        }

        static void CopyFields(object from, object to, Type type, Dictionary<Object, Object> map)
        {
            for (Type t = type; t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly))
                {
                    if (f.IsInitOnly || f.IsNotSerialized) continue;
                    object value = f.GetValue(from);
                    if (Serializable(f.FieldType, value)) f.SetValue(to, Map(value, map));
                }
            }
            if (type.Assembly == typeof(Object).Assembly)
            {
                foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public)) f.SetValue(to, Map(f.GetValue(from), map));
            }
        }

        static bool Serializable(Type type, object value)
        {
            if (type.IsValueType || type == typeof(string) || typeof(Object).IsAssignableFrom(type)) return true;
            if (type.IsArray) return Serializable(type.GetElementType(), null);
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>)) return Serializable(type.GetGenericArguments()[0], null);
            return Attribute.IsDefined(type, typeof(SerializableAttribute)) && !typeof(IEnumerable).IsAssignableFrom(type);
        }

        static object Map(object value, Dictionary<Object, Object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object o:
                    return map.TryGetValue(o, out Object mapped) ? mapped : o;
                case string _:
                    return value;
                case Array a:
                    Array copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
                    for (int i = 0; i < a.Length; i++) copy.SetValue(Map(a.GetValue(i), map), i);
                    return copy;
                case IList list when value.GetType().IsGenericType:
                    IList newList = (IList)Activator.CreateInstance(value.GetType());
                    foreach (object item in list) newList.Add(Map(item, map));
                    return newList;
            }
            if (value.GetType().IsValueType) return value;
            object instance = Activator.CreateInstance(value.GetType(), true);
            CopyFields(value, instance, value.GetType(), map);
            return instance;
        }
    }
}
