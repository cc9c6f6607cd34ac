// The scene table, the startup path after the splash: the intro video, LoadingScene and the LoginCheck scene.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void StartupScenes(string server)
        {
        }
    }
}
