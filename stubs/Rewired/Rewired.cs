// Stand-in for Rewired. Its device maps are editor data, so the host feeds action values through
// RewiredStandIn; the mouse and touches are read from UnityEngine.Input.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Rewired
{
    public class ControllerStatusChangedEventArgs : EventArgs { }

    public class Controller { }

    public class Joystick : Controller { }

    public sealed class Mouse : Controller
    {
        public Vector2 screenPosition { get { return Input.mousePosition; } }

        public bool GetButton(int button) { return Input.GetMouseButton(button); }
        public bool GetButtonDown(int button) { return Input.GetMouseButtonDown(button); }
        public bool GetButtonUp(int button) { return Input.GetMouseButtonUp(button); }
        public bool GetAnyButtonDown() { return GetButtonDown(0) || GetButtonDown(1) || GetButtonDown(2); }
    }

    public sealed class Player
    {
        public sealed class ControllerHelper
        {
            /// <summary>
            /// Always true in this stub, whereas Rewired reports whether the system mouse is
            /// assigned to this player.
            /// </summary>
            public bool hasMouse { get { return true; } }
            public Mouse Mouse { get; } = new Mouse();
        }

        public ControllerHelper controllers { get; } = new ControllerHelper();

        static float Now(string action) { return RewiredStandIn.now.TryGetValue(action, out float v) ? v : 0; }
        static float Before(string action) { return RewiredStandIn.before.TryGetValue(action, out float v) ? v : 0; }

        public float GetAxis(string actionName) { return Now(actionName); }
        public bool GetButton(string actionName) { return Now(actionName) > 0; }
        public bool GetButtonDown(string actionName) { return Now(actionName) > 0 && Before(actionName) <= 0; }
        public bool GetNegativeButton(string actionName) { return Now(actionName) < 0; }
        public bool GetNegativeButtonDown(string actionName) { return Now(actionName) < 0 && Before(actionName) >= 0; }

        public bool GetAnyButtonDown()
        {
            return RewiredStandIn.now.Keys.Any(GetButtonDown) || controllers.Mouse.GetAnyButtonDown();
        }

        public bool GetAnyNegativeButtonDown()
        {
            return RewiredStandIn.now.Keys.Any(GetNegativeButtonDown);
        }
    }

    public static class ReInput
    {
        public sealed class PlayerHelper
        {
            readonly Dictionary<int, Player> players = new Dictionary<int, Player>();

            public Player GetPlayer(int playerId)
            {
                if (!players.TryGetValue(playerId, out Player p)) players[playerId] = p = new Player();
                return p;
            }
        }

        public sealed class TouchHelper
        {
            public bool simulateMouseWithTouches { get; set; }
            public int touchCount { get { return Input.touchCount; } }
            public Touch GetTouch(int index) { return Input.GetTouch(index); }
        }

        public static PlayerHelper players { get; } = new PlayerHelper();

        public static TouchHelper touch { get; } = new TouchHelper();

        /// <summary>
        /// In this stub it is raised only by RewiredStandIn.DisconnectController, whereas Rewired
        /// raises it when a real controller is removed.
        /// </summary>
        public static event Action<ControllerStatusChangedEventArgs> ControllerDisconnectedEvent;

        internal static void RaiseDisconnected()
        {
            ControllerDisconnectedEvent?.Invoke(new ControllerStatusChangedEventArgs());
        }
    }

    /// <summary>The host's side of the stand-in: action values held or pressed for one frame.</summary>
    public static class RewiredStandIn
    {
        static readonly Dictionary<string, float> held = new Dictionary<string, float>();
        static readonly HashSet<string> pressedOnce = new HashSet<string>();
        internal static Dictionary<string, float> now = new Dictionary<string, float>();
        internal static Dictionary<string, float> before = new Dictionary<string, float>();

        /// <summary>The action's button is down for the next frame, then up.</summary>
        public static void Press(string action)
        {
            held[action] = 1;
            pressedOnce.Add(action);
        }

        /// <summary>Holds the axis at value; negative is its negative button, 0 lets go.</summary>
        public static void SetAxis(string action, float value)
        {
            held[action] = value;
            pressedOnce.Remove(action);
        }

        public static void DisconnectController()
        {
            ReInput.RaiseDisconnected();
        }

        /// <summary>Called by the host before each frame: this frame's values and last frame's.</summary>
        public static void BeginFrame()
        {
            before = now;
            now = new Dictionary<string, float>(held);
            foreach (string action in before.Keys) now.TryAdd(action, 0);
            foreach (string action in pressedOnce) held[action] = 0;
            pressedOnce.Clear();
        }
    }
}

namespace Rewired.Utils
{
    /// <summary>Present so that the game manager's using directive resolves.</summary>
    public static class MiscTools { }
}
