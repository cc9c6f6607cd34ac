// The scene table, the mini-games: MiniGame_4 and MiniGame_5.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void MiniGame45Scenes()
        {
        }
    }
}
