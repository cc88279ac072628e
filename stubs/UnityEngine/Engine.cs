// Stand-in for the Unity engine (not the engine itself): the frame loop that a host program steps,
// Time, scene loading through a builder that the host registers, Instantiate's cloning, and the
// helper that sets serialized fields as loading a scene would.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    /// <summary>
    /// The host's side of the engine: Step runs frames. Each frame: Start for components that have
    /// not started, Update, coroutines and Invokes, LateUpdate, trigger messages, then the destroys
    /// and a scene load asked for during the frame.
    /// </summary>
    public static class EngineLoop
    {
        /// <summary>
        /// Each frame advances time by exactly this step, scaled by timeScale, unlike Unity, where
        /// deltaTime is the real time that passed since the last frame.
        /// </summary>
        const float frameStep = 1f / 60f;

        internal static readonly List<GameObject> gameObjects = new List<GameObject>();
        internal static readonly List<Component> components = new List<Component>();
        internal static readonly List<Coroutine> coroutines = new List<Coroutine>();
        internal static readonly List<(MonoBehaviour owner, string method, float due)> invokes =
            new List<(MonoBehaviour, string, float)>();
        static readonly List<Object> destroyQueue = new List<Object>();
        static readonly List<Component> deferred = new List<Component>();
        static readonly Dictionary<(Type, string), MethodInfo> messages = new Dictionary<(Type, string), MethodInfo>();
        static int deferDepth;
        internal static bool inFrame;

        public static void Step(int frames = 1)
        {
            for (int i = 0; i < frames; i++)
                StepFrame();
        }

        static void StepFrame()
        {
            inFrame = true;
            Time.frameCount++;
            Time.unscaledDeltaTime = frameStep;
            Time.unscaledTime += frameStep;
            Time.deltaTime = frameStep * Time.timeScale;
            Time.time += Time.deltaTime;
            Debug.lines.Clear();

            foreach (var behaviour in LiveBehaviours().Where(b => !b.started))
            {
                if (!IsLive(behaviour))
                    continue;
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            // No FixedUpdate is ever sent in this stub, unlike Unity, which calls it on its own
            // fixed timestep.
            foreach (var behaviour in LiveBehaviours().Where(b => b.started))
            {
                if (IsLive(behaviour))
                    Send(behaviour, "Update");
            }

            foreach (var coroutine in coroutines.ToArray())
            {
                if (!coroutine.done && coroutine.owner && coroutine.Ready)
                    coroutine.Advance();
            }
            coroutines.RemoveAll(c => c.done || !c.owner);
            foreach (var invoke in invokes.Where(i => Time.time >= i.due - 1e-5f).ToArray())
            {
                invokes.Remove(invoke);
                if (invoke.owner)
                    Send(invoke.owner, invoke.method);
            }

            foreach (var behaviour in LiveBehaviours().Where(b => b.started))
            {
                if (IsLive(behaviour))
                    Send(behaviour, "LateUpdate");
            }

            // Trigger messages come after LateUpdate here, unlike Unity, which sends them in its
            // physics step before Update.
            Physics.SendTriggerMessages();
            inFrame = false;
            FlushDestroys();
            SceneManager.LoadPending();
        }

        static bool IsLive(Behaviour behaviour) => behaviour.live && !behaviour.destroyPending;

        /// <summary>A snapshot; each is checked again before its message, as an earlier one may turn it off.</summary>
        static Behaviour[] LiveBehaviours() => components.OfType<Behaviour>().Where(IsLive).ToArray();

        /// <summary>Destroys every object and clears the engine's state, for a fresh start.</summary>
        public static void Reset()
        {
            DestroyAll();
            Time.time = Time.unscaledTime = Time.deltaTime = Time.unscaledDeltaTime = 0;
            Time.timeScale = 1;
            Time.frameCount = 0;
            AudioListener.volume = 1;
            Debug.lines.Clear();
            InputSystem.InputSystem.RemoveAllDevices();
            Input.axes.Clear();
            SceneManager.sceneBuilder = null;
        }

        /// <summary>The last built first, so what an object does on its way out finds the objects built before it.</summary>
        internal static void DestroyAll()
        {
            foreach (var gameObject in gameObjects.Where(g => g.transform.parent == null).Reverse().ToArray())
                DestroyNow(gameObject);
            coroutines.Clear();
            invokes.Clear();
            destroyQueue.Clear();
            deferred.Clear();
        }

        /// <summary>Runs build with Awake and OnEnable held back until it returns, as a scene loads.</summary>
        internal static void Deferred(Action build)
        {
            deferDepth++;
            try
            {
                build();
            }
            finally
            {
                deferDepth--;
            }
            if (deferDepth > 0)
                return;
            var pending = deferred.ToArray();
            deferred.Clear();
            foreach (var component in pending)
                Refresh(component);
        }

        internal static void Register(Component component)
        {
            components.Add(component);
            if (deferDepth > 0)
                deferred.Add(component);
            else
                Refresh(component);
        }

        internal static void RefreshHierarchy(GameObject root)
        {
            foreach (var transform in root.transform.SelfAndDescendants())
            {
                foreach (var component in transform.gameObject.components.ToArray())
                    Refresh(component);
            }
        }

        /// <summary>Sends Awake, OnEnable and OnDisable as the component's active and enabled state changes.</summary>
        internal static void Refresh(Component component)
        {
            if (component.destroyed || (deferDepth > 0 && !component.awoken))
                return;
            bool active = component.gameObject.activeInHierarchy;
            if (active && !component.awoken)
            {
                component.awoken = true;
                Send(component, "Awake");
            }
            if (component is Behaviour behaviour && !component.destroyPending)
            {
                bool live = active && behaviour.enabled && component.awoken;
                if (live != behaviour.live)
                {
                    behaviour.live = live;
                    Send(component, live ? "OnEnable" : "OnDisable");
                }
            }
            if (!component.gameObject.activeInHierarchy)
            {
                foreach (var coroutine in coroutines.Where(c => c.owner == (object)component))
                    coroutine.done = true;
            }
        }

        internal static void QueueDestroy(Object obj)
        {
            if (obj is Component component)
                component.destroyPending = true;
            destroyQueue.Add(obj);
        }

        static void FlushDestroys()
        {
            var queue = destroyQueue.ToArray();
            destroyQueue.Clear();
            foreach (var obj in queue)
                DestroyNow(obj);
        }

        static void DestroyNow(Object obj)
        {
            if (!obj)
                return;
            if (obj is GameObject gameObject)
            {
                var all = gameObject.transform.SelfAndDescendants().Reverse().ToArray();
                foreach (var transform in all)
                {
                    foreach (var component in transform.gameObject.components.ToArray())
                        DestroyComponent(component);
                }
                gameObject.transform.parent?.children.Remove(gameObject.transform);
                foreach (var transform in all)
                {
                    transform.gameObject.destroyed = true;
                    gameObjects.Remove(transform.gameObject);
                }
            }
            else if (obj is Component component && !(obj is Transform))
            {
                DestroyComponent(component);
                component.gameObject.components.Remove(component);
            }
            else
                obj.destroyed = true;
        }

        static void DestroyComponent(Component component)
        {
            if (component is Behaviour behaviour && behaviour.live)
            {
                behaviour.live = false;
                Send(component, "OnDisable");
            }
            if (component.awoken)
                Send(component, "OnDestroy");
            component.destroyed = true;
            components.Remove(component);
        }

        /// <summary>Calls a message found by name on the component's class chain, private ones included.</summary>
        internal static void Send(Component component, string message, object argument = null)
        {
            var method = FindMessage(component.GetType(), message);
            if (method == null)
                return;
            try
            {
                // A message declared to return IEnumerator, such as a coroutine Start, only builds
                // an iterator here, and that iterator is dropped, so its body never runs, unlike
                // Unity, which starts such a message as a coroutine.
                method.Invoke(component, method.GetParameters().Length == 0 ? null : new[] { argument });
            }
            catch (TargetInvocationException e)
            {
                Debug.LogException(e.InnerException);
            }
        }

        static MethodInfo FindMessage(Type type, string message)
        {
            if (messages.TryGetValue((type, message), out var found))
                return found;
            for (var t = type; t != null && t != typeof(Component); t = t.BaseType)
            {
                found = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(m => m.Name == message && m.GetParameters().Length <= 1);
                if (found != null)
                    break;
            }
            messages[(type, message)] = found;
            return found;
        }
    }

    /// <summary>
    /// Only these members exist here, with no fixedDeltaTime or realtimeSinceStartup, both of which
    /// Unity's Time has.
    /// </summary>
    public static class Time
    {
        public static float deltaTime { get; internal set; }
        public static float unscaledDeltaTime { get; internal set; }
        public static float time { get; internal set; }
        public static float unscaledTime { get; internal set; }
        public static float timeScale { get; set; } = 1;
        public static int frameCount { get; internal set; }
    }

    /// <summary>
    /// Sets serialized fields, private [SerializeField] ones included, as loading a scene does:
    /// <c>component.Set("fieldName", value)</c>. Fields that the engine serializes start non-null.
    /// </summary>
    public static class SerializedFields
    {
        public static T Set<T>(this T target, string field, object value)
        {
            var info = FieldsOf(target.GetType()).FirstOrDefault(f => f.Name == field)
                ?? throw new ArgumentException($"{target.GetType().Name} has no field {field}");
            if (value != null && !info.FieldType.IsInstanceOfType(value) && value is IConvertible)
                value = Convert.ChangeType(value, info.FieldType);
            info.SetValue(target, value);
            return target;
        }

        internal static IEnumerable<FieldInfo> FieldsOf(Type type)
        {
            for (var t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                if (t.Assembly == typeof(Object).Assembly && (t == typeof(Object) || t == typeof(Component) ||
                    t == typeof(Behaviour) || t == typeof(MonoBehaviour) || t == typeof(ScriptableObject)))
                    yield break;
                foreach (var field in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                    yield return field;
            }
        }

        /// <summary>Public or [SerializeField] fields, and every field of the stand-in's own components.</summary>
        internal static bool IsSerialized(FieldInfo field) =>
            field.DeclaringType.Assembly == typeof(Object).Assembly
            || (field.IsPublic || field.IsDefined(typeof(SerializeField))) && !field.IsDefined(typeof(NonSerializedAttribute));

        /// <summary>Serialized strings, lists, arrays and serializable classes start non-null.</summary>
        internal static void FillDefaults(object target, int depth = 0)
        {
            foreach (var field in FieldsOf(target.GetType()).Where(f => (f.IsPublic || f.IsDefined(typeof(SerializeField))) && !f.IsDefined(typeof(NonSerializedAttribute))))
            {
                var type = field.FieldType;
                if (field.GetValue(target) != null || type.IsValueType)
                    continue;
                if (type == typeof(string))
                    field.SetValue(target, "");
                else if (type.IsArray)
                    field.SetValue(target, Array.CreateInstance(type.GetElementType(), 0));
                else if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
                    field.SetValue(target, Activator.CreateInstance(type));
                else if (depth < 7 && IsSerializableClass(type))
                {
                    // Nested serializable classes are filled only seven levels deep here, while
                    // Unity's serializer goes ten levels deep.
                    var value = New(type);
                    FillDefaults(value, depth + 1);
                    field.SetValue(target, value);
                }
            }
        }

        internal static bool IsSerializableClass(Type type) =>
            type.IsClass && !type.IsAbstract && !typeof(Object).IsAssignableFrom(type) && type.IsDefined(typeof(SerializableAttribute), false);

        internal static object New(Type type) =>
            type.GetConstructor(Type.EmptyTypes) != null ? Activator.CreateInstance(type) : RuntimeHelpers.GetUninitializedObject(type);
    }

    /// <summary>Instantiate: copies a hierarchy with its components' serialized fields, references inside it pointing into the copy.</summary>
    static class Cloner
    {
        internal static T Clone<T>(T original, Transform parent, Vector3? position, Quaternion? rotation) where T : Object
        {
            var sourceRoot = original is Component c ? c.gameObject : original as GameObject;
            if (sourceRoot == null)
                throw new ArgumentException("Only GameObjects and components can be instantiated");
            var map = new Dictionary<object, object>();
            GameObject copyRoot = null;
            EngineLoop.Deferred(() =>
            {
                copyRoot = CopyShell(sourceRoot, parent, map);
                copyRoot.name = sourceRoot.name + "(Clone)";
                if (position.HasValue)
                    copyRoot.transform.position = position.Value;
                if (rotation.HasValue)
                    copyRoot.transform.rotation = rotation.Value;
                foreach (var pair in map.ToArray())
                {
                    if (pair.Key is Component from && !(from is Transform))
                        CopyFields(from, pair.Value, map);
                }
            });
            return (T)map[original];
        }

        static GameObject CopyShell(GameObject source, Transform parent, Dictionary<object, object> map)
        {
            var copy = new GameObject(source.name, source.transform is RectTransform ? new[] { typeof(RectTransform) } : new Type[0]);
            copy.tag = source.tag;
            copy.layer = source.layer;
            copy.transform.SetParent(parent, false);
            copy.transform.localPosition = source.transform.localPosition;
            copy.transform.localRotation = source.transform.localRotation;
            copy.transform.localScale = source.transform.localScale;
            if (source.transform is RectTransform rect)
                CopyFields(rect, copy.transform, map);
            if (!source.activeSelf)
                copy.SetActive(false);
            map[source] = copy;
            map[source.transform] = copy.transform;
            foreach (var component in source.components.Where(c => !(c is Transform)))
            {
                var added = copy.AddComponent(component.GetType());
                if (component is Behaviour behaviour && !behaviour.enabled)
                    ((Behaviour)added).enabled = false;
                map[component] = added;
            }
            foreach (var child in source.transform.children.ToArray())
                CopyShell(child.gameObject, copy.transform, map);
            return copy;
        }

        static void CopyFields(object from, object to, Dictionary<object, object> map)
        {
            foreach (var field in SerializedFields.FieldsOf(from.GetType()).Where(SerializedFields.IsSerialized))
            {
                if (!(from is Transform) || from is RectTransform && field.DeclaringType == typeof(RectTransform))
                    field.SetValue(to, CopyValue(field.GetValue(from), map));
            }
        }

        static object CopyValue(object value, Dictionary<object, object> map)
        {
            switch (value)
            {
                case null:
                    return null;
                case Object obj:
                    return map.TryGetValue(obj, out var mapped) ? mapped : obj;
                case Array array:
                    var arrayCopy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
                    for (int i = 0; i < array.Length; i++)
                        arrayCopy.SetValue(CopyValue(array.GetValue(i), map), i);
                    return arrayCopy;
                case IList list when value.GetType().IsGenericType:
                    var listCopy = (IList)Activator.CreateInstance(value.GetType());
                    foreach (var item in list)
                        listCopy.Add(CopyValue(item, map));
                    return listCopy;
            }
            if (!SerializedFields.IsSerializableClass(value.GetType()) || value is string)
                return value;
            var copy = RuntimeHelpers.GetUninitializedObject(value.GetType());
            foreach (var field in SerializedFields.FieldsOf(value.GetType()))
                field.SetValue(copy, CopyValue(field.GetValue(value), map));
            return copy;
        }
    }
}

namespace UnityEngine.SceneManagement
{
    /// <summary>
    /// Only buildIndex is carried here, while Unity's Scene also has a name, a path and other
    /// members.
    /// </summary>
    public struct Scene
    {
        public int buildIndex { get; internal set; }
    }

    /// <summary>Loading a scene destroys every object and builds the scene again through sceneBuilder, which the host sets.</summary>
    public static class SceneManager
    {
        public static Action<int> sceneBuilder;
        static int activeScene;
        static int? pendingScene;

        public static Scene GetActiveScene() => new Scene { buildIndex = activeScene };

        /// <summary>Loads at once between frames, or at the end of the frame when asked during one.</summary>
        public static void LoadScene(int buildIndex)
        {
            // Between frames the new scene is built before LoadScene returns, unlike Unity, where
            // a scene loaded this way appears only on a later frame.
            if (EngineLoop.inFrame)
            {
                pendingScene = buildIndex;
                return;
            }
            EngineLoop.DestroyAll();
            activeScene = buildIndex;
            EngineLoop.Deferred(() => sceneBuilder(buildIndex));
        }

        internal static void LoadPending()
        {
            if (pendingScene is int index)
            {
                pendingScene = null;
                LoadScene(index);
            }
        }
    }
}
