/*
 * A marker component whose children's transforms RoomPlayer uses as spawn points.
 */
using Mirror;
using UnityEngine;

public class SpawnPool : MonoBehaviour
{
}
