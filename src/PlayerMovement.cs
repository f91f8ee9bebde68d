/*
 * Drives a local player character: input from a key-binding object sets horizontal speed, animator
 * flags and facing, while a separate velocity vector carries gravity, jumps, friction and pushes
 * from AddVelocity. Each frame Update runs Gravity, Friction and then Move in that order, so a
 * grounded downward velocity is cleared before friction decays the horizontal parts and Move
 * applies both displacements. FixedUpdate fades footstep audio in or out from the same input and
 * vertical velocity. The update methods return early on non-local copies, and the local copy needs
 * OnStartLocalPlayer to run first so its bindings, controller and camera fields are set.
 */
using Cinemachine;
using Mirror;
using UnityEngine;

[RequireComponent(typeof(CharacterController), typeof(Animator), typeof(AudioSource))]
public class PlayerMovement : NetworkBehaviour
{
    [SerializeField] Transform _headTransform;
    [SerializeField] Transform _bodyTransform;
    [SerializeField] GameObject _bodyVisualGameObject;
    [SerializeField] float _speed = 5f;
    [SerializeField] float _jumpHeight = 1f;
    [SerializeField] float _runSpeed = 8f;
    [SerializeField] float _friction = 1f;

    AudioSource _audioSource;
    Camera _mainCamera;
    CinemachineVirtualCamera _mainVirtualCamera;
    CinemachineFreeLook _mainFreeLook;
    CharacterController _characterController;
    Vector3 _velocity;
    Vector2 _movement;
    PlayerKeyBinds _playerKeyBinds;
    Vector3 _playerVelocity;
    bool _groundedPlayer = true;
    float _currentSpeed;
    float _gravityValue = -9.81f;
    Animator _animator;
    bool _isVisibleCursor = false;
    [SyncVar]
    bool _isDead = false;
    public override void OnStartLocalPlayer()
    {
        _mainVirtualCamera = Object.FindObjectOfType<CinemachineVirtualCamera>();
        _mainFreeLook = Object.FindObjectOfType<CinemachineFreeLook>();
        _mainVirtualCamera.Follow = _headTransform;
        _mainFreeLook.Follow = _bodyTransform;
        _mainFreeLook.LookAt = _headTransform;
        // The player starts in the first-person virtual camera, and the free-look rig is only
        // switched on by EnableThirdCamera.
        _mainFreeLook.enabled = false;
        _characterController = GetComponent<CharacterController>();
        _animator = GetComponent<Animator>();
        _playerKeyBinds = new PlayerKeyBinds();
        _playerKeyBinds.Enable();
        _mainCamera = Camera.main;
        // Hides the player's own body visual on the local machine so the head-mounted camera does
        // not see it.
        _bodyVisualGameObject.SetActive(false);
        Cursor.lockState = CursorLockMode.Locked;
        Cursor.visible = _isVisibleCursor;
        _audioSource = GetComponent<AudioSource>();
    }
    public override void OnStopLocalPlayer()
    {
        Cursor.lockState = CursorLockMode.None;
        Cursor.visible = true;
    }
    private void FixedUpdate()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        AudioService();
    }
    private void Update()
    {
        if (!isLocalPlayer)
        {
            return;
        }
        // The menu binding toggles between a locked, hidden cursor and a free, visible one.
        if (_playerKeyBinds.Player.MenuControls.triggered)
        {
            if (Cursor.lockState == CursorLockMode.Locked)
            {
                Cursor.lockState = CursorLockMode.None;
                Cursor.visible = true;
            }
            else
            {
                Cursor.lockState = CursorLockMode.Locked;
                Cursor.visible = false;
            }
        }
        Gravity();
        Friction();
        Move();
    }
    void Gravity()
    {
        // The reset happens only when grounded and moving down, so a jump's upward speed survives,
        // and _groundedPlayer here is the value stored by the previous Move call.
        if (_groundedPlayer && _playerVelocity.y < 0)
        {
            _playerVelocity.y = 0f;
        }
    }
    public void EnableThirdCamera()
    {
        _mainFreeLook.enabled = true;
        _mainVirtualCamera.enabled = false;
    }
    public void DisableThirdCamera()
    {
        _mainFreeLook.enabled = false;
        _mainVirtualCamera.enabled = true;
    }
    void Friction()
    {
        // The t value is deltaTime times _friction, so at 60 fps and friction 1 each frame keeps
        // about 98.3% of horizontal speed, for example x going from 10 to 9.83, while y is left to
        // Gravity and Move.
        _playerVelocity.x = Mathf.Lerp(_playerVelocity.x, 0, Time.deltaTime * _friction);
        _playerVelocity.z = Mathf.Lerp(_playerVelocity.z, 0, Time.deltaTime * _friction);
    }
    public Vector2 GetMovementInput()
    {
        return _playerKeyBinds.Player.Movement.ReadValue<Vector2>();
    }
    bool IsJump()
    {
        return _playerKeyBinds.Player.Jump.ReadValue<float>() > 0f;
    }
    bool IsRunning()
    {
        return _playerKeyBinds.Player.Run.ReadValue<float>() > 0f;
    }
    bool IsWalking()
    {
        return _playerKeyBinds.Player.Movement.ReadValue<Vector2>().sqrMagnitude > 0f;
    }
    // Method to add velocity to the player
    public void AddVelocity(Vector3 velocity)
    {
        _playerVelocity += velocity;
        // The clamp limits the whole vector, vertical part included, to length 10; adding (8, 0,
        // 8) to zero gives length about 11.3, scaled to about 7.07 per axis.
        _playerVelocity = Vector3.ClampMagnitude(_playerVelocity, 10);
    }
    public void KillPlayer()
    {
        _isDead = true;
        _animator.SetBool("Walk", false);
        _animator.SetBool("Idle", false);
        _animator.SetBool("Run", false);
        _animator.SetBool("Death", true);
    }
    public void ResurrectPlayer()
    {
        _isDead = false;
        _animator.SetBool("Walk", false);
        _animator.SetBool("Idle", true);
        _animator.SetBool("Run", false);
        _animator.SetBool("Death", false);
    }
    public void AudioService()
    {
        // Steps sound only while vertical speed is strictly between 0 and 1 in size; a grounded
        // walker keeps a small negative y because Move adds gravity after Gravity clears it, about
        // -0.16 at 60 fps, while a jump or fall faster than 1 fades the sound out.
        if (IsWalking() && IsRunning() && Mathf.Abs(_playerVelocity.y) < 1 && Mathf.Abs(_playerVelocity.y) > 0f)
        {
            if (!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }
            // Lerp(0, 1, t) equals t here, so volume rises by deltaTime on each fixed step.
            _audioSource.volume += Mathf.Lerp(0, 1, Time.deltaTime);
            _audioSource.pitch = 1.4f;
        }
        else if (IsWalking() && Mathf.Abs(_playerVelocity.y) < 1 && Mathf.Abs(_playerVelocity.y) > 0f)
        {
            if (!_audioSource.isPlaying)
            {
                _audioSource.Play();
            }
            _audioSource.volume += Mathf.Lerp(0, 1, Time.deltaTime);
            _audioSource.pitch = 1f;
        }
        else
        {
            // The fade-out runs four times faster than the fade-in, and it only lowers the volume
            // without stopping the source.
            _audioSource.volume -= Mathf.Lerp(0, 1, Time.deltaTime * 4f);
        }
    }
    void Move()
    {
        // isGrounded reflects the controller's last Move, which was the gravity move from the
        // previous frame.
        _groundedPlayer = _characterController.isGrounded;
        // Determine the current speed
        if (IsWalking() && IsRunning())
        {
            _currentSpeed = _runSpeed;
            _animator.SetBool("Walk", false);
            _animator.SetBool("Idle", false);
            _animator.SetBool("Run", true);
        }
        else if (IsWalking())
        {
            _currentSpeed = _speed;
            _animator.SetBool("Walk", true);
            _animator.SetBool("Idle", false);
            _animator.SetBool("Run", false);
        }
        else
        {
            // _currentSpeed keeps its previous value when idle, but the movement vector is zero
            // with no input, so no displacement results.
            _animator.SetBool("Walk", false);
            _animator.SetBool("Idle", true);
            _animator.SetBool("Run", false);
        }
        // Get the input from the player
        Vector2 input = GetMovementInput();
        // Calculate the movement direction
        Vector3 movement = _mainCamera.transform.forward * input.y + _mainCamera.transform.right * input.x;
        movement.y = 0f;
        // Flattening and then normalizing keeps speed the same whatever the camera pitch and stops
        // diagonal input from moving faster than straight input.
        movement.Normalize();
        // The body's yaw always follows the camera, even when standing still.
        _bodyTransform.rotation = Quaternion.Euler(0f, _mainCamera.transform.eulerAngles.y, 0f);
        // Move the player
        _characterController.Move(movement * _currentSpeed * Time.deltaTime);
        // Handle jumping
        if (IsJump() && _groundedPlayer)
        {
            // With _jumpHeight 1 and gravity -9.81 this gives sqrt(29.43), about 5.42 units per
            // second, which reaches a peak of about 1.5 units.
            _playerVelocity.y = Mathf.Sqrt(_jumpHeight * -3f * _gravityValue);
        }
        // Apply gravity
        _playerVelocity.y += _gravityValue * Time.deltaTime;
        // Move the player with gravity
        _characterController.Move(_playerVelocity * Time.deltaTime);
    }
}
