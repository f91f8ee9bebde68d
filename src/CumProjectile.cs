/*
 * Pushes players away from this object: a trigger hit on the server picks the direction, and a
 * client RPC applies it as added velocity.
 */
using Mirror;
using UnityEngine;

public class CumProjectile : NetworkBehaviour
{
    [SerializeField] private float _projectilePower = 10f;

    [ServerCallback]
    private void OnTriggerEnter(Collider other)
    {
        if(!NetworkServer.active)
        {
            return;
        }

        if(other.TryGetComponent(out PlayerMovement playerMovement))
        {
            // Normalizing makes the push strength independent of distance; for example, an offset
            // of (3,0,4) becomes (0.6,0,0.8) before scaling by _projectilePower.
            Vector3 pushDirection = playerMovement.transform.position - transform.position;
            pushDirection.Normalize();
            ForcePlayer(playerMovement, pushDirection);
        }
    }

    [ClientRpc]
    private void ForcePlayer(PlayerMovement playerMovement, Vector3 pushDirection)
    {
        playerMovement.AddVelocity(pushDirection * _projectilePower);
    }
}
