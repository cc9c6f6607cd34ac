// The scene table, the mini-games: MiniGame_4 and MiniGame_5.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        static void MiniGame45Scenes()
        {
            Add("MiniGame_4", KickScene);
            Add("MiniGame_5", HopScene);
        }

        /// <summary>
        /// What the mini-games share, set on the game's controller by its field names: the main camera,
        /// the tutorial panel with its texts and BeginPlay button, the points, the countdown screen, the
        /// pause button and background, the results panel, the mixers and the localized texts.
        /// Returns the canvas.
        /// </summary>
        static GameObject MiniGameFrame(Component controller, int tutorialTexts)
        {
            dynamic game = controller;
            GameObject camera = Obj("Main Camera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            On<AudioListener>(camera);
            game.mainCam = On<Camera>(camera);
            GameObject canvas = Obj("Canvas");
            GameObject panel = Obj("Panel", Obj("Tutorial", canvas));
            game.tutorialTexts = Enumerable.Range(1, tutorialTexts).Select(i => Label("TutorialText" + i, panel)).ToArray();
            On<Button>(Obj("BeginPlay", panel));
            game.pointsText = Label("Points", canvas);
            On<Image>(Obj("PauseButton", canvas));
            game.countdownScreen = Obj("Countdown", canvas, false);
            game.pauseBackground = Obj("PauseBackground", canvas, false);
            GameObject results = Obj("Results", canvas, false);
            game.results = results;
            game.scoreText = Label("Score", results);
            game.scoreResult = Label("ScoreResult", results);
            var mixer = new AudioMixer { name = "Mixer" };
            game.sfxMixer = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
            game.musicMixer = new AudioMixerGroup { name = "Music", audioMixer = mixer };
            var texts = ScriptableObject.CreateInstance<LocalizationInfoSet_scrObj>();
            texts.name = "localizationInfo";
            texts.miniGameInfo_1.points = new string[2];
            texts.miniGameInfo_1.scores = new string[2];
            texts.miniGameInfo_4.tutorial_1 = new string[2];
            texts.miniGameInfo_4.tutorial_2 = new string[2];
            texts.miniGameInfo_5.tutorial = new string[2];
            texts.miniGameInfo_5.info_1 = new string[2];
            texts.miniGameInfo_5.info_2 = new string[2];
            FillAsset(texts, "");
            game.localizationInfo = texts;
            return canvas;
        }

        static AudioClip[] Clips(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => new AudioClip { name = name + "[" + i + "]" }).ToArray();
        }

        /// <summary>MiniGame_4: kicks along a drawn curve past barriers (a keeper above 20 points) into the goal.</summary>
        static void KickScene()
        {
            GameObject prefabs = Obj("Prefabs", null, false);
            GameObject controller = Obj("Game");
            SumoCharacterController_ctrl game = On<SumoCharacterController_ctrl>(controller);
            game.gameTimeText = Label("Timer", MiniGameFrame(game, 2));
            game.gameTime = 60;
            game.startPosition = Obj("StartPosition", controller).transform;
            game.endPosition = Obj("EndPosition", controller).transform;
            game.guideObject = Obj("Guide", prefabs);
            game.guideObject.tag = "Guide";
            game.spline = On<BezierSpline>(Obj("Curve"));
            game.spline.Reset();
            game.curveParent = game.spline.transform;

            GameObject character = Obj("Character");
            character.transform.position = new Vector3(0, -3.5f, 0);
            On<SpriteRenderer>(character);
            On<Animator>(character);
            game.character = character.transform;
            GameObject ball = Obj("Ball");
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
            spawner.barrierVariations = new[] { new Sprite { name = "barrierVariations[0]" }, new Sprite { name = "barrierVariations[1]" } };
            spawner.barrierAnimators = new[] { new RuntimeAnimatorController { name = "barrierAnimators[0]" }, new RuntimeAnimatorController { name = "barrierAnimators[1]" } };
            GameObject keeper = Obj("GoalKeeper", prefabs);
            keeper.tag = "GoalKeeper";
            On<SpriteRenderer>(keeper);
            On<Animator>(keeper);
            On<SumoClarenceMovement>(keeper).enabled = false;
            spawner.goalKeeper = keeper;
            var places = new[] { new Vector3(-1.5f, -1, 0), new Vector3(1.5f, -1, 0), new Vector3(-1, 0.3f, 0), new Vector3(1, 0.3f, 0) }
                .Select((at, i) => { GameObject place = Obj("Place" + (i + 1), spawner.gameObject); place.transform.position = at; return place.transform; }).ToList();
            spawner.viablePlaces = places;
            spawner.auxViablesPlaces = new List<Transform>(places);
            Object.Instantiate(spawner.spawnObjects[0], places[0].position, Quaternion.identity);
        }

        /// <summary>MiniGame_5: the raccoon hops across the field, turned back at its limits, and eats the food on the spots.</summary>
        static void HopScene()
        {
            GameObject raccoon = Obj("Raccoon");
            raccoon.transform.position = new Vector3(0, 10, 0);
            On<SpriteRenderer>(raccoon);
            On<Animator>(raccoon);
            On<Collider2D>(raccoon);
            FuerzaMachapeController_ctrl game = On<FuerzaMachapeController_ctrl>(raccoon);
            game.timeText = Label("Timer", MiniGameFrame(game, 3));
            game.time = 60;
            game.eggAudioClips = Clips("eggAudioClips", 2);

            FuerzaMapacheSpawner spawner = On<FuerzaMapacheSpawner>(Obj("Spawner"));
            game.spawner = spawner;
            spawner.playerController = game;
            spawner.minNumberIntemsRange = 10;
            spawner.maxNumberIntemsRange = 20;
            GameObject prefabs = Obj("Prefabs", null, false);
            spawner.pickUps = new[] { "GoodFood", "BadFood" }.Select(kind =>
            {
                GameObject food = Obj(kind, prefabs);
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
                spot.transform.position = new Vector3(2.4f * (2 * (i % 4) - 3), 8 - 8 * (i / 4), 0);
            }
            var limits = new Dictionary<string, Vector3>
            {
                ["LeftLimit"] = new Vector3(-9.6f, -7, 0), ["RightLimit"] = new Vector3(9.6f, -7, 0),
                ["UpLimit"] = new Vector3(0, 13, 0), ["DownLimit"] = new Vector3(0, -27, 0),
            };
            foreach (var limit in limits)
            {
                GameObject edge = Obj(limit.Key);
                edge.transform.position = limit.Value;
                On<FuerzaMapacheLimits>(edge);
                On<Collider2D>(edge);
            }
        }
    }
}
