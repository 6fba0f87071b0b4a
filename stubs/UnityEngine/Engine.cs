// Part of the plain stand-in of Unity (see README): the frame loop, the scene registry, messages,
// coroutines, Invoke timers, Instantiate and Destroy. The host (example/, the tests) drives it.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
    public static class Engine
    {
        public const float frameTime = 0.02f;

        // where Debug lines, logged exceptions and scene loads go; the host prints them
        public static Action<string> output = Console.WriteLine;
        public static readonly List<string> log = new List<string>();
        public static bool quitRequested;

        internal static bool building;
        private static readonly List<GameObject> objects = new List<GameObject>();
        private static readonly List<GameObject> prefabs = new List<GameObject>();
        private static readonly List<Component> components = new List<Component>();
        private static readonly List<KeyValuePair<string, Action>> scenes = new List<KeyValuePair<string, Action>>();
        private static int activeScene = -1;
        private static int pendingScene = -1;
        private static readonly List<Coroutine> coroutines = new List<Coroutine>();
        private static readonly List<Timer> timers = new List<Timer>();
        private static readonly List<KeyValuePair<Object, float>> doomed = new List<KeyValuePair<Object, float>>();
        private static readonly Dictionary<string, MethodInfo> messages = new Dictionary<string, MethodInfo>();

        private class Timer
        {
            public MonoBehaviour owner;
            public string method;
            public float time;
        }

        // Clears every object, scene, timer and setting: a new run of the game.
        public static void reset()
        {
            foreach (GameObject go in new List<GameObject>(objects))
            {
                destroyNow(go);
            }
            foreach (GameObject go in prefabs)
            {
                destroyNow(go);
            }
            prefabs.Clear();
            objects.Clear();
            components.Clear();
            scenes.Clear();
            coroutines.Clear();
            timers.Clear();
            doomed.Clear();
            log.Clear();
            activeScene = -1;
            pendingScene = -1;
            quitRequested = false;
            Time.reset();
            Input.reset();
            PlayerPrefs.reset();
            Screen.reset();
            Physics2D.reset();
            GUI.drawn.Clear();
        }

        public static void addScene(string name, Action builder)
        {
            scenes.Add(new KeyValuePair<string, Action>(name, builder));
        }

        internal static int activeSceneIndex
        {
            get { return activeScene; }
        }

        internal static string sceneName(int index)
        {
            return index >= 0 && index < scenes.Count ? scenes[index].Key : "";
        }

        internal static void requestScene(int index)
        {
            if (index < 0 || index >= scenes.Count)
            {
                Debug.LogError("Scene with build index: " + index + " couldn't be loaded because it has not been added to the build settings.");
                return;
            }
            pendingScene = index;
        }

        internal static void requestScene(string name)
        {
            for (int i = 0; i < scenes.Count; i++)
            {
                if (scenes[i].Key == name)
                {
                    pendingScene = i;
                    return;
                }
            }
            Debug.LogError("Scene '" + name + "' couldn't be loaded because it has not been added to the build settings.");
        }

        // Loads a scene at once, as the player opening the build loads scene 0.
        public static void loadScene(string name)
        {
            requestScene(name);
            loadPending();
        }

        private static void loadPending()
        {
            int index = pendingScene;
            pendingScene = -1;
            foreach (GameObject go in new List<GameObject>(objects))
            {
                if (!go.destroyed && go.transform.parent == null && !go.persistent)
                {
                    destroyNow(go);
                }
            }
            activeScene = index;
            write("[scene] " + index + " " + scenes[index].Key);
            int first = components.Count;
            building = true;
            try
            {
                scenes[index].Value();
            }
            finally
            {
                building = false;
            }
            foreach (Component c in components.GetRange(first, components.Count - first))
            {
                if (!c.destroyed && c.gameObject.activeInHierarchy)
                {
                    awake(c);
                }
            }
        }

        public static void run(float seconds)
        {
            int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / frameTime));
            for (int i = 0; i < frames && !quitRequested; i++)
            {
                step();
            }
        }

        // One frame of the game.
        public static void step()
        {
            if (pendingScene >= 0)
            {
                loadPending();
            }
            Input.beginFrame();
            Time.advance();
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && !b.started && runs(b))
                {
                    b.started = true;
                    send(b, "Start");
                }
            }
            // Unity runs FixedUpdate as many times as the fixed timestep fits into the frame; this
            // stub runs it exactly once per step while time is not stopped.
            if (Time.timeScale > 0)
            {
                sendAll("FixedUpdate");
                Physics2D.step(Time.deltaTime);
            }
            // This stub never sends LateUpdate, OnEnable or OnDisable, where Unity calls all
            // three.
            sendAll("Update");
            runCoroutines();
            runTimers();
            GUI.drawn.Clear();
            // Unity calls OnGUI once per GUI event, often several times a frame; here it is called
            // once per step.
            sendAll("OnGUI");
            runDestroys();
        }

        private static bool runs(MonoBehaviour b)
        {
            return !b.destroyed && b.enabled && b.awoken && b.gameObject.activeInHierarchy && !isDoomed(b.gameObject);
        }

        private static bool isDoomed(GameObject go)
        {
            foreach (KeyValuePair<Object, float> d in doomed)
            {
                if (d.Value <= Time.time + 1e-4f && d.Key is GameObject g)
                {
                    for (Transform t = go.transform; t != null; t = t.parentTransform)
                    {
                        if (ReferenceEquals(t.gameObject, g))
                        {
                            return true;
                        }
                    }
                }
            }
            return false;
        }

        private static void sendAll(string message)
        {
            foreach (Component c in components.ToArray())
            {
                if (c is MonoBehaviour b && b.started && runs(b))
                {
                    send(b, message);
                }
            }
        }

        internal static IEnumerable<GameObject> liveObjects()
        {
            foreach (GameObject go in objects.ToArray())
            {
                if (!go.destroyed)
                {
                    yield return go;
                }
            }
        }

        internal static IEnumerable<Component> liveComponents()
        {
            return components;
        }

        internal static void register(GameObject go)
        {
            objects.Add(go);
        }

        internal static void registerComponent(Component c)
        {
            if (!c.gameObject.isPrefab)
            {
                components.Add(c);
            }
        }

        // The host's prefabs: templates that the loop never runs, Find never sees and no scene load destroys.
        public static void makePrefab(GameObject go)
        {
            go.isPrefab = true;
            objects.Remove(go);
            prefabs.Add(go);
            foreach (Component c in go.components)
            {
                components.Remove(c);
            }
            foreach (Transform child in go.transform)
            {
                makePrefab(child.gameObject);
            }
        }

        internal static void awakeHierarchy(GameObject go)
        {
            if (building || go.isPrefab)
            {
                return;
            }
            foreach (Component c in go.GetComponentsInChildren(typeof(MonoBehaviour)))
            {
                awake(c);
            }
        }

        internal static void awake(Component c)
        {
            if (c is MonoBehaviour b && !b.awoken)
            {
                b.awoken = true;
                send(b, "Awake");
            }
        }

        // Messages are found by name on the most derived class that declares one, private ones in base classes too.
        internal static MethodInfo findMessage(Type type, string name)
        {
            string key = type.FullName + "." + name;
            if (messages.TryGetValue(key, out MethodInfo found))
            {
                return found;
            }
            for (Type t = type; t != null && t != typeof(MonoBehaviour); t = t.BaseType)
            {
                foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (m.Name == name && m.GetParameters().Length <= 1)
                    {
                        found = m;
                        break;
                    }
                }
                if (found != null)
                {
                    break;
                }
            }
            messages[key] = found;
            return found;
        }

        internal static void send(Component c, string message, object argument = null)
        {
            MethodInfo m = findMessage(c.GetType(), message);
            if (m != null)
            {
                // The return value is dropped, so a Start declared as IEnumerator never runs as a
                // coroutine here, where Unity starts it as one.
                call(c, m, m.GetParameters().Length == 0 ? null : new object[] { argument });
            }
        }

        internal static void sendToObject(GameObject go, string message, object argument)
        {
            foreach (Component c in go.components.ToArray())
            {
                if (c is MonoBehaviour && !c.destroyed)
                {
                    send(c, message, argument);
                }
            }
        }

        private static void call(object target, MethodInfo m, object[] arguments)
        {
            try
            {
                m.Invoke(target, arguments);
            }
            catch (TargetInvocationException e)
            {
                logException(e.InnerException);
            }
        }

        internal static void logException(Exception e)
        {
            string at = e.StackTrace == null ? "" : e.StackTrace.Split('\n')[0].Trim();
            write(e.GetType().Name + ": " + e.Message + (at.Length > 0 ? " (" + at + ")" : ""));
        }

        internal static void write(string line)
        {
            log.Add(line);
            output?.Invoke(line);
        }

        internal static Coroutine startCoroutine(MonoBehaviour owner, IEnumerator routine)
        {
            Coroutine co = new Coroutine { owner = owner, routine = routine };
            if (advance(co))
            {
                coroutines.Add(co);
            }
            return co;
        }

        // Runs a coroutine to its next yield; false once it has ended.
        private static bool advance(Coroutine co)
        {
            try
            {
                if (!co.routine.MoveNext())
                {
                    return false;
                }
            }
            catch (Exception e)
            {
                logException(e);
                return false;
            }
            object yielded = co.routine.Current;
            co.realtime = yielded is WaitForSecondsRealtime;
            if (yielded is WaitForSeconds w)
            {
                co.resumeTime = Time.time + w.seconds;
            }
            else if (yielded is WaitForSecondsRealtime r)
            {
                co.resumeTime = Time.realtimeSinceStartup + r.seconds;
            }
            else
            {
                // Anything else yielded, such as null, another coroutine or an IEnumerator,
                // resumes at the next runCoroutines. So, unlike Unity, a nested coroutine is not
                // waited for, and a coroutine that yields null during Update resumes later in the
                // same step rather than in the next frame.
                co.resumeTime = float.NegativeInfinity;
            }
            return true;
        }

        private static void runCoroutines()
        {
            foreach (Coroutine co in coroutines.ToArray())
            {
                if (!coroutines.Contains(co))
                {
                    continue;
                }
                if (co.owner.destroyed || !co.owner.gameObject.activeInHierarchy)
                {
                    coroutines.Remove(co);
                    continue;
                }
                float now = co.realtime ? Time.realtimeSinceStartup : Time.time;
                if (now >= co.resumeTime - 1e-4f && !advance(co))
                {
                    coroutines.Remove(co);
                }
            }
        }

        internal static void stopCoroutines(MonoBehaviour owner)
        {
            coroutines.RemoveAll(co => co.owner == owner);
        }

        internal static void invoke(MonoBehaviour owner, string method, float time)
        {
            timers.Add(new Timer { owner = owner, method = method, time = Time.time + time });
        }

        internal static void cancelInvoke(MonoBehaviour owner)
        {
            timers.RemoveAll(t => ReferenceEquals(t.owner, owner));
        }

        // Invoke calls a method by name, private and base ones too, also on an inactive object.
        private static void runTimers()
        {
            foreach (Timer t in timers.ToArray())
            {
                if (t.time > Time.time + 1e-4f || !timers.Contains(t))
                {
                    continue;
                }
                timers.Remove(t);
                if (t.owner.destroyed)
                {
                    continue;
                }
                MethodInfo m = null;
                for (Type type = t.owner.GetType(); type != null && m == null; type = type.BaseType)
                {
                    m = type.GetMethod(t.method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly, null, Type.EmptyTypes, null);
                }
                if (m == null)
                {
                    Debug.LogError("Trying to Invoke method: " + t.owner.GetType().Name + "." + t.method + " couldn't be called.");
                    continue;
                }
                call(t.owner, m, null);
            }
        }

        internal static void destroy(Object obj, float t)
        {
            if (!Object.isNull(obj))
            {
                doomed.Add(new KeyValuePair<Object, float>(obj, Time.time + t));
            }
        }

        private static void runDestroys()
        {
            foreach (KeyValuePair<Object, float> d in doomed.ToArray())
            {
                if (d.Value <= Time.time + 1e-4f)
                {
                    doomed.Remove(d);
                    destroyNow(d.Key);
                }
            }
        }

        private static void destroyNow(Object obj)
        {
            if (Object.isNull(obj))
            {
                return;
            }
            // Destroyed behaviours get no OnDestroy or OnDisable here, where Unity calls OnDestroy
            // on those that were awoken.
            if (obj is GameObject go)
            {
                foreach (Transform child in go.transform)
                {
                    destroyNow(child.gameObject);
                }
                foreach (Component c in go.components.ToArray())
                {
                    destroyNow(c);
                }
                Transform parent = go.transform.parentTransform;
                if (parent != null)
                {
                    parent.children.Remove(go.transform);
                }
                go.destroyed = true;
                objects.Remove(go);
            }
            else if (obj is Component c)
            {
                c.destroyed = true;
                components.Remove(c);
                if (!(c is Transform))
                {
                    c.gameObject.components.Remove(c);
                }
                coroutines.RemoveAll(co => ReferenceEquals(co.owner, c));
            }
            else
            {
                obj.destroyed = true;
            }
        }

        internal static T instantiate<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            GameObject source = original is Component oc ? oc.gameObject : original as GameObject;
            if (source == null)
            {
                throw new ArgumentException("The Object you want to instantiate is null.");
            }
            Dictionary<Object, Object> map = new Dictionary<Object, Object>();
            List<KeyValuePair<Component, Component>> pairs = new List<KeyValuePair<Component, Component>>();
            GameObject copy = cloneTree(source, map, pairs);
            copy.name = source.name + "(Clone)";
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                copyFields(pair.Key, pair.Value, map);
            }
            if (parent != null)
            {
                copy.transform.SetParent(parent, position.HasValue);
            }
            if (position.HasValue)
            {
                copy.transform.position = position.Value;
                copy.transform.rotation = rotation.Value;
            }
            foreach (KeyValuePair<Component, Component> pair in pairs)
            {
                Physics2D.added(pair.Value);
            }
            if (!building && copy.activeInHierarchy && !copy.isPrefab)
            {
                awakeHierarchy(copy);
            }
            return original is Component ? (T)map[original] : (T)(Object)copy;
        }

        private static GameObject cloneTree(GameObject source, Dictionary<Object, Object> map, List<KeyValuePair<Component, Component>> pairs)
        {
            GameObject copy = new GameObject(source.name, false);
            copy.tag = source.tag;
            copy.layer = source.layer;
            map[source] = copy;
            foreach (Component c in source.components)
            {
                Component cc = (Component)Activator.CreateInstance(c.GetType(), true);
                map[c] = cc;
                pairs.Add(new KeyValuePair<Component, Component>(c, cc));
                if (c is Transform t)
                {
                    copy.addTransform((Transform)cc);
                }
                else
                {
                    cc.owner = copy;
                    copy.components.Add(cc);
                    registerComponent(cc);
                }
            }
            foreach (Transform child in source.transform)
            {
                GameObject childCopy = cloneTree(child.gameObject, map, pairs);
                childCopy.transform.parentTransform = copy.transform;
                copy.transform.children.Add(childCopy.transform);
            }
            if (!source.activeSelf)
            {
                copy.SetActive(false);
            }
            return copy;
        }

