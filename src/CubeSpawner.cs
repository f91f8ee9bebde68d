/*
 * When the local player presses Space, a command has the server instantiate the cube prefab two
 * units along world X from the player and spawn it on all clients.
 */
using Mirror;
using UnityEngine;

public class CubeSpawner : NetworkBehaviour
{
    [SerializeField] private GameObject _cubePrefab;
    
    public void Update()
    {
        if (!isLocalPlayer)
            return;
        
        if (Input.GetKeyDown(KeyCode.Space))
        {
            CmdCreateCube();
        }
    }
    
    [Command]
    public void CmdCreateCube()
    {
        if (_cubePrefab != null)
        {
            GameObject obj = Instantiate(_cubePrefab, transform.position + new Vector3(2f, 0f, 0f), transform.rotation);
            NetworkServer.Spawn(obj);
        }
    }
}
