// Stand-in for the Unity engine (not the engine itself): the plain components and services the game's
// scripts call. Nothing renders or plays sound; the animator stores its parameters for the host to
// read, the NavMeshAgent walks straight, the particle system counts the particles it emits.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
    /// <summary>Stores parameters by hash; it plays no clips, so the host fires the animation events.</summary>
    public class Animator : Behaviour
    {
        readonly Dictionary<int, object> parameters = new Dictionary<int, object>();

        /// <summary>FNV-1a over the name, the same on every run.</summary>
        public static int StringToHash(string name)
        {
            uint hash = 2166136261;
            foreach (char c in name)
                hash = (hash ^ c) * 16777619;
            return (int)hash;
        }

        public void SetFloat(int id, float value) => parameters[id] = value;
        public void SetBool(int id, bool value) => parameters[id] = value;
        /// <summary>
        /// A trigger here stays true until ResetTrigger; in Unity a transition that fires on it
        /// consumes it and resets it.
        /// </summary>
        public void SetTrigger(int id) => parameters[id] = true;
        public void ResetTrigger(int id) => parameters[id] = false;
        public float GetFloat(int id) => parameters.TryGetValue(id, out var value) && value is float f ? f : 0;
        public bool GetBool(int id) => parameters.TryGetValue(id, out var value) && value is bool b && b;
    }

    public class AnimationClip : Object
    {
    }

    public class AnimationState
    {
        public string name;
        public float speed = 1;
    }

    public class Animation : Behaviour, IEnumerable
    {
        readonly List<AnimationState> states = new List<AnimationState>();

        public bool isPlaying { get; private set; }

        /// <summary>
        /// The clip argument is ignored, so only the name is kept; Unity's AddClip stores the clip
        /// so it can be played.
        /// </summary>
        public void AddClip(AnimationClip clip, string newName) => states.Add(new AnimationState { name = newName });

        public bool Play()
        {
            // Any added state makes this true, and isPlaying never goes false again; Unity plays
            // only the default clip, and isPlaying drops when a non-looping clip ends.
            isPlaying = states.Count > 0;
            return isPlaying;
        }

        public IEnumerator GetEnumerator() => states.GetEnumerator();
    }

    public class Camera : Behaviour
    {
        /// <summary>The first enabled camera tagged MainCamera.</summary>
        public static Camera main =>
            EngineLoop.components.OfType<Camera>().FirstOrDefault(c => c.isActiveAndEnabled && c.CompareTag("MainCamera"));
    }

    public class AudioClip : Object
    {
        public float length { get; private set; }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream) =>
            new AudioClip { name = name, length = (float)lengthSamples / frequency };
    }

    public class AudioSource : Behaviour
    {
        float endTime;

        public AudioClip clip;
        public float volume = 1;
        public float pitch = 1;
        public float spatialBlend;

        /// <summary>True while the clip's length, in real time at this pitch, has not passed.</summary>
        public bool isPlaying => clip != null && Time.unscaledTime < endTime;

        public void Play()
        {
            if (clip != null)
                endTime = Time.unscaledTime + clip.length / Mathf.Max(Mathf.Abs(pitch), 0.01f);
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }

    public class Material : Object
    {
        readonly Dictionary<string, Vector2> textureOffsets = new Dictionary<string, Vector2>();

        public Color color = Color.white;

        public Material()
        {
        }

        public Material(Material source)
        {
            if (source == null)
                return;
            name = source.name;
            color = source.color;
            foreach (var pair in source.textureOffsets)
                textureOffsets[pair.Key] = pair.Value;
        }

        public void SetTextureOffset(string name, Vector2 value) => textureOffsets[name] = value;
    }

    public class Renderer : Behaviour
    {
    }

    public class MeshRenderer : Renderer
    {
        public Material[] materials = new Material[0];

        /// <summary>
        /// The getter returns the array's own element and throws on an empty array; Unity's
        /// material getter gives this renderer its own copy of the first material.
        /// </summary>
        public Material material { get => materials[0]; set => materials[0] = value; }
    }

    public class LineRenderer : Renderer
    {
        Vector3[] positions = new Vector3[0];

        public AnimationCurve widthCurve = new AnimationCurve();

        public void SetPositions(Vector3[] newPositions) => positions = newPositions.ToArray();
    }

    public struct ParticleCollisionEvent
    {
        public Vector3 intersection;
        public Component colliderComponent;
    }

    /// <summary>
    /// Play emits the bursts' particles; the host decides which reach an object and delivers them
    /// with DeliverCollisions, which sends OnParticleCollision as the engine does.
    /// </summary>
    public class ParticleSystem : Component
    {
        public struct Burst
        {
            public float time;
            public float count;

            public Burst(float time, float count) { this.time = time; this.count = count; }
        }

        public struct MainModule
        {
            readonly ParticleSystem system;

            internal MainModule(ParticleSystem system) { this.system = system; }

            public Color startColor { get => system.startColor; set => system.startColor = value; }
        }

        public struct EmissionModule
        {
            readonly ParticleSystem system;

            internal EmissionModule(ParticleSystem system) { this.system = system; }

            public int burstCount => system.bursts.Count;
            public Burst GetBurst(int index) => system.bursts[index];

            public void SetBurst(int index, Burst burst)
            {
                if (index == system.bursts.Count)
                    system.bursts.Add(burst);
                else
                    system.bursts[index] = burst;
            }
        }

        Color startColor = Color.white;
        List<Burst> bursts = new List<Burst>();
        readonly List<ParticleCollisionEvent> delivering = new List<ParticleCollisionEvent>();

        public MainModule main => new MainModule(this);
        public EmissionModule emission => new EmissionModule(this);

        /// <summary>Particles emitted and not yet delivered to an object.</summary>
        public int particleCount { get; private set; }

        /// <summary>
        /// Every burst's count is emitted at once and each burst's time is ignored; Unity emits
        /// each burst at its time, along with any rate over time.
        /// </summary>
        public void Play() => particleCount += bursts.Sum(b => Mathf.RoundToInt(b.count));

        /// <summary>Hands up to count of the emitted particles to other; returns how many hit it.</summary>
        public int DeliverCollisions(GameObject other, int count)
        {
            int hits = Math.Min(count, particleCount);
            if (hits == 0)
                return 0;
            particleCount -= hits;
            var collider = other.GetComponent<Collider>();
            for (int i = 0; i < hits; i++)
                delivering.Add(new ParticleCollisionEvent { intersection = other.transform.position, colliderComponent = collider });
            other.SendMessage("OnParticleCollision", gameObject);
            delivering.Clear();
            return hits;
        }

        /// <summary>The particles of the delivery in progress that hit go.</summary>
        public int GetCollisionEvents(GameObject go, List<ParticleCollisionEvent> collisionEvents)
        {
            collisionEvents.Clear();
            collisionEvents.AddRange(delivering.Where(e => e.colliderComponent && e.colliderComponent.gameObject == go));
            return collisionEvents.Count;
        }
    }

    public class Sprite : Object
    {
    }

    public class CanvasGroup : Behaviour
    {
        public float alpha = 1;
    }

    public enum CursorLockMode { None, Locked, Confined }

    public static class Cursor
    {
        public static CursorLockMode lockState;
        public static bool visible = true;
    }

    public static class Application
    {
        /// <summary>The PERSISTENT_DATA_PATH environment variable, else a folder under the user's local data.</summary>
        public static string persistentDataPath =>
            Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") is string path && path != ""
                ? path
                : Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "StealthPlatformer");
    }

    public static class ScreenCapture
    {
        /// <summary>Writes a blank 1x1 PNG at the path, since nothing renders.</summary>
        public static void CaptureScreenshot(string filename)
        {
            var folder = Path.GetDirectoryName(Path.GetFullPath(filename));
            Directory.CreateDirectory(folder);
            // The file is written as soon as this is called; Unity writes the capture at the end
            // of the frame.
            File.WriteAllBytes(filename, Convert.FromBase64String(
                "iVBORw0KGgoAAAANSUhEUgAAAAEAAAABCAYAAAAfFcSJAAAADUlEQVR42mNkYPhfDwAChwGA60e6kgAAAABJRU5ErkJggg=="));
            Debug.Log("Screenshot saved: " + filename);
        }
    }

    public static class Debug
    {
        /// <summary>Lines drawn with DrawLine and DrawRay during the current frame, for the host to read.</summary>
        public static readonly List<(Vector3 from, Vector3 to, Color color)> lines = new List<(Vector3, Vector3, Color)>();

        public static void Log(object message) => Console.WriteLine(message?.ToString() ?? "Null");
        public static void LogWarning(object message) => Console.WriteLine("Warning: " + message);
        public static void LogError(object message) => Console.WriteLine("Error: " + message);
        public static void LogException(Exception exception) => Console.WriteLine("Exception: " + exception);

        /// <summary>
        /// The duration is ignored, so a line only lasts in the list; Unity keeps the line drawn
        /// for that many seconds.
        /// </summary>
        public static void DrawLine(Vector3 start, Vector3 end, Color color, float duration = 0) => lines.Add((start, end, color));
        public static void DrawRay(Vector3 start, Vector3 dir, Color color, float duration = 0) => lines.Add((start, start + dir, color));
    }

    /// <summary>Keeps what OnDrawGizmos code draws, for the host to read.</summary>
    public static class Gizmos
    {
        public static readonly List<(Vector3 from, Vector3 to)> lines = new List<(Vector3, Vector3)>();
        public static readonly List<(Vector3 center, float radius)> spheres = new List<(Vector3, float)>();

        public static void DrawLine(Vector3 from, Vector3 to) => lines.Add((from, to));
        public static void DrawRay(Vector3 from, Vector3 direction) => lines.Add((from, from + direction));
        public static void DrawSphere(Vector3 center, float radius) => spheres.Add((center, radius));
    }

    /// <summary>The old input manager's axes, which the host sets.</summary>
    public static class Input
    {
        internal static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

        public static float GetAxis(string axisName) => axes.TryGetValue(axisName, out var value) ? value : 0;
        public static void SetAxis(string axisName, float value) => axes[axisName] = value;
    }
}

namespace UnityEngine.AI
{
    /// <summary>Walks straight towards its destination on its own height, turning at angularSpeed.</summary>
    public class NavMeshAgent : Behaviour
    {
        Vector3? target;

        public float speed = 3.5f;
        public float angularSpeed = 120;
        public bool isStopped;

        public Vector3 velocity { get; private set; }
        public Vector3 destination => target ?? transform.position;

        public bool SetDestination(Vector3 target)
        {
            this.target = target;
            // This always accepts the destination; Unity returns false when the agent cannot
            // request a path, for example when it is off the NavMesh.
            return true;
        }

        void Update()
        {
            var offset = destination - transform.position;
            offset.y = 0;
            if (isStopped || offset.magnitude <= 0.01f || Time.deltaTime <= 0)
            {
                velocity = Vector3.zero;
                return;
            }
            var step = offset.normalized * Mathf.Min(speed * Time.deltaTime, offset.magnitude);
            transform.position += step;
            velocity = step / Time.deltaTime;
            transform.rotation = Quaternion.RotateTowards(transform.rotation, Quaternion.LookRotation(offset), angularSpeed * Time.deltaTime);
        }

        void OnDisable() => velocity = Vector3.zero;
    }
}
