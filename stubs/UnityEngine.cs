// A plain stand-in for the Unity engine, not the engine: only the members that the game's scripts and
// the example call, and Engine.PlayFrame, the host's call that plays one frame.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine.Serialization { }

namespace UnityEngine
{
public record struct Vector3(float x, float y, float z)
{
    /// <summary>
    /// Any index other than 0 or 1 gives z, unlike Unity, which throws for an index outside 0 to 2.
    /// </summary>
    public float this[int i] => i == 0 ? x : i == 1 ? y : z;
    public float magnitude => MathF.Sqrt(x * x + y * y + z * z);
    public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.x + b.x, a.y + b.y, a.z + b.z);
    public static Vector3 operator -(Vector3 a, Vector3 b) => a + b * -1f;
    public static Vector3 operator *(Vector3 a, float d) => new(a.x * d, a.y * d, a.z * d);
    public static Vector3 ClampMagnitude(Vector3 v, float max) => v.magnitude > max ? v * (max / v.magnitude) : v;
    public void Normalize() => this = magnitude > 1e-5f ? this * (1f / magnitude) : default;
    public override string ToString() => $"({x:0.00}, {y:0.00}, {z:0.00})";
}

public record struct Vector2(float x, float y)
{
    public float sqrMagnitude => x * x + y * y;
}

// Held as Euler angles in degrees, turning a vector about z, then x, then y, as the engine does.
public struct Quaternion
{
    public Vector3 eulerAngles;
    public static Quaternion identity => default;
    public static Quaternion Euler(float x, float y, float z) => new() { eulerAngles = new(x, y, z) };
    public static Quaternion LookRotation(Vector3 forward) =>
        Euler(-MathF.Asin(forward.y / forward.magnitude) * 180f / MathF.PI, MathF.Atan2(forward.x, forward.z) * 180f / MathF.PI, 0f);

    public static Vector3 operator *(Quaternion q, Vector3 v)
    {
        var (sx, cx) = MathF.SinCos(q.eulerAngles.x * MathF.PI / 180f);
        var (sy, cy) = MathF.SinCos(q.eulerAngles.y * MathF.PI / 180f);
        var (sz, cz) = MathF.SinCos(q.eulerAngles.z * MathF.PI / 180f);
        v = new(v.x * cz - v.y * sz, v.x * sz + v.y * cz, v.z);
        v = new(v.x, v.y * cx - v.z * sx, v.y * sx + v.z * cx);
        return new(v.x * cy + v.z * sy, v.y, v.z * cy - v.x * sy);
    }
}

public static class Mathf
{
    public static float Lerp(float a, float b, float t) => a + (b - a) * Math.Clamp(t, 0f, 1f);
    public static float Sqrt(float f) => MathF.Sqrt(f);
    public static float Abs(float f) => MathF.Abs(f);
}

public record struct Color(float r, float g, float b, float a)
{
    public static Color red => new(1f, 0f, 0f, 1f);
    public static Color green => new(0f, 1f, 0f, 1f);
}

public struct LayerMask
{
    public int value;
    public static implicit operator int(LayerMask mask) => mask.value;
    public static implicit operator LayerMask(int value) => new() { value = value };
}

public class SerializeField : Attribute { }

public class RequireComponent : Attribute
{
    /// <summary>
    /// The types are ignored, so AddComponent adds nothing required here, unlike Unity, which adds
    /// required components along with the script.
    /// </summary>
    public RequireComponent(Type type, Type type2 = null, Type type3 = null) { }
}

public class Object
{
    // A prefab is kept inactive, out of the scene, so its copy is made active.
    public static GameObject Instantiate(GameObject original, Vector3 position, Quaternion rotation)
    {
        var copy = new GameObject(original.name) { tag = original.tag, layer = original.layer };
        copy.transform.position = position;
        copy.transform.rotation = rotation;
        // Only the root's components are cloned, and only shallowly: no children are copied, and
        // fields that point at the original's components still point there. Unity copies the whole
        // hierarchy and remaps such references.
        foreach (var component in original.components.Skip(1))
        {
            var clone = (Component)component.MemberwiseClone();
            clone.gameObject = copy;
            copy.components.Add(clone);
        }
        return copy;
    }

