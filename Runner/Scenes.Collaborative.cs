// The scene table, the collaborative games: Pre_Collaboratives and the four scenes that LoadColl_test loads.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void CollaborativeScenes(string server)
        {
        }
    }
}
