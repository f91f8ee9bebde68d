using Mirror;
using UnityEngine;

public class Trigger : NetworkBehaviour
{
    // Reference to the cube prefab to instantiate
    [SerializeField] private GameObject _cubePrefab;

    // Handle trigger collisions
    [Server]
    private void OnTriggerEnter(Collider other)
    {
        if (other.CompareTag("Player"))
        {
            CreateCube(other.transform);
        }
    }

    // Method to handle the cube creation (server)
    [Server]
    private void CreateCube(Transform playerTransform)
    {
        if (_cubePrefab != null)
        {
            // Instantiate the cube (server)
            NetworkServer.Spawn(Instantiate(_cubePrefab, playerTransform.position + new Vector3(0f, 0f, 2f), playerTransform.rotation));
        }
    }
}