    public static void Destroy(GameObject obj, float t = 0f) => Engine.destroys.Add((obj, Time.time + t));
    public static T[] FindObjectsOfType<T>() => Engine.objects.Where(g => g.activeSelf).SelectMany(g => g.components).OfType<T>().ToArray();
    public static T FindObjectOfType<T>() => FindObjectsOfType<T>().FirstOrDefault();
}

public class GameObject : Object
{
    public string name, tag = "Untagged";
    public int layer;
    internal readonly List<Component> components = new();

    public GameObject(string name = "GameObject")
    {
        this.name = name;
        transform = AddComponent<Transform>();
        Engine.objects.Add(this);
    }

    public Transform transform { get; }
    public bool activeSelf { get; private set; } = true;
    /// <summary>
    /// No OnEnable or OnDisable is sent, unlike Unity.
    /// </summary>
    public void SetActive(bool value) => activeSelf = value;
    public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
    public T[] GetComponents<T>() => components.OfType<T>().ToArray();

    public T AddComponent<T>() where T : Component, new()
    {
        // Awake and OnEnable are never called, unlike Unity, which calls them inside AddComponent;
        // Start comes later, from Engine.Send.
        var component = new T { gameObject = this };
        components.Add(component);
        return component;
    }
}

public class Component : Object
{
    public GameObject gameObject { get; internal set; }
    public Transform transform => gameObject.transform;
    public T GetComponent<T>() => gameObject.GetComponent<T>();
    public bool TryGetComponent<T>(out T component) => (component = GetComponent<T>()) != null;
    public bool CompareTag(string tag) => gameObject.tag == tag;
}

// A child keeps its place relative to its parent; rotations are each transform's own.
public class Transform : Component
{
    Transform _parent;
    readonly List<Transform> _children = new();
    public Vector3 localPosition;
    public Quaternion rotation;

    public Transform parent
    {
        get => _parent;
        set
        {
            var position = this.position;
            _parent?._children.Remove(this);
            _parent = value;
            value?._children.Add(this);
            this.position = position;
        }
    }

    public Vector3 position
    {
        get => _parent == null ? localPosition : _parent.position + localPosition;
        set => localPosition = _parent == null ? value : value - _parent.position;
    }

    public Vector3 eulerAngles => rotation.eulerAngles;
    public Vector3 forward { get => rotation * new Vector3(0f, 0f, 1f); set => rotation = Quaternion.LookRotation(value); }
    public Vector3 right => rotation * new Vector3(1f, 0f, 0f);
    public int childCount => _children.Count;
    public Transform GetChild(int index) => _children[index];
}

public class Behaviour : Component
{
    public bool enabled = true;
}

public class MonoBehaviour : Behaviour
{
    internal bool started;
    public void StartCoroutine(IEnumerator routine) => Engine.Resume(this, routine);
}

public class WaitForSeconds
{
    internal readonly float seconds;
    public WaitForSeconds(float seconds) => this.seconds = seconds;
}

public class Camera : Behaviour
{
    public static Camera main => Object.FindObjectsOfType<Camera>().FirstOrDefault(c => c.enabled && c.CompareTag("MainCamera"));
}

public class Animator : Behaviour
{
    readonly Dictionary<string, bool> _parameters = new();
    public void SetBool(string name, bool value) => _parameters[name] = value;
    public bool GetBool(string name) => _parameters.GetValueOrDefault(name);
    /// <summary>
    /// The trigger stays true until it is set otherwise, unlike Unity, where a transition consumes
    /// it.
    /// </summary>
    public void SetTrigger(string name) => _parameters[name] = true;
}

