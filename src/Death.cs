/*
 * Returns the local player to where they started after they touch a trigger tagged KillBox. On the
 * owning client, Respawn turns off movement and the CharacterController, switches to the
 * third-person camera and shows the body. After _duration seconds, WaitForRespawn moves the player
 * to the saved start position and switches the camera back. After another _duration seconds, Wait
 * restores control and hides the body. With the default of 2, the player is out of control for 4
 * seconds.
 */
using System.Collections;
using Mirror;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class Death : NetworkBehaviour
{
    [SerializeField] private float _duration = 2f;
    [SerializeField] private PlayerShooting _playerShooting;
    [SerializeField] private Transform _thirdPersonPoint;
    [SerializeField] private GameObject _body;

    private Vector3 _startPosition;

    private PlayerMovement _playerMovement;
    private CharacterController _characterController;
    private Animator _animator;
    
    public override void OnStartAuthority()
    {
        // Recorded once, when authority is gained, so every respawn goes back to the original
        // spawn point.
        _startPosition = transform.position;
        _playerMovement = GetComponent<PlayerMovement>();
        _characterController = GetComponent<CharacterController>();
        _animator = GetComponent<Animator>();
    }

    [ClientCallback]
    private void OnTriggerEnter(Collider other)
    {
        // Only the owning client handles its own death; copies of other players ignore the
        // trigger.
        if (!isLocalPlayer) { return; }
        
        if (other.CompareTag("KillBox"))
        {
            Respawn();
        }
    }

    private void Respawn()
    {
        _playerMovement.KillPlayer();
        _playerMovement.EnableThirdCamera();
        _playerMovement.enabled = false;
        // A CharacterController that stays enabled can override the transform.position assignment
        // made in WaitForRespawn, so it is disabled until Wait turns it back on.
        _characterController.enabled = false;
        _body.SetActive(true);
        StartCoroutine(WaitForRespawn());
    }

    private IEnumerator WaitForRespawn()
    {
        yield return new WaitForSeconds(_duration);
        
        transform.position = _startPosition;
        _playerMovement.DisableThirdCamera();
        
        // The second wait gives the camera time to switch back before control returns.
        StartCoroutine(Wait());
    }
    
    private IEnumerator Wait()
    {
        yield return new WaitForSeconds(_duration);
        
        _playerMovement.enabled = true;
        _characterController.enabled = true;
        _playerMovement.ResurrectPlayer();
        _body.SetActive(false);
    }
}
