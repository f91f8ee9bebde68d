/*
 * Shows each player's name label as their netId. The owning client asks the server to set the
 * name, the server stores it in a SyncVar and sends it to clients by RPC, and clients that join
 * later read the synced value when they start.
 */
using Mirror;
using TMPro;
using UnityEngine;
using UnityEngine.Serialization;

public class NickNameInitializer : NetworkBehaviour
{
    [SerializeField] TMP_Text _nickName;
    [SyncVar] private string _playerName;

    public override void OnStartClient()
    {
        // Covers clients that join after the RPC was sent.
        _nickName.text = _playerName;
    }

    public override void OnStartAuthority()
    {
        CmdChangeNick(netId.ToString());
    }

    [Command]
    private void CmdChangeNick(string nickName)
    {
        _playerName = nickName;
        RpcVisibleNick(_playerName);
    }
    
    [ClientRpc]
    private void RpcVisibleNick(string nickName)
    {
        _nickName.text = nickName;
    }
}
