/*
 * Stand-in for the Unity engine: scenes. The host gives the build list, each scene with the code
 * that builds its objects. A load takes effect at the end of the frame: every object not kept by
 * DontDestroyOnLoad is destroyed, the new scene is built and woken, and sceneLoaded is raised.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine
{
    public class AsyncOperation { }
}

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        public string name { get; internal set; }
        public int buildIndex { get; internal set; }
    }

    public static class SceneManager
    {
        private static List<(string name, Action build)> buildList = new List<(string, Action)>();
        private static int? pending;
        private static Scene active = new Scene { buildIndex = -1 };

        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        /// <summary>The host's build list, in build order.</summary>
        public static void SetBuildList(params (string name, Action build)[] scenes) => buildList = scenes.ToList();

        public static Scene GetActiveScene() => active;

        public static void LoadScene(string sceneName)
        {
            int index = buildList.FindIndex(s => s.name == sceneName);
            if (index < 0) Debug.LogError($"Scene '{sceneName}' couldn't be loaded because it has not been added to the build settings.");
            else pending = index;
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            if (sceneBuildIndex < 0 || sceneBuildIndex >= buildList.Count) Debug.LogError($"Cannot load scene: Invalid scene index {sceneBuildIndex}.");
            else pending = sceneBuildIndex;
        }

        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
        {
            LoadScene(sceneBuildIndex);
            return new AsyncOperation();
        }

        internal static void Flush()
        {
            if (pending == null) return;
            int index = pending.Value;
            pending = null;
            foreach (GameObject go in Engine.live.Where(g => !g.persistent && g.transform.parent == null).ToArray()) Engine.DestroyNow(go);
            active = new Scene { name = buildList[index].name, buildIndex = index };
            int first = Engine.live.Count;
            Engine.suspend++;
            buildList[index].build();
            Engine.suspend--;
            foreach (GameObject go in Engine.live.Skip(first).Where(g => g.transform.parent == null).ToArray()) Engine.Wake(go);
            sceneLoaded?.Invoke(active, LoadSceneMode.Single);
        }

        internal static void Reset()
        {
            pending = null;
            sceneLoaded = null;
            active = new Scene { buildIndex = -1 };
        }
    }
}
