// The scene table, the components whose scene the code never names, each in a scene named after its class.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void ComponentScenes(string server)
        {
        }
    }
}
