// A plain stand-in for the Unity Input System, not the Input System: an action bound to keys of the
// engine stand-in's Input. Only the members the scripts call.
namespace UnityEngine.InputSystem;

public class InputAction
{
    readonly KeyCode[] _keys;
    bool _enabled;

    // One key, or four for a Vector2: up, down, left, right.
    public InputAction(params KeyCode[] keys) => _keys = keys;

    public bool triggered => _enabled && Input.GetKeyDown(_keys[0]);

    public void Enable() => _enabled = true;

    public T ReadValue<T>()
    {
        float Key(int i) => _enabled && Input.GetKey(_keys[i]) ? 1f : 0f;
        object value = _keys.Length == 4 ? new Vector2(Key(3) - Key(2), Key(0) - Key(1)) : Key(0);
        return (T)value;
    }
}
