// The start, doing the engine's part: it builds the scene, starts the host and plays the input lines (README).
using System;
using System.Linq;
using System.Reflection;
using Cinemachine;
using Mirror;
using TMPro;
using UnityEngine;

// Builds one scene, then reads standard input one line at a time and prints one result line for
// each command. A line "click a b" sets the two dropdown values and prints the sample's text. Any
// other line gives a frame count followed by the names of keys held through those frames, and then
// prints Status. Blank lines are skipped. The loop ends at the end of input or once the server is
// no longer active.
var scene = new Scene();
string line;
// NetworkServer.active is tested before ReadLine, so once the server has stopped no further line
// is read.
while (NetworkServer.active && (line = Console.ReadLine()) != null)
{
    var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
    if (words.Length == 0)
        continue;
    if (words[0] == "click")
    {
        // Both numbers are required: a missing word throws IndexOutOfRangeException and a
        // non-number throws FormatException, either of which ends the program.
        Console.WriteLine(scene.Click(int.Parse(words[1]), int.Parse(words[2])));
        continue;
    }
    // For example "50 W LeftShift" plays 50 frames of 0.02 s, one second, with W and LeftShift
    // held, and "10" plays ten frames with no key. Key names go through Enum.Parse, which is
    // case-sensitive and throws on a name that KeyCode lacks.
    scene.Play(int.Parse(words[0]), words.Skip(1).Select(Enum.Parse<KeyCode>).ToArray());
    Console.WriteLine(scene.Status());
}

/// <summary>
/// Holds the built level and exposes the objects that Status, Click and the tests read.
/// </summary>
public class Scene
{
    /// <summary>
    /// Players go on layer 8, so the shooting mask built from it is 1 &lt;&lt; 8 = 256.
    /// </summary>
    public const int PlayerLayer = 8;
    public GameObject Player, Other, Spikes;
    public TMP_Text PlayerNick, OtherNick, Timer;
    public Renderer Trap;
    public Camera MainCamera;
    public CinemachineVirtualCamera VirtualCamera;
    public CinemachineFreeLook FreeLook;
    public CinemachineBasicMultiChannelPerlin Noise;
    public TMP_Dropdown Plain, WithPlaceholder;
    public TextMeshProUGUI SampleText;
    public DropdownSample Sample;
    GameObject _cube, _projectile;

    public Scene()
    {
        // The engine's lists are static, so clearing them first keeps a new Scene from seeing the
        // objects of a previous one.
        Engine.Clear();
        Box("Floor", new(0f, -0.5f, 0f), new(100f, 1f, 100f));
        Box("Wall", new(0f, 5f, 20f), new(40f, 10f, 1f));
        Box("KillBox", new(-10f, 0.5f, 0f), new(2f, 1f, 2f), true, "KillBox").AddComponent<KillBox>();
        // The spikes start inactive, so FindObjectsOfType and the trigger pass skip them until
        // SetActive(true) is called on them.
        Spikes = Box("Spikes", new(13f, 0.5f, 0f), new(2f, 1f, 2f), true, "KillBox");
        Spikes.AddComponent<KillBox>();
        Spikes.SetActive(false);
        var activator = Box("Trap Activator", new(10f, 0.5f, 0f), new(2f, 1f, 2f), true);
        Trap = activator.AddComponent<Renderer>();
        Trap.material.color = Color.green;
        Set(activator.AddComponent<TrapActivator>(), ("_trap", Spikes), ("_state", true));
        // The cube and the projectile are prefabs kept inactive; Instantiate makes active copies
        // of them.
        _cube = Box("Cube", default, new(1f, 1f, 1f));
        _cube.SetActive(false);
        Set(Box("Trigger", new(0f, 0.5f, -10f), new(2f, 1f, 2f), true).AddComponent<Trigger>(), ("_cubePrefab", _cube));
        _projectile = Box("Projectile", default, new(4f, 4f, 4f), true);
        _projectile.AddComponent<CumProjectile>();
        _projectile.SetActive(false);
        var pool = new GameObject("Spawn Pool");
        pool.AddComponent<SpawnPool>();
        // Spawn points at y 1 match the height at which CharacterController.Move reports the
        // player grounded.
        Child(pool.transform, "Spawn Point 0", new(0f, 1f, 0f));
        Child(pool.transform, "Spawn Point 1", new(3f, 1f, 0f));
        var timer = new GameObject("Timer");
        Timer = timer.AddComponent<TextMeshProUGUI>();
        // The timer starts at 1 minute 5 seconds, which is 65 s or 3250 frames.
        Set(timer.AddComponent<Timer>(), ("_minutes", 1), ("_seconds", 5));
        // The MainCamera tag is what Camera.main matches.
        MainCamera = new GameObject("Main Camera") { tag = "MainCamera" }.AddComponent<Camera>();
        var virtualCamera = new GameObject("Virtual Camera");
        VirtualCamera = virtualCamera.AddComponent<CinemachineVirtualCamera>();
        Noise = VirtualCamera.AddCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        virtualCamera.AddComponent<CinemachineShake>();
        FreeLook = new GameObject("Free Look").AddComponent<CinemachineFreeLook>();
        Sample = new GameObject("Dropdown Sample").AddComponent<DropdownSample>();
        SampleText = new GameObject("Text").AddComponent<TextMeshProUGUI>();
        Plain = new GameObject("Dropdown").AddComponent<TMP_Dropdown>();
        WithPlaceholder = new GameObject("Dropdown With Placeholder").AddComponent<TMP_Dropdown>();
        // A value of -1 on the dropdown with a placeholder stands for no selection, the state that
        // Click(0, -1) sets again.
        WithPlaceholder.value = -1;
        Set(Sample, ("text", SampleText), ("dropdownWithoutPlaceholder", Plain), ("dropdownWithPlaceholder", WithPlaceholder));
        // StartHost spawns every object that already carries a NetworkBehaviour, with no owner.
        // The players are built after it, so each of them is spawned once, by
        // AddPlayerForConnection, with a connection.
        new GameObject("Network Manager").AddComponent<NetworkManager>().StartHost();
        Player = BuildPlayer(out PlayerNick);
        // The host's own connection makes Player the local player; Other gets a fresh connection,
        // so its behaviours keep isLocalPlayer false.
        NetworkServer.AddPlayerForConnection(NetworkClient.connection, Player);
        Other = BuildPlayer(out OtherNick);
        NetworkServer.AddPlayerForConnection(new NetworkConnection(), Other);
    }

