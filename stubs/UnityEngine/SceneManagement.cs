// Stand-in for Unity's SceneManagement module, written from the game's callers; the host's
// scene table (StandIn.Player.SceneTable) says what each scene holds.
using System;
using System.Linq;
using StandIn;

namespace UnityEngine.SceneManagement
{
    public enum LoadSceneMode { Single, Additive }

    public struct Scene : IEquatable<Scene>
    {
        readonly int handle;

        internal Scene(int handle, string name, int buildIndex)
        {
            this.handle = handle;
            this.name = name;
            this.buildIndex = buildIndex;
        }

        public string name { get; }
        public int buildIndex { get; }
        public bool isLoaded { get { return handle != 0 && Player.loaded.Contains(this); } }
        public bool IsValid() { return handle != 0; }

        public bool Equals(Scene other) { return handle == other.handle; }
        public override bool Equals(object o) { return o is Scene s && Equals(s); }
        public override int GetHashCode() { return handle; }
        public static bool operator ==(Scene a, Scene b) { return a.handle == b.handle; }
        public static bool operator !=(Scene a, Scene b) { return a.handle != b.handle; }
    }

    public static class SceneManager
    {
        public static int sceneCount { get { return Player.loaded.Count; } }

        public static Scene GetSceneByName(string name)
        {
            return Player.loaded.FirstOrDefault(s => string.Equals(s.name, name, StringComparison.OrdinalIgnoreCase));
        }

        public static void LoadScene(string sceneName) { Player.RequestLoad(sceneName, LoadSceneMode.Single); }

        public static void LoadScene(string sceneName, LoadSceneMode mode) { Player.RequestLoad(sceneName, mode); }

        public static void LoadScene(int index)
        {
            if (index < 0 || index >= Player.SceneTable.Count) Debug.LogError("Scene with build index " + index + " couldn't be loaded.");
            else LoadScene(Player.SceneTable[index].Key);
        }

        public static AsyncOperation LoadSceneAsync(string sceneName) { return Player.RequestLoad(sceneName, LoadSceneMode.Single); }

        public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode) { return Player.RequestLoad(sceneName, mode); }

        public static bool UnloadScene(string sceneName) { return Player.Unload(sceneName); }
    }
}
