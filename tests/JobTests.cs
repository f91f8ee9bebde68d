using System.Linq;
using Cinemachine;
using Mirror;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test builds the example's scene and plays frames with keys held, as the program joins the scripts.
public class JobTests
{
    /// <summary>
    /// xUnit makes a new instance for each test, so each test gets a fresh Scene, which clears the
    /// engine's lists as it is built.
    /// </summary>
    readonly Scene _scene = new Scene();
    void Play(int frames, params KeyCode[] keys) => _scene.Play(frames, keys);
    Vector3 Position => _scene.Player.transform.position;
    bool Is(string name) => _scene.Player.GetComponent<Animator>().GetBool(name);
    int Projectiles => Object.FindObjectsOfType<CumProjectile>().Length;

    [Fact]
    public void WalksAndRunsAlongTheCameraAndJumps()
    {
        _scene.MainCamera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        // With the camera turned 180° about y, W walks toward −z. Reaching −5 after 50 frames is 5
        // units per second, and running 50 more frames to −13 is 8 units per second.
        Play(50, KeyCode.W);
        Assert.Equal(-5f, Position.z, 1);
        Assert.True(Is("Walk"));
        // Child 1 is Body, which is expected to turn to the camera's yaw.
        Assert.Equal(180f, _scene.Player.transform.GetChild(1).eulerAngles.y);
        Play(50, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(-13f, Position.z, 1);
        Assert.True(Is("Run"));
        Play(10, KeyCode.Space);
        Assert.True(Position.y > 1.5f);
        Play(50);
        Assert.Equal(1f, Position.y);
        Assert.True(Is("Idle"));
    }

    [Fact]
    public void NoJumpWhileInTheAir()
    {
        // After the first frame, the loop samples the height after every frame, and a single jump
        // is expected to peak between 2 and 2.6.
        Play(1);
        float highest = 0f;
        for (int i = 0; i < 40; i++, highest = System.Math.Max(highest, Position.y))
            Play(1, KeyCode.Space);
        Assert.InRange(highest, 2f, 2.6f);
    }

    [Fact]
    public void CursorLocksAndEscapeTogglesIt()
    {
        Assert.Equal((CursorLockMode.Locked, false), (Cursor.lockState, Cursor.visible));
        Play(1, KeyCode.Escape);
        Assert.Equal((CursorLockMode.None, true), (Cursor.lockState, Cursor.visible));
        // The empty frame releases Escape, since GetKeyDown needs the key to be up in the previous
        // frame.
        Play(1);
        Play(1, KeyCode.Escape);
        Assert.Equal(CursorLockMode.Locked, Cursor.lockState);
    }

    [Fact]
    public void FootstepsFollowWalkingRunningAndTheAir()
    {
        var audio = _scene.Player.GetComponent<AudioSource>();
        Play(20, KeyCode.W);
        Assert.True(audio.isPlaying && audio.pitch == 1f && audio.volume > 0.3f);
        Play(20, KeyCode.W, KeyCode.LeftShift);
        Assert.Equal(1.4f, audio.pitch);
        float volume = audio.volume;
        Play(5, KeyCode.W, KeyCode.Space);
        Assert.True(audio.volume < volume);
        Play(40);
        Assert.Equal(0f, audio.volume);
    }

    [Fact]
    public void PlayerCameraFollowsTheHead()
    {
        var head = _scene.Player.transform.GetChild(0);
        Assert.Equal(head, _scene.VirtualCamera.Follow);
        Assert.Equal((_scene.Player.transform.GetChild(1), head), (_scene.FreeLook.Follow, _scene.FreeLook.LookAt));
        Assert.False(_scene.FreeLook.enabled);
        Assert.False(_scene.Player.transform.GetChild(1).GetChild(0).gameObject.activeSelf);
        Play(1);
        Assert.Equal(head.position, _scene.MainCamera.transform.position);
    }

    [Fact]
    public void ShotHitsTheWallShakesAndSpawnsAProjectile()
    {
        Play(1);
        Play(1, KeyCode.Mouse0);
        var particles = Object.FindObjectOfType<ParticleSystem>();
        Assert.True(particles.isPlaying);
        Assert.Equal(new Vector3(0f, 0f, 1f), particles.transform.rotation * new Vector3(0f, 0f, 1f));
        // The spawn point (0, 1, 0) plus the head offset 0.6 gives y 1.6. The wall is centred at z
        // 20 and is 1 deep, so its near face is at 19.5.
        Assert.Equal(new Vector3(0f, 1.6f, 19.5f), Object.FindObjectOfType<CumProjectile>().transform.position);
        Assert.Equal(5f, _scene.Noise.m_AmplitudeGain);
        Assert.True(Is("Shoot") && _scene.Player.GetComponent<AudioSource>().isPlaying);
        // Six frames, 0.12 s, are expected to be enough for the projectile to be gone.
        Play(6);
        Assert.Equal(0, Projectiles);
    }

    [Fact]
    public void NoSecondShotWithinTheCoolDown()
    {
        Play(1);
        // The 0.5 s cooldown is 25 frames. After 20 frames the first projectile is already gone
        // and no second shot has fired; by frame 30 a second one has.
        Play(20, KeyCode.Mouse0);
        Assert.Equal(0, Projectiles);
        Play(10, KeyCode.Mouse0);
        Assert.Equal(1, Projectiles);
    }

    [Fact]
    public void ShotAtNothingSpawnsNothingAndDoesNotShake()
    {
        // Facing −z at the head's height of 1.6, the ray meets no collider: the floor's top is at
        // y 0 and the wall is behind.
        _scene.MainCamera.transform.rotation = Quaternion.Euler(0f, 180f, 0f);
        Play(1);
        Play(1, KeyCode.Mouse0);
        Assert.Equal((0, 0f), (Projectiles, _scene.Noise.m_AmplitudeGain));
    }

    [Fact]
    public void ProjectilePushesThePlayerAwayAndFrictionSlowsIt()
    {
        Play(1);
        _scene.Player.transform.position = new Vector3(0f, 1f, 18f);
        Play(1, KeyCode.Mouse0);
        Play(25);
        float first = 18f - Position.z;
        Play(25);
        // The second 25 frames must still move the player at least 0.5, but no more than the first
        // 25 frames did.
        Assert.InRange(18f - Position.z - first, 0.5f, first);
    }

    [Fact]
    public void PushIsClampedToTen()
    {
        Play(1);
        Object.FindObjectsOfType<PlayerMovement>()[0].AddVelocity(new Vector3(0f, 0f, -30f));
        Play(10);
        // Clamped to 10 units per second, 10 frames (0.2 s) move the player at most 2, where an
        // unclamped 30 would move it 6.
        Assert.InRange(Position.z, -2f, -1.5f);
    }

    [Fact]
    public void CameraShakeEndsAfterItsTime()
    {
        Play(1);
        _scene.VirtualCamera.GetComponent<CinemachineShake>().ShakeCamera(3f, 0.5f);
        // 0.5 s is 25 frames, so the gain is still 3 after 20 frames and back to 0 by 30.
        Play(20);
        Assert.Equal(3f, _scene.Noise.m_AmplitudeGain);
        Play(10);
        Assert.Equal(0f, _scene.Noise.m_AmplitudeGain);
    }

    [Fact]
    public void KillBoxKillsAndRespawnsThePlayer()
    {
        var movement = _scene.Player.GetComponent<PlayerMovement>();
        var body = _scene.Player.transform.GetChild(1).GetChild(0).gameObject;
        // Walking −x at 5 units per second for 90 frames reaches about x −9. The kill box spans
        // −11 to −9, so with the controller's half width of 0.5 the overlap starts below x −8.5.
        Play(90, KeyCode.A);
        Assert.True(Is("Death") && _scene.FreeLook.enabled && !_scene.VirtualCamera.enabled && body.activeSelf);
        Assert.False(movement.enabled || _scene.Player.GetComponent<CharacterController>().enabled);
        // After 100 more frames, 2 s, the player is back at spawn point 0 but still cannot move;
        // another 2 s restore movement.
        Play(100);
        Assert.Equal(new Vector3(0f, 1f, 0f), Position);
        Assert.True(_scene.VirtualCamera.enabled && !_scene.FreeLook.enabled && !movement.enabled);
        Play(100);
        Assert.True(movement.enabled && Is("Idle") && !Is("Death") && !body.activeSelf);
    }

    [Fact]
    public void SpaceSpawnsACubeBesideThePlayer()
    {
        Play(1);
        Play(1, KeyCode.Space);
        var cube = _scene.Cubes.Single().transform.position;
        // The cube is expected 2 units along x from the player at (0, 1, 0).
        Assert.Equal((2f, 0f), (cube.x, cube.z));
    }

    [Fact]
    public void TriggerZoneSpawnsACubeAheadOfThePlayer()
    {
        // Walking −z, the controller reaches the trigger box, which spans z −11 to −9, once z
        // drops below −8.5.
        Play(90, KeyCode.S);
        Assert.Equal(-6.6f, _scene.Cubes.Single().transform.position.z, 1);
    }

    [Fact]
    public void TrapFiresGoesBackAndFiresAgainOnlyAfterItsCoolDown()
    {
        // Walking +x, the player touches the activator (x 9 to 11) once past 8.5, while the spikes
        // at 12 to 14 stay out of reach.
        Play(90, KeyCode.D);
        Assert.True(_scene.Trap.material.color == Color.red && _scene.Spikes.activeSelf);
        // 700 frames are 14 s: by then the spikes are gone again, but the colour is still red.
        Play(700);
        Assert.True(_scene.Trap.material.color == Color.red && !_scene.Spikes.activeSelf);
        // Walking back for 20 frames leaves the activator; after 100 more frames it is green, and
        // walking in again fires the spikes.
        Play(20, KeyCode.A);
        Play(100);
        Assert.Equal(Color.green, _scene.Trap.material.color);
        Play(20, KeyCode.D);
        Assert.True(_scene.Spikes.activeSelf);
    }

    [Fact]
    public void TimerCountsDownRollsOverAndEndsTheRound()
    {
        Assert.Equal("1:5", _scene.Timer.text);
        // The 65 s run as follows: 260 frames are 5.2 s, leaving 1:0 with the seconds not
        // zero-padded; 310 frames give 0:59; 3240 frames, 64.8 s, still run; 3260 frames, 65.2 s,
        // have stopped the server and unlocked the cursor.
        Play(260);
        Assert.Equal("1:0", _scene.Timer.text);
        Play(50);
        Assert.Equal("0:59", _scene.Timer.text);
        Play(2930);
        Assert.True(NetworkServer.active);
        Play(20);
        Assert.Equal((false, CursorLockMode.None), (NetworkServer.active, Cursor.lockState));
    }

    [Fact]
    public void NicknamesShowTheirOwnNetId()
    {
        Assert.Equal(_scene.Player.GetComponent<NetworkIdentity>().netId.ToString(), _scene.PlayerNick.text);
        Assert.Equal(_scene.Other.GetComponent<NetworkIdentity>().netId.ToString(), _scene.OtherNick.text);
    }

    [Fact]
    public void PlayersMoveToTheirSpawnPoints()
    {
        var pool = Object.FindObjectOfType<SpawnPool>().transform;
        Assert.Equal((pool.GetChild(0).position, pool.GetChild(1).position), (Position, _scene.Other.transform.position));
        var third = new GameObject().AddComponent<RoomPlayer>().gameObject;
        NetworkServer.AddPlayerForConnection(new NetworkConnection(), third);
        // A third player is placed at spawn point 0 again.
        Assert.Equal(pool.GetChild(0).position, third.transform.position);
    }

    [Fact]
    public void LabelFacesAlongTheCamera()
    {
        _scene.MainCamera.transform.rotation = Quaternion.Euler(0f, 90f, 0f);
        Play(1);
        // A camera turned 90° about y faces +x, and the label is expected to face the same way.
        Assert.Equal(1f, _scene.PlayerNick.transform.forward.x, 3);
    }

    [Fact]
    public void DropdownSampleShowsTheSelectionOrTheError()
    {
        Assert.Equal("Selected values:\n1 - 2", _scene.Click(1, 2));
        // A placeholder value of −1 means nothing is selected, which gives the error text.
        Assert.Equal("Error: Please make a selection", _scene.Click(0, -1));
    }
}
