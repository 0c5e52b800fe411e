/*
 * The game's input actions, as Unity's Input System generates them from the input actions asset:
 * one Player map with Move (A/D and the arrows, a 2D vector), Jump, Crouch, Heal, Interact, Attack
 * and TimeSwap on the keyboard. Each owner creates its own instance and enables the Player map.
 */
using UnityEngine.InputSystem;

public class PlayerInputActions
{
    private readonly InputActionMap _player = new InputActionMap("Player");
    private readonly InputAction _move;
    private readonly InputAction _jump;
    private readonly InputAction _crouch;
    private readonly InputAction _heal;
    private readonly InputAction _interact;
    private readonly InputAction _attack;
    private readonly InputAction _timeSwap;

    public PlayerInputActions()
    {
        _move = _player.AddAction("Move", InputActionType.Value);
        _move.AddCompositeBinding("2DVector")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        _move.AddCompositeBinding("2DVector")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");

        _jump = _player.AddAction("Jump", InputActionType.Button, "<Keyboard>/space");
        _crouch = _player.AddAction("Crouch", InputActionType.Button, "<Keyboard>/s");
        _crouch.AddBinding("<Keyboard>/downArrow");
        _heal = _player.AddAction("Heal", InputActionType.Button, "<Keyboard>/f");
        _interact = _player.AddAction("Interact", InputActionType.Button, "<Keyboard>/e");
        _attack = _player.AddAction("Attack", InputActionType.Button, "<Keyboard>/j");
        _timeSwap = _player.AddAction("TimeSwap", InputActionType.Button, "<Keyboard>/t");
    }

    public PlayerActions Player => new PlayerActions(this);

    public struct PlayerActions
    {
        private readonly PlayerInputActions _wrapper;

        public PlayerActions(PlayerInputActions wrapper) { _wrapper = wrapper; }

        public InputAction Move => _wrapper._move;
        public InputAction Jump => _wrapper._jump;
        public InputAction Crouch => _wrapper._crouch;
        public InputAction Heal => _wrapper._heal;
        public InputAction Interact => _wrapper._interact;
        public InputAction Attack => _wrapper._attack;
        public InputAction TimeSwap => _wrapper._timeSwap;

        public void Enable() => _wrapper._player.Enable();
        public void Disable() => _wrapper._player.Disable();
    }
}