public class AudioSource : Behaviour
{
    float _volume = 1f;
    public float pitch = 1f;
    public bool isPlaying { get; private set; }
    public float volume { get => _volume; set => _volume = Math.Clamp(value, 0f, 1f); }
    public void Play() => isPlaying = true;
}

public class ParticleSystem : Component
{
    public bool isPlaying { get; private set; }
    public void Play() => isPlaying = true;
}

public class Renderer : Component
{
    public Material material { get; } = new();
}

public class Material
{
    public Shader shader;
    public Color color;

    public void SetColor(string name, Color value)
    {
        if (name == "_Color")
            color = value;
    }
}

public class Shader
{
    public string name;
    /// <summary>
    /// Any name gives a new shader, unlike Unity, which returns null for a shader it cannot find.
    /// </summary>
    public static Shader Find(string name) => new() { name = name };
}

public enum CursorLockMode { None, Locked }

public static class Cursor
{
    public static CursorLockMode lockState;
    public static bool visible = true;
}

public static class Time
{
    internal static int frameCount;
    /// <summary>
    /// Each frame is a fixed 0.02 s, so 50 frames make one second, while Unity measures every
    /// frame; FixedUpdate is likewise sent exactly once per frame.
    /// </summary>
    public static float deltaTime => 0.02f;
    public static float time => frameCount * deltaTime;
}

public enum KeyCode { W, A, S, D, Space, LeftShift, LeftControl, Escape, Mouse0 }

public static class Input
{
    internal static HashSet<KeyCode> held = new(), before = new();
    public static bool GetKey(KeyCode key) => held.Contains(key);
    public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !before.Contains(key);
    /// <summary>
    /// Only Fire1 is known, bound to Mouse0 or LeftControl. Any other name reads false, unlike
    /// Unity, which throws for a button that is not set up.
    /// </summary>
    public static bool GetButton(string name) => name == "Fire1" && (GetKey(KeyCode.Mouse0) || GetKey(KeyCode.LeftControl));
}

public abstract class Collider : Component
{
    public bool isTrigger, enabled = true;
    internal abstract (Vector3 min, Vector3 max) Bounds();
}

public class BoxCollider : Collider
{
    public Vector3 center, size = new(1f, 1f, 1f);
    internal override (Vector3 min, Vector3 max) Bounds() => (transform.position + center - size * 0.5f, transform.position + center + size * 0.5f);
}

// A collider 2 high around its position, whose bottom stops on the ground plane y = 0.
public class CharacterController : Collider
{
    public bool isGrounded { get; private set; }
    static readonly Vector3 _half = new(0.5f, 1f, 0.5f);
    internal override (Vector3 min, Vector3 max) Bounds() => (transform.position - _half, transform.position + _half);

    /// <summary>
    /// Passes through every collider and stops only at y 1, unlike Unity's controller, which
    /// colliders block.
    /// </summary>
    public void Move(Vector3 motion)
    {
        var position = transform.position + motion;
        isGrounded = position.y <= 1f;
        if (isGrounded)
            position.y = 1f;
        transform.position = position;
    }
}

public struct RaycastHit
{
    public Vector3 point;
}

public static class Physics
{
    public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hitInfo, float maxDistance, int layerMask)
    {
        hitInfo = default;
        direction.Normalize();
        float nearest = float.MaxValue;
        foreach (var collider in Engine.Colliders().Where(c => (layerMask & 1 << c.gameObject.layer) != 0))
        {
            var (min, max) = collider.Bounds();
            float enter = float.MinValue, exit = float.MaxValue;
            for (int i = 0; i < 3; i++)
            {
                float t1 = (min[i] - origin[i]) / direction[i], t2 = (max[i] - origin[i]) / direction[i];
                enter = Math.Max(enter, Math.Min(t1, t2));
                exit = Math.Min(exit, Math.Max(t1, t2));
            }
            if (enter > 0f && enter <= exit && enter <= maxDistance && enter < nearest)
                nearest = enter;
        }
        // On a miss, point is origin plus direction times float.MaxValue, unlike Unity, which
        // leaves a default hit.
        hitInfo.point = origin + direction * nearest;
        return nearest < float.MaxValue;
    }
}

