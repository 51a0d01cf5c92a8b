// Stand-in for the Unity engine (UnityEngine.SceneManagement): scenes are builders the host registers by name.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        readonly string sceneName;

        internal Scene(string name) { sceneName = name; }

        public string name { get { return sceneName ?? ""; } }
    }

    public static class SceneManager
    {
        static readonly Dictionary<string, Action> builders = new Dictionary<string, Action>();
        static Scene active;
        static string pending;
        static bool loading;

        /// <summary>
        /// Scenes exist only as builder actions registered here under a name, whereas Unity loads
        /// the scenes listed in the build settings.
        /// </summary>
        public static void RegisterScene(string name, Action build) { builders[name] = build; }

        public static Scene GetActiveScene() { return active; }

        // Outside a frame the scene loads at once; during a frame (or a build) at the frame's end.
        public static void LoadScene(string sceneName)
        {
            if (!builders.ContainsKey(sceneName))
            {
                Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been registered.");
                return;
            }
            pending = sceneName;
            if (!Engine.inFrame && !Engine.building)
                LoadPending();
        }

        internal static void LoadPending()
        {
            if (loading)
                return;
            loading = true;
            try
            {
                LoadAll();
            }
            finally
            {
                loading = false;
            }
        }

        static void LoadAll()
        {
            while (pending != null)
            {
                string sceneName = pending;
                pending = null;
                foreach (GameObject g in Engine.objects.ToArray())
                {
                    if (!g.destroyed && g.transform.parent == null && !g.dontDestroyOnLoad)
                        Engine.DestroyNow(g);
                }
                Engine.objects.RemoveAll(g => g.destroyed);
                Engine.components.RemoveAll(c => c.destroyed);
                active = new Scene(sceneName);
                Engine.Build(builders[sceneName]);
            }
        }

        internal static void Reset()
        {
            builders.Clear();
            active = new Scene();
            pending = null;
            loading = false;
        }
    }
}
