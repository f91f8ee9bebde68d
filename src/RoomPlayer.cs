/*
 * On gaining authority, the player asks the server for a spawn point among the SpawnPool's
 * children, and the server sends that position to all clients.
 */
using System.Collections.Generic;
using UnityEngine;
using Mirror;

public class RoomPlayer : NetworkBehaviour
{
    private List<Transform> _positions = new List<Transform>();
    
    public override void OnStartAuthority()
    {
        CmdSetPlayerPosition();
    }

    [Command]
    void CmdSetPlayerPosition()
    {
        GameObject spawnPool = FindObjectOfType<SpawnPool>().gameObject;
        for (int i = 0; i < spawnPool.transform.childCount; i++)
        {
            _positions.Add(spawnPool.transform.GetChild(i));
        }
        // With 3 connections and 4 spawn points the index is 2; the modulo wraps extra players
        // back to the first points.
        RpcMovePlayer(_positions[(NetworkServer.connections.Count-1) % _positions.Count].position);
    }
    
    [ClientRpc]
    void RpcMovePlayer(Vector3 position)
    {
        transform.position = position;
    }

}
