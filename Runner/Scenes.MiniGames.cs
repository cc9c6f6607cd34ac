// The scene table, the mini-games: MiniGame_1 to MiniGame_3.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void MiniGameScenes()
        {
        }
    }
}