    /// <summary>
    /// Children are added in a fixed order that the tests index by number: Head 0, Body 1 and
    /// Nickname 2 under the player, and Body Visual 0 under Body.
    /// </summary>
    GameObject BuildPlayer(out TMP_Text nick)
    {
        var player = new GameObject("Player") { tag = "Player", layer = PlayerLayer };
        player.AddComponent<CharacterController>();
        player.AddComponent<Animator>();
        player.AddComponent<AudioSource>();
        player.AddComponent<RoomPlayer>();
        var movement = player.AddComponent<PlayerMovement>();
        var shooting = player.AddComponent<PlayerShooting>();
        var death = player.AddComponent<Death>();
        Set(player.AddComponent<CubeSpawner>(), ("_cubePrefab", _cube));
        var nickName = player.AddComponent<NickNameInitializer>();
        // Head sits 0.6 above the player, so with the player at y 1 it is at y 1.6.
        var head = Child(player.transform, "Head", new(0f, 0.6f, 0f));
        var body = Child(player.transform, "Body", default);
        var visual = Child(body, "Body Visual", default).gameObject;
        var gun = Child(head, "Gun", new(0.3f, -0.2f, 0.5f));
        var particles = Child(gun, "Particles", default).gameObject.AddComponent<ParticleSystem>();
        var label = Child(player.transform, "Nickname", new(0f, 1.3f, 0f)).gameObject;
        nick = label.AddComponent<TextMeshProUGUI>();
        label.AddComponent<LookAtCamera>();
        Set(movement, ("_headTransform", head), ("_bodyTransform", body), ("_bodyVisualGameObject", visual));
        Set(shooting, ("_range", 100f), ("_particleSystem", particles), ("_projectile", _projectile),
            ("_ingorLayer", (LayerMask)(1 << PlayerLayer)), ("_coolDown", 0.5f));
        Set(death, ("_body", visual));
        Set(nickName, ("_nickName", nick));
        return player;
    }

    static GameObject Box(string name, Vector3 position, Vector3 size, bool trigger = false, string tag = "Untagged")
    {
        var box = new GameObject(name) { tag = tag };
        box.transform.position = position;
        var collider = box.AddComponent<BoxCollider>();
        collider.size = size;
        collider.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// The parent is set before localPosition, so the given position ends up relative to the
    /// parent.
    /// </summary>
    static Transform Child(Transform parent, string name, Vector3 localPosition)
    {
        var child = new GameObject(name).transform;
        child.parent = parent;
        child.localPosition = localPosition;
        return child;
    }

    // Serialized fields, set as the engine's loader sets them.
    static void Set(object target, params (string field, object value)[] fields)
    {
        // Only non-public instance fields are looked up. A name that is not found makes GetField
        // return null, and SetValue then throws NullReferenceException.
        foreach (var (field, value) in fields)
            target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic).SetValue(target, value);
    }

    public void Play(int frames, params KeyCode[] keys)
    {
        // Stops early, partway through the count, once the server has stopped.
        for (int i = 0; i < frames && NetworkServer.active; i++)
            Engine.PlayFrame(keys);
    }

    /// <summary>
    /// Only active objects are searched, so the inactive prefab is left out and only spawned
    /// copies, which keep the name Cube, are counted.
    /// </summary>
    public GameObject[] Cubes => UnityEngine.Object.FindObjectsOfType<BoxCollider>().Select(c => c.gameObject).Where(g => g.name == "Cube").ToArray();

    public string Click(int plain, int withPlaceholder)
    {
        Plain.value = plain;
        WithPlaceholder.value = withPlaceholder;
        // The dropdown values are set before OnButtonClick and the text is read after it, so the
        // returned string is what that click wrote.
        Sample.OnButtonClick();
        return SampleText.text;
    }

    public string Status()
    {
        var animator = Player.GetComponent<Animator>();
        var audio = Player.GetComponent<AudioSource>();
        // Lists only those of the four named Animator bools that are true, in the given order; a
        // name that was never set reads as false.
        string Bools() => string.Join(" ", new[] { "Walk", "Run", "Idle", "Death" }.Where(animator.GetBool));
        return $"player {PlayerNick.text} {Player.transform.position} grounded {Player.GetComponent<CharacterController>().isGrounded} [{Bools()}] " +
            $"| audio {audio.isPlaying} pitch {audio.pitch} volume {audio.volume:0.00} | cursor {Cursor.lockState} | free look {FreeLook.enabled} " +
            $"shake {Noise.m_AmplitudeGain} | timer {Timer.text} | trap {(Trap.material.color == Color.red ? "red" : "green")} spikes {Spikes.activeSelf} " +
            $"| cubes {Cubes.Length} | player {OtherNick.text} {Other.transform.position} | server {NetworkServer.active}";
    }
}
