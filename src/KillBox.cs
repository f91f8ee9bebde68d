/*
 * Declares an empty network behaviour with no fields or behavior.
 */
using Mirror;
using UnityEngine;

public class KillBox : NetworkBehaviour
{
}
