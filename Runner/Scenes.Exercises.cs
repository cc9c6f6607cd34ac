// The scene table, the exercise scenes, single-player and duo, made by one rule from each controller's type.
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        static void ExerciseScenes()
        {
        }
    }
}
