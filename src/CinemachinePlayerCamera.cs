/*
 * Declares an empty MonoBehaviour component with no fields or behavior.
 */
using Cinemachine;
using Mirror;
using UnityEngine;

public class CinemachinePlayerCamera : MonoBehaviour
{
}
