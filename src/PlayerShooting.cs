/*
 * Handles hitscan shooting for the local player. Holding Fire1 casts a ray from the main camera.
 * On a hit, the client aims and plays its particle effect, shakes the camera and asks the server
 * to spawn a short-lived projectile at the hit point. A coroutine blocks further shots for
 * _coolDown seconds. Shoot and Update rely on references cached in OnStartLocalPlayer and
 * OnStartAuthority.
 */
using System.Collections;
using Cinemachine;
using Mirror;
using UnityEngine;

[RequireComponent(typeof(Animator), typeof(AudioSource))]
public class PlayerShooting : NetworkBehaviour
{
    [SerializeField] private GameObject _gun;
    [SerializeField] private float _range;
    [SerializeField] private ParticleSystem _particleSystem;
    [SerializeField] private GameObject _projectile;
    [SerializeField] private LayerMask _ingorLayer;
    [SerializeField] private float _coolDown;
    [SerializeField] private float _shakeIntensity = 2f;
    [SerializeField] private float _shakeTimer = 0.2f;
    
    private Camera _fpsCamera;
    private CinemachineVirtualCamera _virtualCamera;
    private CinemachineShake _shake;
    private Animator _animator;
    private AudioSource _audioSource;
    private bool _canShoot = true;

    public override void OnStartLocalPlayer()
    {
        _fpsCamera = Camera.main;
    }

    public override void OnStartAuthority()
    {
        _virtualCamera = FindObjectOfType<CinemachineVirtualCamera>();
        _shake = _virtualCamera.GetComponent<CinemachineShake>();
        _animator = GetComponent<Animator>();
        _audioSource = GetComponent<AudioSource>();
        _audioSource.volume = 0.05f;
        // These override the inspector values, so once authority starts the shake uses intensity 5
        // for 0.2 seconds.
        _shakeIntensity = 5f;
        _shakeTimer = 0.2f;
    }

    private void Update()
    {
        if(!isLocalPlayer)
        {
            return;
        }

        if (Input.GetButton("Fire1") && _canShoot)
        {
            Shoot();
            _audioSource.Play();
            _animator.SetTrigger("Shoot");
            // The sound, the animation and the cooldown all run even when the raycast misses.
            StartCoroutine(CoolDown());
        }
    }

    private IEnumerator CoolDown()
    {
        _canShoot = false;
        yield return new WaitForSeconds(_coolDown);
        _canShoot  = true;
    }

    private void Shoot()
    {
        // Inverting the mask makes the ray hit every layer except those in _ingorLayer.
        if (Physics.Raycast(_fpsCamera.transform.position, _fpsCamera.transform.forward, out var hit,  _range, ~_ingorLayer))
        {
            var direction = hit.point - _fpsCamera.transform.position;
            _particleSystem.transform.rotation = Quaternion.LookRotation(direction);
            _shake.ShakeCamera(_shakeIntensity, _shakeTimer);
            _particleSystem.Play();
            CreateCumBoom(hit.point);
        }
    }

    [Command]
    private void CreateCumBoom(Vector3 point)
    {
        GameObject go = Instantiate(_projectile, point, Quaternion.identity);
        NetworkServer.Spawn(go);
        // The 0.1-second lifetime gives any trigger on the spawned object only a brief window to
        // react.
        Destroy(go, 0.1f);
    }
}
