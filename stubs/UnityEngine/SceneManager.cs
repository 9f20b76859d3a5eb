// A plain stand-in for the Unity engine, not the engine: scenes in build order, built by the host.
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
        public string name;
    }

    public static class SceneManager
    {
        private static List<Scene> scenes = new List<Scene>();
        private static List<System.Action> builders = new List<System.Action>();
        private static Scene active = new Scene { buildIndex = -1 };
        private static int pending = -1;

        /// <summary>
        /// Host side: registers a scene at the next build index, or replaces the one of that name.
        /// The builder makes the scene's objects when it is loaded.
        /// </summary>
        public static void AddScene(string _name, System.Action _builder)
        {
            int index = scenes.FindIndex(scene => scene.name == _name);
            if (index < 0)
            {
                scenes.Add(new Scene { buildIndex = scenes.Count, name = _name });
                builders.Add(_builder);
            }
            else
            {
                builders[index] = _builder;
            }
        }

        /// <summary>
        /// The load takes effect at the end of the frame, or at once before any scene is open.
        /// </summary>
        public static void LoadScene(int _build_index)
        {
            pending = _build_index;
            if (active.buildIndex < 0)
            {
                EndFrame();
            }
        }

        public static void LoadScene(string _name)
        {
            LoadScene(scenes.FindIndex(scene => scene.name == _name));
        }

        public static Scene GetActiveScene()
        {
            return active;
        }

        /// <summary>
        /// Destroys the open scene's objects, builds the pending one, then sends Awake to every
        /// behaviour in it before any gets Start.
        /// </summary>
        internal static void EndFrame()
        {
            if (pending < 0)
            {
                return;
            }
            active = scenes[pending];
            pending = -1;
            Engine.DestroyAll();
            builders[active.buildIndex]();
            foreach (var behaviour in Engine.Active<MonoBehaviour>())
            {
                behaviour.Receive("Awake", null);
            }
        }
    }
}
