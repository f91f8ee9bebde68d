// A plain stand-in for Mirror, not Mirror: host mode in one process, so a Command or ClientRpc call runs in place.
// Only the members the scripts and the example call.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Mirror;

public class CommandAttribute : Attribute { }
public class ClientRpcAttribute : Attribute { }
public class SyncVarAttribute : Attribute { }
public class ServerAttribute : Attribute { }
public class ServerCallbackAttribute : Attribute { }
public class ClientCallbackAttribute : Attribute { }

public class NetworkBehaviour : MonoBehaviour
{
    public bool isLocalPlayer { get; internal set; }
    public uint netId => GetComponent<NetworkIdentity>().netId;
    public virtual void OnStartServer() { }
    public virtual void OnStartClient() { }
    public virtual void OnStartAuthority() { }
    public virtual void OnStartLocalPlayer() { }
    public virtual void OnStopLocalPlayer() { }
}

public class NetworkIdentity : Component
{
    public uint netId { get; internal set; }
}

public class NetworkConnection
{
    public NetworkIdentity identity { get; internal set; }
}

public static class NetworkClient
{
    public static NetworkConnection connection { get; internal set; }
}

public static class NetworkServer
{
    static uint _lastNetId;
    internal static readonly List<GameObject> spawned = new();
    public static bool active { get; internal set; }
    public static Dictionary<int, NetworkConnection> connections { get; } = new();

    public static void Spawn(GameObject obj) => Spawn(obj, null);

    public static void AddPlayerForConnection(NetworkConnection conn, GameObject player)
    {
        // Connections are keyed by the dictionary's count at the time of adding, unlike Mirror,
        // which keys them by the connection's connectionId.
        connections[connections.Count] = conn;
        Spawn(player, conn);
    }

    static void Spawn(GameObject obj, NetworkConnection owner)
    {
        // A missing NetworkIdentity is added and NetworkServer.active is not checked, unlike
        // Mirror, whose Spawn logs an error and returns in both cases.
        var identity = obj.GetComponent<NetworkIdentity>() ?? obj.AddComponent<NetworkIdentity>();
        identity.netId = ++_lastNetId;
        spawned.Add(obj);
        var behaviours = obj.GetComponents<NetworkBehaviour>();
        foreach (var behaviour in behaviours)
            behaviour.OnStartServer();
        var host = NetworkClient.connection;
        if (owner != null)
        {
            owner.identity = identity;
            NetworkClient.connection = owner;
        }
        foreach (var behaviour in behaviours)
            behaviour.OnStartClient();
        if (owner != null)
            foreach (var behaviour in behaviours)
                behaviour.OnStartAuthority();
        if (owner != null && owner == host)
            foreach (var behaviour in behaviours)
            {
                behaviour.isLocalPlayer = true;
                behaviour.OnStartLocalPlayer();
            }
        NetworkClient.connection = host;
    }
}

public class NetworkManager : MonoBehaviour
{
    public static NetworkManager singleton { get; private set; }

    public void StartHost()
    {
        singleton = this;
        NetworkServer.active = true;
        NetworkServer.connections.Clear();
        NetworkServer.spawned.Clear();
        NetworkClient.connection = new NetworkConnection();
        foreach (var obj in FindObjectsOfType<NetworkBehaviour>().Select(b => b.gameObject).Distinct().ToList())
            NetworkServer.Spawn(obj);
    }

    public void StopServer()
    {
        NetworkServer.active = false;
        foreach (var obj in NetworkServer.spawned)
        {
            foreach (var behaviour in obj.GetComponents<NetworkBehaviour>().Where(b => b.isLocalPlayer))
                behaviour.OnStopLocalPlayer();
            Destroy(obj);
        }
        NetworkServer.spawned.Clear();
    }
}