// The host's part: the scene's objects and one frame of Time.deltaTime played in the engine's order.
public static class Engine
{
    internal static readonly List<GameObject> objects = new();
    internal static readonly List<(GameObject obj, float time)> destroys = new();
    static readonly List<(MonoBehaviour owner, IEnumerator routine, float time)> _coroutines = new();
    static HashSet<(Collider, Collider)> _touching = new();

    internal static List<Collider> Colliders() => Object.FindObjectsOfType<Collider>().Where(c => c.enabled).ToList();

    public static void Clear()
    {
        objects.Clear();
        destroys.Clear();
        _coroutines.Clear();
        _touching.Clear();
        Input.held = new();
    }

    public static void PlayFrame(params KeyCode[] keys)
    {
        Input.before = Input.held;
        Input.held = new(keys);
        Send("FixedUpdate");
        Triggers();
        Send("Update");
        var due = _coroutines.Where(c => c.time <= Time.time).ToList();
        _coroutines.RemoveAll(due.Contains);
        foreach (var (owner, routine, _) in due)
            Resume(owner, routine);
        Send("LateUpdate");
        foreach (var destroy in destroys.Where(d => d.time <= Time.time).ToList())
        {
            destroys.Remove(destroy);
            Remove(destroy.obj);
        }
        Time.frameCount++;
    }

    static void Remove(GameObject obj)
    {
        objects.Remove(obj);
        for (int i = 0; i < obj.transform.childCount; i++)
            Remove(obj.transform.GetChild(i).gameObject);
    }

    internal static void Resume(MonoBehaviour owner, IEnumerator routine)
    {
        if (objects.Contains(owner.gameObject) && routine.MoveNext())
            _coroutines.Add((owner, routine, Time.time + (routine.Current is WaitForSeconds wait ? wait.seconds : Time.deltaTime)));
    }

    // Start comes once, before a behaviour's first message of a frame; only enabled behaviours on active objects get them.
    static void Send(string message)
    {
        foreach (var behaviour in Object.FindObjectsOfType<MonoBehaviour>().Where(b => b.enabled))
        {
            if (!behaviour.started)
            {
                behaviour.started = true;
                Send(behaviour, "Start");
            }
            Send(behaviour, message);
        }
    }

    static void Send(Component component, string message, params object[] args) =>
        component.GetType().GetMethod(message, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic)?.Invoke(component, args);

    static void Triggers()
    {
        var colliders = Colliders();
        var touching = new HashSet<(Collider, Collider)>();
        for (int i = 0; i < colliders.Count; i++)
            for (int j = i + 1; j < colliders.Count; j++)
                if ((colliders[i].isTrigger || colliders[j].isTrigger) && Overlap(colliders[i].Bounds(), colliders[j].Bounds()))
                    touching.Add((colliders[i], colliders[j]));
        foreach (var pair in touching.Except(_touching))
            Message(pair, "OnTriggerEnter");
        foreach (var pair in _touching.Except(touching))
            Message(pair, "OnTriggerExit");
        _touching = touching;
    }

    static bool Overlap((Vector3 min, Vector3 max) a, (Vector3 min, Vector3 max) b) =>
        Enumerable.Range(0, 3).All(i => a.min[i] < b.max[i] && b.min[i] < a.max[i]);

    static void Message((Collider a, Collider b) pair, string message)
    {
        foreach (var behaviour in pair.a.gameObject.GetComponents<MonoBehaviour>())
            Send(behaviour, message, pair.b);
        foreach (var behaviour in pair.b.gameObject.GetComponents<MonoBehaviour>())
            Send(behaviour, message, pair.a);
    }
}
}
