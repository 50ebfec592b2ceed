// Stand-in for the Unity engine: scenes, each built by a builder that the host registers.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Additive }

    public class Scene
    {
        public string name { get; internal set; }

        public GameObject[] GetRootGameObjects() =>
            Engine.Live(true).Where(o => o.transform.parent is null && o.scene == this).ToArray();
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new();
        static readonly List<Scene> scenes = new();
        internal static Scene building;

        public static int sceneCount => scenes.Count;

        public static Scene GetSceneAt(int index) => scenes[index];

        /// <summary>
        /// The builder makes the scene's objects when the scene is loaded.
        /// </summary>
        public static void Register(string sceneName, Action builder) => builders[sceneName] = builder;

        /// <summary>
        /// Loads at once, always beside the scenes already loaded.
        /// </summary>
        public static void LoadScene(string sceneName, LoadSceneMode mode)
        {
            Scene scene = new() { name = sceneName };
            scenes.Add(scene);
            building = scene;
            try
            {
                builders[sceneName]();
            }
            finally
            {
                building = null;
            }
        }

        /// <summary>
        /// Destroys the scene's objects at once; the operation is done when it returns.
        /// </summary>
        public static AsyncOperation UnloadSceneAsync(string sceneName)
        {
            Scene scene = scenes.First(s => s.name == sceneName);
            foreach (GameObject gameObject in Engine.objects.Where(o => o.scene == scene).ToList())
            {
                gameObject.destroyed = true;
                gameObject.components.ForEach(component => component.destroyed = true);
                Engine.objects.Remove(gameObject);
            }
            scenes.Remove(scene);
            return new AsyncOperation { isDone = true };
        }

        internal static void Reset()
        {
            builders.Clear();
            scenes.Clear();
        }
    }
}
