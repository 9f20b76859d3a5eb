// A plain stand-in for the Unity engine, not the engine: the frame that the host runs.
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
    public static class Engine
    {
        internal static List<GameObject> objects = new List<GameObject>();

        /// <summary>
        /// One frame: Start once for each new behaviour, one physics step, then Update on every
        /// behaviour of an active object. A scene load asked for in the frame happens at its end.
        /// </summary>
        public static void RunFrame()
        {
            foreach (var behaviour in Active<MonoBehaviour>())
            {
                if (!behaviour.started)
                {
                    behaviour.started = true;
                    behaviour.Receive("Start", null);
                }
            }
            Physics2D.Simulate(Time.fixedDeltaTime * Time.timeScale);
            foreach (var behaviour in Active<MonoBehaviour>())
            {
                behaviour.Receive("Update", null);
            }
            Time.frameCount++;
            Input.EndFrame();
            SceneManager.EndFrame();
        }

        /// <summary>
        /// The components of type T on the active objects, in the order they were made.
        /// </summary>
        internal static List<T> Active<T>() where T : Component
        {
            var found = new List<T>();
            foreach (var game_object in objects)
            {
                if (game_object.activeSelf)
                {
                    foreach (var component in game_object.components)
                    {
                        if (component is T match)
                        {
                            found.Add(match);
                        }
                    }
                }
            }
            return found;
        }

        internal static void DestroyAll()
        {
            foreach (var game_object in objects)
            {
                game_object.destroyed = true;
                foreach (var component in game_object.components)
                {
                    component.destroyed = true;
                }
            }
            objects.Clear();
        }
    }

    public static class Time
    {
        public static float timeScale = 1f;
        public static float fixedDeltaTime = 0.02f;
        public static int frameCount;
    }

    public static class Application
    {
        /// <summary>
        /// Set by Quit; the host ends its run when it sees it.
        /// </summary>
        public static bool quit_requested;

        public static void Quit()
        {
            quit_requested = true;
        }
    }

    public enum KeyCode
    {
        Alpha1,
        Alpha2,
        Alpha3,
        Alpha4,
        Escape
    }

    public static class Input
    {
        private static HashSet<KeyCode> pressed = new HashSet<KeyCode>();
        private static Dictionary<string, float> axes = new Dictionary<string, float>();

        public static bool GetKeyDown(KeyCode _key)
        {
            return pressed.Contains(_key);
        }

        public static float GetAxis(string _axis)
        {
            return axes.TryGetValue(_axis, out float value) ? value : 0f;
        }

        /// <summary>
        /// Host side: the key reads as pressed during the next frame only.
        /// </summary>
        public static void PressKey(KeyCode _key)
        {
            pressed.Add(_key);
        }

        /// <summary>
        /// Host side: the axis holds this value until it is set again.
        /// </summary>
        public static void SetAxis(string _axis, float _value)
        {
            axes[_axis] = _value;
        }

        internal static void EndFrame()
        {
            pressed.Clear();
        }
    }
}
