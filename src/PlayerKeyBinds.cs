using UnityEngine;
using UnityEngine.InputSystem;

// The game's key binds, as the Input System generates them from its key-bind asset.
public class PlayerKeyBinds
{
    public PlayerActions Player = new PlayerActions();

    public void Enable()
    {
        Player.Movement.Enable();
        Player.Jump.Enable();
        Player.Run.Enable();
        Player.MenuControls.Enable();
    }

    public class PlayerActions
    {
        public InputAction Movement = new InputAction(KeyCode.W, KeyCode.S, KeyCode.A, KeyCode.D);
        public InputAction Jump = new InputAction(KeyCode.Space);
        public InputAction Run = new InputAction(KeyCode.LeftShift);
        public InputAction MenuControls = new InputAction(KeyCode.Escape);
    }
}
