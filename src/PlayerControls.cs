/*
 * The player's input actions: one action map, Movement, whose Vector2 action Move reads WASD and
 * the arrow keys. Unity generates this class from the project's input actions; it is written here
 * by hand in the same shape, so PlayerController reads Movement.Move.
 */
using UnityEngine;
using UnityEngine.InputSystem;

public class PlayerControls
{
    private readonly InputActionMap m_Movement;
    private readonly InputAction m_Movement_Move;

    public PlayerControls()
    {
        m_Movement = new InputActionMap("Movement");
        m_Movement_Move = m_Movement.AddAction("Move", InputActionType.Value);
        m_Movement_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/w")
            .With("Down", "<Keyboard>/s")
            .With("Left", "<Keyboard>/a")
            .With("Right", "<Keyboard>/d");
        m_Movement_Move.AddCompositeBinding("2DVector")
            .With("Up", "<Keyboard>/upArrow")
            .With("Down", "<Keyboard>/downArrow")
            .With("Left", "<Keyboard>/leftArrow")
            .With("Right", "<Keyboard>/rightArrow");
    }

    public void Enable() => m_Movement.Enable();
    public void Disable() => m_Movement.Disable();

    public MovementActions Movement => new MovementActions(this);

    public struct MovementActions
    {
        private readonly PlayerControls m_Wrapper;

        public MovementActions(PlayerControls wrapper) { m_Wrapper = wrapper; }

        public InputAction Move => m_Wrapper.m_Movement_Move;
    }
}
