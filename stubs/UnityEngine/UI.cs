// Stand-in for the Unity engine (not the engine itself): UnityEvents, the UI holders (UnityEngine.UI,
// TextMeshPro, the EventSystem), the Input System's devices, which the host plugs in and presses, and
// Cinemachine's FreeLook axes.
using System;
using System.Collections.Generic;
using UnityEngine.InputSystem.Controls;

namespace UnityEngine.Events
{
    [Serializable]
    public class UnityEvent
    {
        readonly List<Action> listeners = new List<Action>();

        public void AddListener(Action call) => listeners.Add(call);

        public void Invoke()
        {
            foreach (var listener in listeners.ToArray())
                listener();
        }
    }

    [Serializable]
    public class UnityEvent<T0>
    {
        readonly List<Action<T0>> listeners = new List<Action<T0>>();

        public void AddListener(Action<T0> call) => listeners.Add(call);

        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray())
                listener(arg0);
        }
    }

    [Serializable]
    public class UnityEvent<T0, T1, T2>
    {
        readonly List<Action<T0, T1, T2>> listeners = new List<Action<T0, T1, T2>>();

        public void AddListener(Action<T0, T1, T2> call) => listeners.Add(call);
        public void RemoveListener(Action<T0, T1, T2> call) => listeners.Remove(call);

        public void Invoke(T0 arg0, T1 arg1, T2 arg2)
        {
            foreach (var listener in listeners.ToArray())
                listener(arg0, arg1, arg2);
        }
    }
}

namespace UnityEngine.UI
{
    public class Slider : Behaviour
    {
        public float value;
    }

    public class Toggle : Behaviour
    {
        public bool isOn;
    }

    public class Text : Behaviour
    {
        public string text = "";
    }

    public class VerticalLayoutGroup : Behaviour
    {
    }
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.Behaviour
    {
        public string text = "";
    }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : Behaviour
    {
        public static EventSystem current { get; set; }

        public GameObject currentSelectedGameObject { get; private set; }

        public void SetSelectedGameObject(GameObject selected) => currentSelectedGameObject = selected;

        void OnEnable() => current = this;
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem)
        {
        }
    }
}

namespace UnityEngine.InputSystem.Controls
{
    public class ButtonControl
    {
        public bool isPressed { get; set; }
    }

    public class Vector2Control
    {
        public Vector2 value { get; set; }

        public Vector2 ReadValue() => value;
    }
}

namespace UnityEngine.InputSystem
{
    public class InputDevice
    {
    }

    /// <summary>The host plugs and unplugs devices; the current device of a kind is the last one added.</summary>
    public static class InputSystem
    {
        public static T AddDevice<T>() where T : InputDevice, new()
        {
            var device = new T();
            if (device is Gamepad gamepad)
                Gamepad.current = gamepad;
            if (device is Keyboard keyboard)
                Keyboard.current = keyboard;
            if (device is Mouse mouse)
                Mouse.current = mouse;
            return device;
        }

        public static void RemoveDevice(InputDevice device)
        {
            if (device == Gamepad.current)
                Gamepad.current = null;
            if (device == Keyboard.current)
                Keyboard.current = null;
            if (device == Mouse.current)
                Mouse.current = null;
        }

        internal static void RemoveAllDevices()
        {
            Gamepad.current = null;
            Keyboard.current = null;
            Mouse.current = null;
        }
    }

    public class Gamepad : InputDevice
    {
        public static Gamepad current { get; internal set; }

        public ButtonControl selectButton { get; } = new ButtonControl();
        public ButtonControl rightShoulder { get; } = new ButtonControl();
        public Vector2Control rightStick { get; } = new Vector2Control();

        public float lowFrequencyMotorSpeed { get; private set; }
        public float highFrequencyMotorSpeed { get; private set; }
        public bool hapticsPaused { get; private set; }

        /// <summary>
        /// The speeds are only recorded and no device is driven; in Unity this sends a rumble
        /// command to the gamepad.
        /// </summary>
        public void SetMotorSpeeds(float lowFrequency, float highFrequency)
        {
            lowFrequencyMotorSpeed = lowFrequency;
            highFrequencyMotorSpeed = highFrequency;
        }

        public void PauseHaptics() => hapticsPaused = true;
        public void ResumeHaptics() => hapticsPaused = false;
    }

    public class Keyboard : InputDevice
    {
        public static Keyboard current { get; internal set; }

        public ButtonControl tabKey { get; } = new ButtonControl();
    }

    public class Mouse : InputDevice
    {
        public static Mouse current { get; internal set; }

        public ButtonControl middleButton { get; } = new ButtonControl();
    }

    /// <summary>What PlayerInput passes with an action's message; the host builds it.</summary>
    public class InputValue
    {
        readonly object value;

        public InputValue(object value) { this.value = value; }

        public T Get<T>() where T : struct => value is T typed ? typed : default;

        public bool isPressed => value is float f ? f >= 0.5f : value is bool b && b;
    }
}

namespace Cinemachine
{
    public struct AxisState
    {
        public float m_MaxSpeed;
        public bool m_InvertInput;
    }

    public class CinemachineFreeLook : UnityEngine.Behaviour
    {
        public AxisState m_XAxis;
        public AxisState m_YAxis;
    }
}
