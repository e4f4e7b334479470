/*
 * Stand-in for the Unity engine and its packages: events, the UI, text, the input fields, the
 * Cinemachine cameras' priority and the Input System actions that PlayerControls builds. Nothing
 * is drawn; the host clicks and types through these.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);
    public delegate void UnityAction<T0, T1>(T0 arg0, T1 arg1);

    public class UnityEvent
    {
        private readonly List<UnityAction> calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => calls.Add(call);
        public void RemoveListener(UnityAction call) => calls.Remove(call);
        public void RemoveAllListeners() => calls.Clear();
        public void Invoke() { foreach (UnityAction call in calls.ToArray()) call(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => calls.Add(call);
        public void RemoveListener(UnityAction<T0> call) => calls.Remove(call);
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> call in calls.ToArray()) call(arg0); }
    }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick = new UnityEvent();
        public bool interactable = true;
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite;
        public float fillAmount = 1f;
    }

    public class Text : MonoBehaviour
    {
        public string text = "";
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : MonoBehaviour
    {
        public string text = "";
    }

    /// <summary>Setting text raises onValueChanged when the text changes, as typing does.</summary>
    public class TMP_InputField : MonoBehaviour
    {
        private string value = "";

        public UnityEvent<string> onValueChanged = new UnityEvent<string>();

        public string text
        {
            get => value;
            set
            {
                if (this.value == value) return;
                this.value = value;
                onValueChanged.Invoke(value);
            }
        }
    }
}

namespace Cinemachine
{
    /// <summary>The highest priority camera would be live; the stand-in keeps only the priority.</summary>
    public class CinemachineVirtualCameraBase : MonoBehaviour
    {
        [SerializeField] private int priority = 10;

        public int Priority { get => priority; set => priority = value; }
    }

    public class CinemachineVirtualCamera : CinemachineVirtualCameraBase { }
    public class CinemachineStateDrivenCamera : CinemachineVirtualCameraBase { }
}

namespace UnityEngine.InputSystem
{
    public enum InputActionType { Value }

    public class InputActionMap
    {
        private readonly List<InputAction> actions = new List<InputAction>();

        public InputActionMap(string name) { this.name = name; }

        public string name { get; }

        public InputAction AddAction(string name, InputActionType type = InputActionType.Value)
        {
            var action = new InputAction(name);
            actions.Add(action);
            return action;
        }

        public void Enable() => actions.ForEach(a => a.Enable());
        public void Disable() => actions.ForEach(a => a.Disable());
    }

    /// <summary>An action bound to the stand-in keyboard through 2D vector composites.</summary>
    public class InputAction
    {
        private readonly List<(string part, string key)> parts = new List<(string, string)>();

        public InputAction(string name) { this.name = name; }

        public string name { get; }
        public bool enabled { get; private set; }

        public void Enable() => enabled = true;
        public void Disable() => enabled = false;

        /// <summary>
        /// The composite name is ignored, so every composite acts as a 2D vector with up, down,
        /// left and right parts, unlike the Input System, which builds the kind of composite named.
        /// </summary>
        public CompositeSyntax AddCompositeBinding(string composite) => new CompositeSyntax(this);

        // Binding paths such as "<Keyboard>/w" and "<Keyboard>/upArrow" name the stand-in's keys.
        public TValue ReadValue<TValue>() where TValue : struct
        {
            if (!enabled) return default;
            var value = new Vector2(Part("right") - Part("left"), Part("up") - Part("down"));
            return (TValue)(object)(value.magnitude > 1f ? value.normalized : value);
        }

        private float Part(string part) =>
            parts.Any(p => p.part == part && Input.IsDown(p.key.Replace("<Keyboard>/", "").Replace("Arrow", ""))) ? 1f : 0f;

        public struct CompositeSyntax
        {
            private readonly InputAction action;

            internal CompositeSyntax(InputAction action) { this.action = action; }

            public CompositeSyntax With(string name, string binding)
            {
                action.parts.Add((name.ToLowerInvariant(), binding));
                return this;
            }
        }
    }
}