#pragma warning disable SYSLIB0050
        private static bool serialized(FieldInfo f, bool engineType)
        {
            if ((f.Attributes & FieldAttributes.NotSerialized) != 0 || f.IsStatic || f.IsLiteral)
            {
                return false;
            }
            return engineType || f.IsPublic || f.IsDefined(typeof(SerializeField), false);
        }
#pragma warning restore SYSLIB0050

        private static void copyFields(object from, object to, Dictionary<Object, Object> map)
        {
            for (Type t = from.GetType(); t != null && t != typeof(Object) && t != typeof(object); t = t.BaseType)
            {
                bool engineType = t.Assembly == typeof(Object).Assembly;
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (serialized(f, engineType) && copyValue(f.GetValue(from), map, engineType, out object value))
                    {
                        f.SetValue(to, value);
                    }
                }
            }
        }

        // What Unity's serializer carries over: references inside the copy point at the copies,
        // arrays, lists and serializable classes are new.
        private static bool copyValue(object v, Dictionary<Object, Object> map, bool engineType, out object result)
        {
            result = v;
            if (v == null || v is string || v.GetType().IsValueType || v is Delegate)
            {
                return v == null || !(v is Delegate);
            }
            if (v is Object o)
            {
                result = map.TryGetValue(o, out Object mapped) ? mapped : o;
                return true;
            }
            if (v is Array array)
            {
                Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                for (int i = 0; i < array.Length; i++)
                {
                    copyValue(array.GetValue(i), map, engineType, out object element);
                    copy.SetValue(element, i);
                }
                result = copy;
                return true;
            }
            Type type = v.GetType();
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                IList copy = (IList)Activator.CreateInstance(type);
                foreach (object element in (IList)v)
                {
                    copyValue(element, map, engineType, out object e);
                    copy.Add(e);
                }
                result = copy;
                return true;
            }
            if (engineType && v is IDictionary dictionary)
            {
                IDictionary copy = (IDictionary)Activator.CreateInstance(type);
                foreach (DictionaryEntry entry in dictionary)
                {
                    copy[entry.Key] = entry.Value;
                }
                result = copy;
                return true;
            }
            if (type.IsDefined(typeof(SerializableAttribute), false))
            {
                object copy = RuntimeHelpers.GetUninitializedObject(type);
                copyFields(v, copy, map);
                result = copy;
                return true;
            }
            return false;
        }

        // Unity's serializer leaves an empty array or list in a serialized field that holds none.
        internal static void fillEmptyCollections(Component c)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(Object).Assembly; t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if (!serialized(f, false) || f.GetValue(c) != null)
                    {
                        continue;
                    }
                    if (f.FieldType.IsArray)
                    {
                        f.SetValue(c, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    }
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>))
                    {
                        f.SetValue(c, Activator.CreateInstance(f.FieldType));
                    }
                }
            }
        }
    }
}
