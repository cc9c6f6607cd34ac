// The scene table, the mini-games: MiniGame_4 and MiniGame_5.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers both scenes by name. The builders are passed without being called.
        /// </summary>
        static void MiniGame45Scenes()
        {
            Add("MiniGame_4", KickScene);
            Add("MiniGame_5", HopScene);
        }

        /// <summary>
        /// Worked example: ("goalkeeperClips", 2) gives clips named goalkeeperClips[0] and
        /// goalkeeperClips[1]. A count of 0 gives an empty array.
        /// </summary>
        static AudioClip[] Clips(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new AudioClip { name = name + "[" + i + "]" }).ToArray();
        }

        /// <summary>MiniGame_4: kicks along a drawn curve past barriers (a keeper above 20 points) into the goal.</summary>
        static void KickScene()
        {
            GameObject controller = Obj("Game");
            SumoCharacterController_ctrl game = On<SumoCharacterController_ctrl>(controller);
            // Only prefabs is kept from the parts; the other parts reach game through the frame's
            // name matching. The tutorial gets two labels.
            GameObject prefabs = MiniGameFrame(game, 2).prefabs;
            game.gameTime = 60;
            game.startPosition = Obj("StartPosition", controller).transform;
            game.endPosition = Obj("EndPosition", controller).transform;
            game.guideObject = Obj("Guide", prefabs);
            game.guideObject.tag = "Guide";
            // Reset runs as soon as the spline exists, before the ball or the game are given it.
            // curveParent is the spline's own transform.
            game.spline = On<BezierSpline>(Obj("Curve"));
            game.spline.Reset();
            game.curveParent = game.spline.transform;

            GameObject character = Obj("Character");
            character.transform.position = new Vector3(0, -3.5f, 0);
            On<SpriteRenderer>(character);
            On<Animator>(character);
            game.character = character.transform;
            GameObject ball = Obj("Ball");
            // The ball starts 0.2 to the right of the character at the same y of -3.5. The goal is
            // at y 3.5, and Outside is 2 above the goal.
            ball.transform.position = new Vector3(0.2f, -3.5f, 0);
            On<Rigidbody2D>(ball);
            On<SpriteRenderer>(ball);
            On<TrailRenderer>(ball);
            SumoBallBehaviour shot = On<SumoBallBehaviour>(ball);
            shot.spline = game.spline;
            shot.sumoChar = game;
            shot.goalkeeperClips = Clips("goalkeeperClips", 2);
            game.ball = ball.transform;
            GameObject goal = Obj("goal");
            goal.transform.position = new Vector3(0, 3.5f, 0);
            On<Animator>(goal);
            Obj("Outside").transform.position = new Vector3(0, 5.5f, 0);

            SumoSpawnerBehaviour spawner = On<SumoSpawnerBehaviour>(Obj("Spawner"));
            shot.spawner = spawner;
            spawner.sumoCharacter = game;
            // Two objects per spawn with a range of 2, taken from the four obstacle prefabs made
            // below. Each prefab has a Cone child tagged Barrier.
            spawner.numOfObjects = 2;
            spawner.maxRange = 2;
            spawner.spawnObjects = Enumerable.Range(1, 4).Select(i =>
            {
                GameObject obstacle = Obj("Obstacle" + i, prefabs);
                GameObject cone = Obj("Cone", obstacle);
                cone.tag = "Barrier";
                On<SpriteRenderer>(cone);
                On<Animator>(cone);
                return obstacle;
            }).ToArray();
            // Two barrier sprites and two animator controllers.
            spawner.barrierVariations = new[] { new Sprite { name = "barrierVariations[0]" }, new Sprite { name = "barrierVariations[1]" } };
            spawner.barrierAnimators = new[] { new RuntimeAnimatorController { name = "barrierAnimators[0]" }, new RuntimeAnimatorController { name = "barrierAnimators[1]" } };
            GameObject keeper = Obj("GoalKeeper", prefabs);
            keeper.tag = "GoalKeeper";
            On<SpriteRenderer>(keeper);
            On<Animator>(keeper);
            // The keeper's movement component starts disabled.
            On<SumoClarenceMovement>(keeper).enabled = false;
            spawner.goalKeeper = keeper;
            // Four places, Place1 to Place4, under the spawner. They are set by world position, so
            // the spawner's own position doesn't shift them: two at y -1 (x ±1.5) and two at y 0.3
            // (x ±1).
            var places = new[] { new Vector3(-1.5f, -1, 0), new Vector3(1.5f, -1, 0), new Vector3(-1, 0.3f, 0), new Vector3(1, 0.3f, 0) }
                .Select((at, i) => { GameObject place = Obj("Place" + (i + 1), spawner.gameObject); place.transform.position = at; return place.transform; }).ToList();
            spawner.viablePlaces = places;
            // A separate list of the same four transforms, so removing a place from one list
            // leaves the other whole.
            spawner.auxViablesPlaces = new List<Transform>(places);
            // A clone of Obstacle1 is placed at Place1, (-1.5, -1). Having no parent, the clone is
            // active even though its source sits under the inactive Prefabs object.
            Object.Instantiate(spawner.spawnObjects[0], places[0].position, Quaternion.identity);
        }

        /// <summary>MiniGame_5: the raccoon hops across the field, turned back at its limits, and eats the food on the spots.</summary>
        static void HopScene()
        {
            GameObject raccoon = Obj("Raccoon");
            // Starts at y 10, the base height of the hop lattice that the spots below lie on.
            raccoon.transform.position = new Vector3(0, 10, 0);
            On<SpriteRenderer>(raccoon);
            On<Animator>(raccoon);
            On<Collider2D>(raccoon);
            FuerzaMachapeController_ctrl game = On<FuerzaMachapeController_ctrl>(raccoon);
            // Three tutorial labels. timeText is then pointed at the frame's GameTime label.
            MiniGameParts parts = MiniGameFrame(game, 3);
            game.timeText = parts.gameTimeText;
            game.time = 60;
            game.eggAudioClips = Clips("eggAudioClips", 2);

            FuerzaMapacheSpawner spawner = On<FuerzaMapacheSpawner>(Obj("Spawner"));
            game.spawner = spawner;
            spawner.playerController = game;
            // The item count range runs from 10 to 20.
            spawner.minNumberIntemsRange = 10;
            spawner.maxNumberIntemsRange = 20;
            // GoodFood comes first and BadFood second, each tagged with its own name.
            spawner.pickUps = new[] { "GoodFood", "BadFood" }.Select(kind =>
            {
                GameObject food = Obj(kind, parts.prefabs);
                food.tag = kind;
                On<SpriteRenderer>(food);
                On<Animator>(food);
                On<Collider2D>(food);
                return food;
            }).ToArray();
            // Spots on the hops' lattice (x a multiple of 2.4, y 10 plus a multiple of 2), five rows of four.
            for (int i = 0; i < 20; i++)
            {
                GameObject spot = Obj("Spot", spawner.gameObject);
                spot.tag = "Spot";
                // Worked example: i % 4 is the column, so 2*(i%4)-3 runs -3, -1, 1, 3 and x takes
                // -7.2, -2.4, 2.4 and 7.2. Integer i / 4 is the row, so y takes 8, 0, -8, -16 and
                // -24. For example, i = 19 lands at (7.2, -24).
                spot.transform.position = new Vector3(2.4f * (2 * (i % 4) - 3), 8 - 8 * (i / 4), 0);
            }
            // The limits lie outside the spots. x ±9.6 is one 2.4 step past the outer columns at
            // ±7.2. y 13 is above the top row at 8, and y -27 is below the bottom row at -24.
            var limits = new Dictionary<string, Vector3>
            {
                ["LeftLimit"] = new Vector3(-9.6f, -7, 0), ["RightLimit"] = new Vector3(9.6f, -7, 0),
                ["UpLimit"] = new Vector3(0, 13, 0), ["DownLimit"] = new Vector3(0, -27, 0),
            };
            foreach (var limit in limits)
            {
                // Each limit is a root object named by its key, with a FuerzaMapacheLimits and a
                // 2D collider.
                GameObject edge = Obj(limit.Key);
                edge.transform.position = limit.Value;
                On<FuerzaMapacheLimits>(edge);
                On<Collider2D>(edge);
            }
        }
    }
}
