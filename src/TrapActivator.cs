/*
 * The server uses trigger events to track whether an object with PlayerMovement is inside. While
 * one is inside and _canActivate is true, Update clears the flag and tells all clients to activate
 * the trap. Each client turns the marker red and sets the trap's active state to _state. After
 * _duration seconds it sets the opposite state, and after _coolDown more seconds it sets
 * _canActivate back to true and turns the marker green. With the defaults, the trap can fire again
 * after 16 seconds.
 */
using System.Collections;
using Mirror;
using UnityEngine;

public class TrapActivator : NetworkBehaviour
{
    [SerializeField] private GameObject _trap;
    
    [SerializeField] private float _duration = 1f;
    [SerializeField] private float _coolDown = 15f;
    [SerializeField] private bool _state;
    
    /// <summary>
    /// Cleared in Update as soon as the trap fires, so it fires only once per cooldown; it is set
    /// back to true inside the RPC-started CoolDown coroutine.
    /// </summary>
    [SyncVar] private bool _canActivate = true; 
    /// <summary>
    /// Set by any entering object with PlayerMovement and cleared by any one that exits.
    /// </summary>
    [SyncVar] private bool _playerNearby;

    private Renderer _renderer;

    void Start()
    {
        _renderer = GetComponent<Renderer>();
    }
    
    [ServerCallback]
    void Update()
    {
        if (_playerNearby && _canActivate)
        {
            _canActivate = false;
            RpcActivateTrap();
        }
    }

    [ClientRpc]
    private void RpcActivateTrap()
    {
        // Reading Renderer.material gives this renderer its own material instance, so the color
        // change affects only this object.
        _renderer.material.shader = Shader.Find("Unlit");
        _renderer.material.SetColor("_Color", Color.red);
        _trap.SetActive(_state);
        StartCoroutine(ActivateTrapForDuration());
    }
    
    IEnumerator ActivateTrapForDuration()
    {
        yield return new WaitForSeconds(_duration);
        
        // Sets the opposite of the state that was set when the trap was activated.
        _trap.SetActive(!_state);
        
        StartCoroutine(CoolDown());
    }

    IEnumerator CoolDown()
    {
        yield return new WaitForSeconds(_coolDown);

        _canActivate = true;
        
        _renderer.material.shader = Shader.Find("Unlit");
        _renderer.material.SetColor("_Color", Color.green);
    }

    [ServerCallback]
    private void OnTriggerEnter(Collider other)
    {
        if (other.TryGetComponent<PlayerMovement>(out var result))
        {
            _playerNearby = true;
        }
    }

    [ServerCallback]
    private void OnTriggerExit(Collider other)
    {
        if (other.TryGetComponent<PlayerMovement>(out var result))
        {
            _playerNearby = false;
        }
    }
}
