// The scene table, the screens that the startup check opens: Tutorial, Login, MainMenu, and Profile.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void ScreenScenes(string server)
        {
        }
    }
}
