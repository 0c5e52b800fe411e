// Stand-in for Unity's SceneManager: scenes are the host's build settings, and a load acts at the
// end of the frame.
using UnityEngine.Events;
using UnityEngine.StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single }

    public struct Scene
    {
        internal Scene(string name, int buildIndex)
        {
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
    }

    public static class SceneManager
    {
        public static event UnityAction<Scene, LoadSceneMode> sceneLoaded;

        public static Scene GetActiveScene() => Host.ActiveScene;

        public static void LoadScene(string sceneName) => Host.QueueLoad(sceneName);

        public static void LoadScene(int sceneBuildIndex) => Host.QueueLoad(sceneBuildIndex);

        internal static void RaiseSceneLoaded(Scene scene) => sceneLoaded?.Invoke(scene, LoadSceneMode.Single);

        internal static void Reset() => sceneLoaded = null;
    }
}
