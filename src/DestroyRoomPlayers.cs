/*
 * Declares an empty network behaviour with no members or logic of its own.
 */
using Mirror;
using UnityEngine;

public class DestroyRoomPlayers : NetworkBehaviour
{
}
