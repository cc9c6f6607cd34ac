// The scene table, the components whose scene the code never names, each in a scene named after its class.
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// Every scene here is built by its callback only when it is loaded, so the server passed
        /// in is read at that point.
        /// </summary>
        static void ComponentScenes(string server)
        {
            Add("MovingClouds", () =>
            {
                // The cloud drifts down and comes back at the top when its y passes -9.
                GameObject cloud = Obj("Cloud");
                // Starting at y -5, the cloud reaches the -9 wrap point after drifting 4 units.
                cloud.transform.position = new Vector3(2, -5, 0);
                On<SpriteRenderer>(cloud);
                // There are four sprites to pick from, named randomClouds[0] to randomClouds[3].
                On<MovingClouds>(cloud).randomClouds = Enumerable.Range(0, 4).Select(i => new Sprite { name = "randomClouds[" + i + "]" }).ToArray();
            });
            Add("SpiningUpdate", () => On<SpiningUpdate>(Obj("Spinner")));
            Add("PathTest", () => On<PathTest>(Obj("Path")));
            // The SpriteRenderer is added before PanningMaterial on the same object.
            Add("PanningMaterial", () => On<PanningMaterial>(On<SpriteRenderer>(Obj("Panning")).gameObject));
            Add("EventButtonDisplacement", () =>
            {
                GameObject button = Obj("Button", Obj("Canvas"));
                On<Button>(button);
                On<Image>(button);
                On<EventButtonDisplacement>(button).iconBtn = On<Image>(Obj("Icon", button));
            });
            Add("CallCharacterAnimation", () =>
            {
                // The Prefabs holder is inactive, so this character does nothing until
                // CallCharacterAnimation copies it under CharacterParent, where it plays Idle on
                // start.
                GameObject character = Obj("Character", Obj("Prefabs", null, false));
                On<Animator>(character);
                CharacterContx_ctrl context = On<CharacterContx_ctrl>(character);
                context.playOnStart = true;
                context.startAnimation = "Idle";
                CallCharacterAnimation call = On<CallCharacterAnimation>(Obj("CallCharacterAnimation"));
                call.characterPrefab = character;
                call.parentCharacterContext = Obj("CharacterParent").transform;
            });
            Add("SplineWalker", () =>
            {
                BezierSpline spline = Spline(Obj("Spline"));
                // There are three walkers on one shared spline, one for each mode, so each mode
                // can be compared over the same 2-second run.
                foreach (SplineWalkerMode mode in new[] { SplineWalkerMode.Once, SplineWalkerMode.Loop, SplineWalkerMode.PingPong })
                {
                    SplineWalker walker = On<SplineWalker>(Obj("Walker" + mode));
                    walker.spline = spline;
                    walker.duration = 2;
                    walker.mode = mode;
                    walker.lookForward = true;
                    walker.play = true;
                }
            });
            Add("SplineDecorator", () =>
            {
                GameObject prefabs = Obj("Prefabs", null, false);
                GameObject spline = Obj("Spline");
                SplineDecorator decorator = On<SplineDecorator>(spline);
                decorator.spline = Spline(spline);
                // Copies of the two items are placed along the spline; frequency and the item list
                // together set how many.
                decorator.frequency = 3;
                decorator.items = new[] { Obj("Tree", prefabs).transform, Obj("Rock", prefabs).transform };
            });
            Add("StreamImages", () =>
            {
                GameObject canvas = Obj("Canvas");
                StreamImages stream = On<StreamImages>(canvas);
                // The image address is built from the server given at start.
                stream.url = server + "images/stream.png";
                stream.debugImage = On<Image>(Obj("Image", canvas));
            });
            Add("TestVideo", () => On<TestVideo>(Obj("TestVideo")).yellowCol = new Color(1, 0.92f, 0.016f, 1));
            Add("ChargeSceneVideo", () => On<ChargeSceneVideo>(Obj("ChargeSceneVideo")));
        }

        /// <summary>A spline through two segments, its points as the scene holds them (local to its object).</summary>
        static BezierSpline Spline(GameObject go)
        {
            // Seven points make two cubic segments that share their middle point: 1 + 3 × 2.
            // Points 2 and 4, (3, 2) and (5, -2), mirror each other around the joint (4, 0), so
            // the curve passes through the joint without a kink.
            var points = new[] { new Vector3(0, 0, 0), new Vector3(1, 2, 0), new Vector3(3, 2, 0), new Vector3(4, 0, 0), new Vector3(5, -2, 0), new Vector3(7, -2, 0), new Vector3(8, 0, 0) };
            BezierSpline spline = On<BezierSpline>(go);
            // Reset and AddCurve come before the loop, so indices 0 to 6 exist when
            // SetControlPoint writes them.
            spline.Reset();
            spline.AddCurve();
            for (int i = 0; i < points.Length; i++) spline.SetControlPoint(i, points[i]);
            return spline;
        }
    }
}
