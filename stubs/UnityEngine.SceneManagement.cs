// Stand-in for Unity's scene loading (UnityEngine.SceneManagement): the start registers each scene
// as the code that creates its objects; a scene loads at the start of the next frame, as in Unity.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine.SceneManagement
{
    public struct Scene
    {
        public int buildIndex;
    }

    public static class SceneManager
    {
        public static List<Action> scenesInBuild = new List<Action>();
        private static int active = -1;
        private static int pending = -1;

        public static Scene GetActiveScene()
        {
            return new Scene { buildIndex = active };
        }

        public static void LoadScene(int sceneBuildIndex)
        {
            pending = sceneBuildIndex;
        }

        // Destroys every object of the scene that was loaded and builds the new one.
        internal static void LoadPending()
        {
            if (pending < 0)
                return;
            GameObject.all.ToList().ForEach(Object.DestroyImmediate);
            active = pending;
            pending = -1;
            scenesInBuild[active]();
        }
    }
}
