// Stand-in for the Unity engine: scenes. A scene is a builder the host registers with Engine.RegisterScene.
namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene
    {
        internal readonly Engine.SceneData data;
        internal Scene(Engine.SceneData data) { this.data = data; }
        public int handle => data?.handle ?? 0;
        public override bool Equals(object o) => o is Scene s && s.data == data;
        public override int GetHashCode() => handle;
    }

    public static class SceneManager
    {
        /// <summary>Queued; performed at the end of the current frame (Engine.Step).</summary>
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex) => Engine.QueueLoad(sceneBuildIndex, LoadSceneMode.Single);
        public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode) => Engine.QueueLoad(sceneBuildIndex, mode);
        public static Scene GetSceneAt(int index) => new Scene(Engine.loaded[index]);
        public static bool SetActiveScene(Scene scene)
        {
            if (scene.data == null || !Engine.loaded.Contains(scene.data)) return false;
            Engine.active = scene.data;
            return true;
        }
    }
}
