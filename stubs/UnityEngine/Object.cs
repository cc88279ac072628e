// Stand-in for the Unity engine (not the engine itself): the object model the game's scripts run on,
// GameObjects with their components and transforms, MonoBehaviour coroutines and Invoke. The frame
// loop that calls the components' messages is EngineLoop.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Imitates Unity's object model in memory. Every Object gets a rising instance id and a
    /// destroyed flag that makes it compare equal to null. A GameObject keeps its components in a
    /// list that starts with its Transform, and it registers itself, its components, destruction
    /// and activity changes with the static lists and methods of EngineLoop. A Transform keeps a
    /// local position, rotation and scale and derives world values by walking up its parents. A
    /// MonoBehaviour coroutine runs to its first yield at once and is then parked in
    /// EngineLoop.coroutines with a Ready test for the frame loop.
    /// </summary>
    public class Object
    {
        static int nextInstanceId;
        readonly int instanceId = ++nextInstanceId;
        string objectName = "";
        internal bool destroyed;

        public virtual string name { get => objectName; set => objectName = value; }

        public int GetInstanceID() => instanceId;

        static bool IsDead(Object o) => ReferenceEquals(o, null) || o.destroyed;

        /// <summary>A destroyed object compares equal to null and is false, as in the engine.</summary>
        public static implicit operator bool(Object o) => !IsDead(o);
        public static bool operator ==(Object a, Object b) => IsDead(a) || IsDead(b) ? IsDead(a) && IsDead(b) : ReferenceEquals(a, b);
        public static bool operator !=(Object a, Object b) => !(a == b);
        public override bool Equals(object other) => other is Object o ? this == o : other == null && destroyed;
        public override int GetHashCode() => instanceId;
        public override string ToString() => $"{name} ({GetType().Name})";

        /// <summary>Destroyed at the end of the frame.</summary>
        public static void Destroy(Object obj) => EngineLoop.QueueDestroy(obj);

        public static T Instantiate<T>(T original) where T : Object => Cloner.Clone(original, null, null, null);
        public static T Instantiate<T>(T original, Transform parent) where T : Object => Cloner.Clone(original, parent, null, null);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation) where T : Object =>
            Cloner.Clone(original, null, position, rotation);
        public static T Instantiate<T>(T original, Vector3 position, Quaternion rotation, Transform parent) where T : Object =>
            Cloner.Clone(original, parent, position, rotation);

        /// <summary>The first component of type T on an active GameObject.</summary>
        public static T FindObjectOfType<T>() where T : Object => (T)FindObjectOfType(typeof(T));

        public static Object FindObjectOfType(Type type) =>
            EngineLoop.components.FirstOrDefault(c => type.IsInstanceOfType(c) && c.gameObject.activeInHierarchy);
    }

    public class ScriptableObject : Object
    {
        public static T CreateInstance<T>() where T : ScriptableObject
        {
            var instance = (T)Activator.CreateInstance(typeof(T));
            SerializedFields.FillDefaults(instance);
            return instance;
        }
    }

    public sealed class GameObject : Object
    {
        internal readonly List<Component> components = new List<Component>();
        bool active = true;

        public GameObject(string name = "New Game Object", params Type[] components)
        {
            this.name = name;
            transform = components.Contains(typeof(RectTransform)) ? new RectTransform() : new Transform();
            transform.gameObject = this;
            this.components.Add(transform);
            EngineLoop.gameObjects.Add(this);
            foreach (var type in components.Where(t => t != typeof(RectTransform)))
                AddComponent(type);
        }

        public Transform transform { get; }
        public GameObject gameObject => this;
        public string tag { get; set; } = "Untagged";
        public int layer { get; set; }
        public bool activeSelf => active;
        public bool activeInHierarchy => active && !destroyed && (transform.parent == null || transform.parent.gameObject.activeInHierarchy);

        public bool CompareTag(string tag) => this.tag == tag;

        public void SetActive(bool value)
        {
            if (active == value)
                return;
            active = value;
            EngineLoop.RefreshHierarchy(this);
        }

        public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));

        public Component AddComponent(Type type)
        {
            var component = (Component)SerializedFields.New(type);
            component.gameObject = this;
            components.Add(component);
            SerializedFields.FillDefaults(component);
            EngineLoop.Register(component);
            return component;
        }

        public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
        public Component GetComponent(Type type) => components.FirstOrDefault(type.IsInstanceOfType);
        public T[] GetComponents<T>() => components.OfType<T>().ToArray();

        public bool TryGetComponent<T>(out T component)
        {
            component = GetComponent<T>();
            return component != null;
        }

        public T GetComponentInChildren<T>(bool includeInactive = false) => GetComponentsInChildren<T>(includeInactive).FirstOrDefault();

        /// <summary>
        /// The object itself is always searched, even when inactive, whereas in Unity
        /// GetComponentInChildren with includeInactive false finds nothing on an inactive
        /// GameObject.
        /// </summary>
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) =>
            transform.SelfAndDescendants(includeInactive)
                .SelectMany(t => t.gameObject.components.OfType<T>()).ToArray();

        public T GetComponentInParent<T>()
        {
            for (var t = transform; t != null; t = t.parent)
            {
                if (t.gameObject.activeInHierarchy && t.gameObject.TryGetComponent(out T found))
                    return found;
            }
            return default;
        }

        /// <summary>
        /// A tag that matches no active GameObject gives null here, whether or not it is a defined
        /// tag, whereas Unity throws a UnityException for a tag that is not defined in the project.
        /// </summary>
        public static GameObject FindGameObjectWithTag(string tag) =>
            EngineLoop.gameObjects.FirstOrDefault(g => g.activeInHierarchy && g.tag == tag);

        /// <summary>Calls the method on every component that has it, as animation events and PlayerInput do.</summary>
        public void SendMessage(string methodName, object value = null)
        {
            foreach (var component in components.ToArray())
                EngineLoop.Send(component, methodName, value);
        }
    }

    public class Component : Object
    {
        internal bool awoken, started, destroyPending;

        public GameObject gameObject { get; internal set; }
        public Transform transform => gameObject.transform;
        public string tag => gameObject.tag;
        public override string name { get => gameObject.name; set => gameObject.name = value; }

        public bool CompareTag(string tag) => gameObject.CompareTag(tag);
        public T GetComponent<T>() => gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => gameObject.GetComponent(type);
        public bool TryGetComponent<T>(out T component) => gameObject.TryGetComponent(out component);
        public T GetComponentInChildren<T>(bool includeInactive = false) => gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => gameObject.GetComponentsInChildren<T>(includeInactive);
        public T GetComponentInParent<T>() => gameObject.GetComponentInParent<T>();
        public void SendMessage(string methodName, object value = null) => gameObject.SendMessage(methodName, value);
    }

    public class Behaviour : Component
    {
        bool enabledSelf = true;
        internal bool live;

        public bool enabled
        {
            get => enabledSelf;
            set
            {
                enabledSelf = value;
                EngineLoop.Refresh(this);
            }
        }

        public bool isActiveAndEnabled => enabledSelf && gameObject.activeInHierarchy;
    }

    public class MonoBehaviour : Behaviour
    {
        /// <summary>Runs the routine to its first yield at once; the frame loop resumes it.</summary>
        public Coroutine StartCoroutine(IEnumerator routine)
        {
            // Nothing checks that the GameObject is active, so a routine starts on an inactive
            // object here, whereas Unity logs an error and does not start it.
            var coroutine = new Coroutine(this, routine);
            coroutine.Advance();
            if (!coroutine.done)
                EngineLoop.coroutines.Add(coroutine);
            return coroutine;
        }

        public void StopAllCoroutines()
        {
            foreach (var coroutine in EngineLoop.coroutines.Where(c => c.owner == (object)this))
                coroutine.done = true;
        }

        /// <summary>Calls the named method after time seconds of scaled time.</summary>
        public void Invoke(string methodName, float time) =>
            EngineLoop.invokes.Add((this, methodName, Time.time + time));

        public void CancelInvoke(string methodName) =>
            EngineLoop.invokes.RemoveAll(i => i.owner == (object)this && i.method == methodName);
    }

    public class YieldInstruction
    {
    }

    public sealed class WaitForSeconds : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSeconds(float seconds) { this.seconds = seconds; }
    }

    public sealed class WaitForSecondsRealtime : YieldInstruction
    {
        internal readonly float seconds;

        public WaitForSecondsRealtime(float seconds) { this.seconds = seconds; }
    }

    public sealed class Coroutine : YieldInstruction
    {
        internal readonly MonoBehaviour owner;
        readonly IEnumerator routine;
        internal bool done;
        object wait;
        int frame;
        float time, realtime;

        internal Coroutine(MonoBehaviour owner, IEnumerator routine)
        {
            this.owner = owner;
            this.routine = routine;
        }

        /// <summary>
        /// Only WaitForSeconds and WaitForSecondsRealtime delay past the next frame. Any other
        /// yielded value, including another Coroutine, resumes after one frame here, whereas Unity
        /// waits for a yielded Coroutine to finish.
        /// </summary>
        internal bool Ready =>
            Time.frameCount > frame && (wait is WaitForSeconds w ? Time.time - time >= w.seconds - 1e-5f
                : wait is WaitForSecondsRealtime r ? Time.unscaledTime - realtime >= r.seconds - 1e-5f : true);

        internal void Advance()
        {
            try
            {
                done = !routine.MoveNext();
            }
            catch (Exception e)
            {
                done = true;
                Debug.LogException(e);
            }
            wait = done ? null : routine.Current;
            frame = Time.frameCount;
            time = Time.time;
            realtime = Time.unscaledTime;
        }
    }

    public enum Space { World, Self }

    public class Transform : Component, IEnumerable
    {
        Transform parentTransform;
        internal readonly List<Transform> children = new List<Transform>();

        public Vector3 localPosition { get; set; }
        public Quaternion localRotation { get; set; } = Quaternion.identity;
        public Vector3 localScale { get; set; } = Vector3.one;

        public Transform parent
        {
            get => parentTransform;
            set => SetParent(value, true);
        }

        public void SetParent(Transform newParent, bool worldPositionStays = true)
        {
            var position = this.position;
            var rotation = this.rotation;
            parentTransform?.children.Remove(this);
            parentTransform = newParent;
            newParent?.children.Add(this);
            // World position and rotation are restored but localScale is left as it was, so world
            // scale changes under a scaled parent, whereas Unity's SetParent also keeps world
            // scale when worldPositionStays is true.
            if (worldPositionStays)
            {
                this.position = position;
                this.rotation = rotation;
            }
            EngineLoop.RefreshHierarchy(gameObject);
        }

        public Vector3 position
        {
            get => parentTransform == null ? localPosition : parentTransform.TransformPoint(localPosition);
            set => localPosition = parentTransform == null ? value : parentTransform.InverseTransformPoint(value);
        }

        public Quaternion rotation
        {
            get => parentTransform == null ? localRotation : parentTransform.rotation * localRotation;
            set => localRotation = parentTransform == null ? value : Quaternion.Inverse(parentTransform.rotation) * value;
        }

        public Vector3 lossyScale => parentTransform == null ? localScale : Vector3.Scale(parentTransform.lossyScale, localScale);

        public Vector3 eulerAngles
        {
            get => rotation.eulerAngles;
            set => rotation = Quaternion.Euler(value);
        }

        public Vector3 forward => rotation * Vector3.forward;
        public Vector3 up => rotation * Vector3.up;
        public Vector3 right => rotation * Vector3.right;

        public Vector3 TransformPoint(Vector3 point) => position + rotation * Vector3.Scale(lossyScale, point);
        public Vector3 TransformPoint(float x, float y, float z) => TransformPoint(new Vector3(x, y, z));

        public Vector3 InverseTransformPoint(Vector3 point)
        {
            var scale = lossyScale;
            var local = Quaternion.Inverse(rotation) * (point - position);
            return new Vector3(local.x / scale.x, local.y / scale.y, local.z / scale.z);
        }

        public void Translate(Vector3 translation, Space relativeTo = Space.Self) =>
            position += relativeTo == Space.World ? translation : rotation * translation;

        public void Rotate(float xAngle, float yAngle, float zAngle, Space relativeTo = Space.Self)
        {
            var delta = Quaternion.Euler(xAngle, yAngle, zAngle);
            if (relativeTo == Space.Self)
                localRotation = localRotation * delta;
            else
                rotation = delta * rotation;
        }

        public void SetPositionAndRotation(Vector3 position, Quaternion rotation)
        {
            this.position = position;
            this.rotation = rotation;
        }

        public int childCount => children.Count;
        public Transform GetChild(int index) => children[index];
        public IEnumerator GetEnumerator() => children.ToList().GetEnumerator();

        /// <summary>This transform, then its children depth first, skipping those turned off unless includeInactive.</summary>
        internal IEnumerable<Transform> SelfAndDescendants(bool includeInactive = true) =>
            new[] { this }.Concat(children.ToList().Where(c => includeInactive || c.gameObject.activeSelf)
                .SelectMany(c => c.SelfAndDescendants(includeInactive)));
    }

    public class RectTransform : Transform
    {
        public Vector2 sizeDelta;
        public Vector2 anchoredPosition;
        public Vector2 offsetMin;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class HideInInspector : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header) { }
    }

    [AttributeUsage(AttributeTargets.Field, AllowMultiple = true)]
    public sealed class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class TooltipAttribute : Attribute
    {
        public TooltipAttribute(string tooltip) { }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public sealed class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max) { }
    }

    [AttributeUsage(AttributeTargets.Class, AllowMultiple = true)]
    public sealed class RequireComponent : Attribute
    {
        /// <summary>
        /// The constructor keeps none of its types, whereas Unity reads them to add the required
        /// components when the class is added to a GameObject.
        /// </summary>
        public RequireComponent(Type type, Type type2 = null, Type type3 = null) { }
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class CreateAssetMenuAttribute : Attribute
    {
        public string fileName, menuName;
        public int order;
    }
}
