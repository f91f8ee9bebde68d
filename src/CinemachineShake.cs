/*
 * Shakes a Cinemachine virtual camera by setting the amplitude gain of its Perlin noise stage,
 * then a coroutine sets the gain back to zero once the given time has passed.
 */
using Cinemachine;
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(CinemachineVirtualCamera))]
public class CinemachineShake : MonoBehaviour
{
    private CinemachineVirtualCamera _virtualCamera;

    private float _shakeTimer;

    void Start()
    {
        _virtualCamera = GetComponent<CinemachineVirtualCamera>();
    }

    public void ShakeCamera(float intensity, float time)
    {
        // The virtual camera needs a Basic Multi Channel Perlin noise stage; without one this
        // lookup yields null.
        CinemachineBasicMultiChannelPerlin virtualCameraNoise = _virtualCamera.GetCinemachineComponent<CinemachineBasicMultiChannelPerlin>();
        virtualCameraNoise.m_AmplitudeGain = intensity;
        _shakeTimer = time;
        // Each call starts its own reset coroutine, which waits for the value of _shakeTimer it
        // reads when it starts.
        StartCoroutine(StopShakingForTimer(virtualCameraNoise));
    }

    IEnumerator StopShakingForTimer(CinemachineBasicMultiChannelPerlin perlin)
    {
        yield return new WaitForSeconds(_shakeTimer);
        perlin.m_AmplitudeGain = 0;
    }
}
