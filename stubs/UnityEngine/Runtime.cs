// Stand-in for the Unity engine: time, input, screen and camera.
// Time moves a fixed step a frame, and the input is the state the host sets, so runs repeat.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Time
    {
        const float Step = 1f / 30f;

        public static float timeScale { get; set; } = 1f;
        public static float deltaTime { get { return Step * timeScale; } }
        public static float unscaledDeltaTime { get { return Step; } }
        public static float realtimeSinceStartup { get; private set; }
        public static int frameCount { get; private set; }

        internal static void Advance()
        {
            realtimeSinceStartup += Step;
            frameCount++;
        }

        internal static void Reset()
        {
            timeScale = 1f;
            realtimeSinceStartup = 0f;
            frameCount = 0;
        }
    }

    public enum KeyCode
    {
        None = 0, Escape = 27, Space = 32,
        Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
        BackQuote = 96,
        A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
        KeypadMinus = 269, KeypadPlus = 270, RightShift = 303, LeftShift = 304
    }

    // Stand-in-only setters (SetKey, PressKey, SetMouseButton, PressMouseButton, SetAxis, the
    // mousePosition setter) are how the host plays the keyboard and the mouse.
    public static class Input
    {
        static HashSet<KeyCode> held = new HashSet<KeyCode>(), down = new HashSet<KeyCode>(), pressed = new HashSet<KeyCode>();
        static bool[] mouseHeld = new bool[7], mouseDown = new bool[7], mouseUp = new bool[7], mouseRelease = new bool[7];
        static Dictionary<string, float> axes = new Dictionary<string, float>();
        static Vector3 mousePosition_;

        // Moving the mouse leaves the object it was over.
        public static Vector3 mousePosition
        {
            get { return mousePosition_; }
            set { mousePosition_ = value; EngineLoop.Unhover(EngineLoop.hovered); }
        }

        public static bool GetKey(KeyCode key) { return held.Contains(key); }
        public static bool GetKeyDown(KeyCode key) { return down.Contains(key); }
        public static bool GetMouseButtonDown(int button) { return mouseDown[button]; }
        public static bool GetMouseButtonUp(int button) { return mouseUp[button]; }

        public static float GetAxis(string axisName)
        {
            float v;
            // An axis that was never set reads 0 in this stub, unlike Unity, which throws an
            // ArgumentException for an axis not set up in the input manager.
            return axes.TryGetValue(axisName, out v) ? v : 0f;
        }

        public static void SetKey(KeyCode key, bool isDown)
        {
            if (isDown && held.Add(key)) down.Add(key);
            if (!isDown) held.Remove(key);
        }

        public static void PressKey(KeyCode key)
        {
            SetKey(key, true);
            pressed.Add(key);
        }

        public static void SetMouseButton(int button, bool isDown)
        {
            if (isDown && !mouseHeld[button]) mouseDown[button] = true;
            if (!isDown && mouseHeld[button]) mouseUp[button] = true;
            mouseHeld[button] = isDown;
        }

        public static void PressMouseButton(int button)
        {
            SetMouseButton(button, true);
            mouseRelease[button] = true;
        }

        public static void SetAxis(string axisName, float value) { axes[axisName] = value; }

        internal static IEnumerable<Event> GuiEvents()
        {
            foreach (KeyCode k in down) yield return new Event(k);
        }

        internal static void EndFrame()
        {
            down.Clear();
            foreach (KeyCode k in pressed) held.Remove(k);
            pressed.Clear();
            for (int i = 0; i < mouseHeld.Length; i++)
            {
                mouseDown[i] = false;
                mouseUp[i] = mouseRelease[i];
                if (mouseRelease[i]) mouseHeld[i] = false;
                mouseRelease[i] = false;
            }
        }

        internal static void Reset()
        {
            held.Clear();
            down.Clear();
            pressed.Clear();
            axes.Clear();
            mousePosition_ = Vector3.zero;
            for (int i = 0; i < mouseHeld.Length; i++) mouseHeld[i] = mouseDown[i] = mouseUp[i] = mouseRelease[i] = false;
        }
    }

    // The GUI event that OnGUI reads: the frame loop calls OnGUI once for each key pressed in the frame.
    public sealed class Event
    {
        internal Event(KeyCode key) { keyCode = key; }

        public static Event current { get; internal set; }
        /// <summary>
        /// Always true, since only key events are built here, unlike Unity, where mouse, layout and
        /// repaint events give false.
        /// </summary>
        public bool isKey { get { return true; } }
        public KeyCode keyCode { get; private set; }
    }

    public struct Resolution
    {
        public int width { get; set; }
        public int height { get; set; }
    }

    public static class Screen
    {
        public static int width { get; private set; } = 1280;
        public static int height { get; private set; } = 720;
        public static bool fullScreen { get; set; }

        public static Resolution[] resolutions
        {
            get
            {
                // A fixed list of three sizes, unlike Unity, which lists the modes the monitor
                // supports.
                return new[] {
                    new Resolution { width = 1024, height = 768 },
                    new Resolution { width = 1280, height = 720 },
                    new Resolution { width = 1920, height = 1080 } };
            }
        }

        public static void SetResolution(int w, int h, bool fullscreen)
        {
            // The new size takes effect at once, whereas Unity switches the resolution only when
            // the current frame ends.
            width = w;
            height = h;
            fullScreen = fullscreen;
        }
    }

    public enum CursorMode { Auto, ForceSoftware }

    public static class Cursor
    {
        /// <summary>
        /// Changes nothing in this stub, unlike Unity, which replaces the cursor image.
        /// </summary>
        public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode) { }
    }

    public static class QualitySettings
    {
        public static int antiAliasing { get; set; }
        public static int vSyncCount { get; set; }
    }

    // Orthographic, looking along +z; the view fills the screen.
    public sealed class Camera : Behaviour
    {
        public float orthographicSize { get; set; } = 5f;

        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineLoop.objects)
                    if (go.tag == "MainCamera" && !go.destroyed && go.activeInHierarchy)
                        foreach (Component c in go.components)
                            if (c is Camera && ((Camera)c).enabled) return (Camera)c;
                return null;
            }
        }

        float UnitsPerPixel { get { return 2f * orthographicSize / Screen.height; } }

        public Vector3 ScreenToWorldPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3(c.x + (p.x - Screen.width / 2f) * UnitsPerPixel, c.y + (p.y - Screen.height / 2f) * UnitsPerPixel, c.z + p.z);
        }

        public Vector3 WorldToScreenPoint(Vector3 p)
        {
            Vector3 c = transform.position;
            return new Vector3((p.x - c.x) / UnitsPerPixel + Screen.width / 2f, (p.y - c.y) / UnitsPerPixel + Screen.height / 2f, p.z - c.z);
        }

        public Ray ScreenPointToRay(Vector3 p)
        {
            return new Ray(ScreenToWorldPoint(new Vector3(p.x, p.y, 0f)), new Vector3(0f, 0f, 1f));
        }
    }
}
