/*
 * Each frame, turns this object so it faces the same way as the main camera, like a billboard.
 */
using UnityEngine;

public class LookAtCamera : MonoBehaviour
{
    private Camera _camera;

    private void Start()
    {
        _camera = Camera.main;
    }

    void Update()
    {
        transform.forward = _camera.transform.forward;
    }
}
