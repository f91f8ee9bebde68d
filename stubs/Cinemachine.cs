// A plain stand-in for Cinemachine, not Cinemachine: an enabled camera puts the main camera at its Follow
// target each LateUpdate, as the brain does. Only the members the scripts and the example call.
using UnityEngine;

namespace Cinemachine;

public class CinemachineVirtualCameraBase : MonoBehaviour
{
    public Transform Follow, LookAt;

    protected void LateUpdate()
    {
        if (Follow != null)
            Camera.main.transform.position = Follow.position;
    }
}

public class CinemachineVirtualCamera : CinemachineVirtualCameraBase
{
    object _component;

    public T AddCinemachineComponent<T>() where T : new()
    {
        _component = new T();
        return (T)_component;
    }

    public T GetCinemachineComponent<T>() => _component is T component ? component : default;
}

public class CinemachineFreeLook : CinemachineVirtualCameraBase { }

public class CinemachineBasicMultiChannelPerlin
{
    public float m_AmplitudeGain;
}
