// Stand-in for the Unity engine: scenes. A scene is a builder the host registers with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }
        public int buildIndex => data?.buildIndex ?? -1;
        public string name => data?.name;
        public int handle => data?.handle ?? 0;
        public bool isLoaded => data != null && Engine.loaded.Contains(data);
        public bool IsValid() => data != null;
        public GameObject[] GetRootGameObjects() => Engine.RootsOf(data);
        public int rootCount => GetRootGameObjects().Length;
        public static bool operator ==(Scene a, Scene b) => a.data == b.data;
        public static bool operator !=(Scene a, Scene b) => a.data != b.data;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        public static int sceneCount => Engine.loaded.Count;
        /// <summary>Queued; performed at the end of the current frame (Engine.Step).</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.QueueLoad(sceneBuildIndex, mode);
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
        public static Scene GetActiveScene() => new Scene(Engine.active);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !Engine.loaded.Contains(scene.data)) return false;
            Engine.active = scene.data;
            return true;
        }
    }
}
