// The scene table, the mini-games: MiniGame_1 to MiniGame_3, and the frame that every mini-game
// shares (MiniGameFrame). Prefabs stand under an inactive "Prefabs" object, so that only their
// clones are active.
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// Registers the three mini-game scenes by name. Each builder goes in as a method group, so
        /// no scene is built here; building happens only when a delegate is invoked.
        /// </summary>
        static void MiniGameScenes()
        {
            Add("MiniGame_1", PunchAndEatScene);
            Add("MiniGame_2", LaneCatchScene);
            Add("MiniGame_3", FingerDragScene);
        }

        /// <summary>The parts of a mini-game's frame, named as the controllers' fields that hold them.</summary>
        class MiniGameParts
        {
            /// <summary>
            /// These field names are the keys of MiniGameFrame's reflection loop. A controller
            /// field with the same name and a fitting type receives the part, so renaming a field
            /// here silently cuts that link.
            /// </summary>
            public Camera mainCam;
            public GameObject UIEventSystem, countdownScreen, pauseBackground, results, favoriteButton;
            public LocalizationInfoSet_scrObj localizationInfo;
            /// <summary>
            /// The length comes from MiniGameFrame's tutorialTexts argument: with 2 it holds the
            /// labels TutorialText1 and TutorialText2.
            /// </summary>
            public Text[] tutorialTexts;
            public Text gameTimeText, pointsText, scoreText, scoreResult;
            public Image endGameButton;
            public Button beginGameButton;
            public AudioSource music;
            public AudioMixerGroup sfxMixer, musicMixer;
            /// <summary>
            /// Scene builders read canvas and prefabs from the returned parts and hang their own
            /// objects under them.
            /// </summary>
            public GameObject canvas, prefabs;
        }

        /// <summary>
        /// The frame that the mini-games share: camera, event system, texts, the tutorial panel (its
        /// texts and BeginPlay), the countdown screen, timer, points, pause, favourite and end
        /// buttons, the results panel and the mixer. Each field of the controller named as a part
        /// gets that part (a GameObject field, the part's object).
        /// </summary>
        static MiniGameParts MiniGameFrame(MonoBehaviour controller, int tutorialTexts)
        {
            var parts = new MiniGameParts();
            // Tagged MainCamera so that Camera.main finds it. It sits at z -10 and by default
            // looks along +z, so it faces the scene objects at z 0.
            GameObject camera = Obj("MainCamera");
            camera.tag = "MainCamera";
            camera.transform.position = new Vector3(0, 0, -10);
            parts.mainCam = On<Camera>(camera);
            On<AudioListener>(camera);
            // The music source is a child of the camera, beside the camera's AudioListener.
            parts.music = Sound("Music", camera);
            parts.UIEventSystem = Obj("EventSystem");
            parts.localizationInfo = MiniGameTexts();
            // Both groups point at this one new mixer, so SFX and music share a single mixer.
            var mixer = new AudioMixer { name = "Mixer" };
            parts.sfxMixer = new AudioMixerGroup { name = "SFX", audioMixer = mixer };
            parts.musicMixer = new AudioMixerGroup { name = "Music", audioMixer = mixer };

            GameObject canvas = parts.canvas = Obj("Canvas");
            // FuerzaMapacheSpawner's BeginPlay hides the button's grandparent, the tutorial.
            GameObject tutorial = Obj("Panel", Obj("Tutorial", canvas));
            // Range(1, n) numbers the labels from 1. A count of 0 gives an empty array and a panel
            // with no texts.
            parts.tutorialTexts = Enumerable.Range(1, tutorialTexts).Select(i => Label("TutorialText" + i, tutorial)).ToArray();
            parts.beginGameButton = On<Button>(Obj("BeginPlay", tutorial));
            // The countdown animation's last event (fired through `call`) starts the game music and hides it.
            parts.countdownScreen = Obj("Countdown", canvas, false);
            // EndCountdownAnim gets the same AudioSource that is stored in parts.music, the
            // camera's child, not a second source.
            On<EndCountdownAnim>(parts.countdownScreen).music = parts.music;
            parts.gameTimeText = Label("GameTime", canvas);
            parts.pointsText = Label("Points", canvas);
            parts.favoriteButton = FavoriteButton("FavoriteButton", canvas);
            // The end button's part is its Image, and its Button sits on the same object. A
            // controller field of type GameObject still reaches that object through the loop
            // below.
            parts.endGameButton = On<Image>(Obj("EndGameButton", canvas));
            On<Button>(parts.endGameButton.gameObject);
            // The pause button is not kept in the parts, so no controller field is ever filled
            // with it.
            On<Button>(On<Image>(Obj("PauseButton", canvas)).gameObject);
            parts.pauseBackground = Obj("PauseBackground", canvas, false);
            // Results starts inactive. The score labels and the home button are made inside it, so
            // they show only when it does.
            parts.results = Obj("Results", canvas, false);
            parts.scoreText = Label("ScoreTitle", parts.results);
            parts.scoreResult = Label("ScoreResult", parts.results);
            On<Button>(Obj("HomeButton", parts.results));
            parts.prefabs = Obj("Prefabs", null, false);

            // GetFields returns only public fields here, and Type.GetField(name) finds only public
            // controller fields, so private controller fields are never filled.
            foreach (FieldInfo part in typeof(MiniGameParts).GetFields())
            {
                FieldInfo field = controller.GetType().GetField(part.Name);
                object value = part.GetValue(parts);
                // A component part is turned into its GameObject when the controller field wants
                // one. For example, endGameButton is an Image, but a controller whose
                // endGameButton is a GameObject gets the EndGameButton object.
                if (field != null && field.FieldType == typeof(GameObject) && value is Component component) value = component.gameObject;
                // IsInstanceOfType returns false for null and for any type that doesn't fit. A
                // missing field or a mismatch, such as a Text part for a Button field, is skipped
                // without error.
                if (field != null && field.FieldType.IsInstanceOfType(value)) field.SetValue(controller, value);
            }
            return parts;
        }

        /// <summary>The texts asset: every string array holds the two languages (0 Spanish, 1 Portuguese), each string naming its own path; achievement 1 is there for MiniGame_2.</summary>
        static LocalizationInfoSet_scrObj MiniGameTexts()
        {
            // Two achievement entries, at indexes 0 and 1, so that index 1 exists for the game
            // that reads it.
            var texts = ScriptableObject.CreateInstance<LocalizationInfoSet_scrObj>();
            texts.name = "localizationInfo";
            texts.achievementInfo = new[] { new AchievementInfo(), new AchievementInfo() };
            // The string arrays are sized before FillAsset runs, so FillAsset finds two slots in
            // each array instead of null fields.
            TwoLanguages(texts);
            FillAsset(texts, "");
            return texts;
        }

        /// <summary>
        /// Walks the serialized fields of target recursively. Each string[] field, even a null one,
        /// is replaced by a new two-slot array, and whatever it held is discarded. Arrays are
        /// walked entry by entry, and non-null nested objects of project types are walked in turn.
        /// </summary>
        static void TwoLanguages(object target)
        {
            foreach (FieldInfo f in Serialization.AllFields(target.GetType()).Where(Serialization.IsSerialized))
            {
                object value = f.GetValue(target);
                // This test must come before the object[] one. By array covariance a string[]
                // value is also an object[], so it would otherwise be walked string by string
                // instead of being resized.
                if (f.FieldType == typeof(string[])) f.SetValue(target, new string[2]);
                else if (value is object[] entries) foreach (object entry in entries) TwoLanguages(entry);
                else if (value != null && IsProject(f.FieldType)) TwoLanguages(value);
            }
        }

        /// <summary>
        /// Each call makes a new child object holding an AudioSource and a fresh clip named after
        /// it, so callers get one source per name.
        /// </summary>
        static AudioSource Sound(string name, GameObject parent)
        {
            AudioSource source = On<AudioSource>(Obj(name, parent));
            source.clip = new AudioClip { name = name };
            return source;
        }

        /// <summary>
        /// Sets localPosition, so x and y are relative to parent. With a null parent they are world
        /// coordinates.
        /// </summary>
        static GameObject Placed(string name, GameObject parent, float x, float y)
        {
            GameObject go = Obj(name, parent);
            go.transform.localPosition = new Vector3(x, y, 0);
            return go;
        }

        // ---- MiniGame_1: punch the wood and eat the fish that fall, beside two AI bears

        static void PunchAndEatScene()
        {
            // The player bear stands at y -2, the same height as the two AI bears made below.
            GameObject bear = Placed("Bear", null, 0, -2);
            On<Animator>(bear);
            CharacterBehaviour_ctrl player = On<CharacterBehaviour_ctrl>(bear);
            // Two tutorial labels. The frame adds nothing under the bear, so Mouth and Fist, added
            // next, become its first two children.
            MiniGameParts parts = MiniGameFrame(player, 2);
            // Child 0 is the mouth and child 1 the fist, where the interaction collider goes.
            Placed("Mouth", bear, 0, 1.5f);
            Placed("Fist", bear, 0, 3);
            player.gameTime = 60;
            // The spawner is later given this same array, so the player and the spawner share the
            // two clips.
            player.punchClip = new[] { new AudioClip { name = "punchClip[0]" }, new AudioClip { name = "punchClip[1]" } };

            // Chunk prefabs with 2D bodies. Every interaction collider made below gets these two.
            GameObject woodChunk = Obj("WoodChunk", parts.prefabs), fishChunk = Obj("FishChunk", parts.prefabs);
            On<Rigidbody2D>(woodChunk);
            On<Rigidbody2D>(fishChunk);
            // Each call makes a new inactive root object. The player's collider and both AI bears'
            // colliders all point CB at the player's controller; only isAI tells them apart.
            GameObject Interaction(string name, bool isAI)
            {
                GameObject go = Obj(name, null, false);
                On<SphereCollider>(go);
                InteractionCollider collider = On<InteractionCollider>(go);
                collider.CB = player;
                collider.isAI = isAI;
                collider.woodChunks = new[] { woodChunk };
                collider.fishChunks = new[] { fishChunk };
                return go;
            }
            player.interactionCollider = Interaction("PlayerCollider", false);

            // Falling items use a 3D Rigidbody and SphereCollider, unlike the 2D chunks. Name and
            // tag are the same string, and each item gets a ChunkPoint child.
            GameObject Falling(string tag)
            {
                GameObject item = Obj(tag, parts.prefabs);
                item.tag = tag;
                On<Rigidbody>(item);
                On<SphereCollider>(item);
                Obj("ChunkPoint", item);
                return item;
            }
            // An AI bear mirrors the player: it has the same y, and its EatSpot and PunchSpot sit
            // at the same offsets (1.5 and 3) as Mouth and Fist.
            GameObject AIBear(string name, float x)
            {
                GameObject ai = Placed(name, null, x, -2);
                On<Animator>(ai);
                Placed("EatSpot", ai, 0, 1.5f);
                Placed("PunchSpot", ai, 0, 3);
                return ai;
            }
            GameObject spawnerObject = Obj("Spawner");
            SpawnerBehaviour spawner = On<SpawnerBehaviour>(spawnerObject);
            player.SB = spawner;
            spawner.characterBehaviour = player;
            // Three drop points at y 6, over x -5, 0 and 5. These are the x values of the left AI
            // bear, the player and the right AI bear.
            spawner.spawners = new[] { -5f, 0f, 5f }.Select(x => Placed("Drop", spawnerObject, x, 6).transform).ToArray();
            // Index 0 is Fish and index 1 is Wood.
            spawner.fallingObjects = new[] { Falling("Fish"), Falling("Wood") };
            spawner.punchClip = player.punchClip;
            // The arrays assigned below all follow this order: index 0 is the left bear and index
            // 1 the right. This holds for the animators, the colliders and the three sound arrays.
            GameObject[] bears = { AIBear("LeftBear", -5), AIBear("RightBear", 5) };
            spawner.AIBearsAnims = bears.Select(b => b.GetComponent<Animator>()).ToArray();
            // The collider objects are named LeftBearCollider and RightBearCollider, and each has
            // isAI set.
            spawner.AIBears = bears.Select(b => Interaction(b.name + "Collider", true)).ToArray();
            // Each sound is a child of its bear, named for example LeftBearHit.
            spawner.hitSound = bears.Select(b => Sound(b.name + "Hit", b)).ToArray();
            spawner.openMouthSound = bears.Select(b => Sound(b.name + "OpenMouth", b)).ToArray();
            spawner.eatingSound = bears.Select(b => Sound(b.name + "Eating", b)).ToArray();
        }

        // ---- MiniGame_2: two runners switch lanes to catch the good food

        static void LaneCatchScene()
        {
            // Tagged GameController, so other objects can find it by that tag.
            GameObject managerObject = Obj("GameController");
            managerObject.tag = "GameController";
            AthleteGameInfo_manager manager = On<AthleteGameInfo_manager>(managerObject);
            // The manager is the frame's controller, so its fields named as parts are filled. The
            // tutorial gets three labels.
            MiniGameParts parts = MiniGameFrame(manager, 3);
            manager.gameTime = 60;

            // Each runner stands at y -3 with a sprite named after it, and carries an
            // AthleteHitInfo linked back to the manager.
            GameObject Athlete(string name, float x)
            {
                GameObject athlete = Placed(name, null, x, -3);
                On<SpriteRenderer>(athlete).sprite = new Sprite { name = name };
                On<Animator>(athlete);
                On<Collider2D>(athlete);
                On<AthleteHitInfo>(athlete).AGI = manager;
                return athlete;
            }
            AthleteController_ctrl controller = On<AthleteController_ctrl>(Obj("AthleteController"));
            controller.AGI = manager;
            // x -5.8 and 5.8 are also the outer lanes of the spawners below, so each outer lane
            // lies directly above its runner.
            controller.leftChar = Athlete("LeftRunner", -5.8f);
            controller.rightChar = Athlete("RightRunner", 5.8f);
            // The left runner's animator comes first and the right runner's second.
            manager.animationStart = new[] { controller.leftChar.GetComponent<Animator>(), controller.rightChar.GetComponent<Animator>() };

            GameObject Food(string tag)
            {
                GameObject food = Obj(tag, parts.prefabs);
                food.tag = tag;
                On<SpriteRenderer>(food).sprite = new Sprite { name = tag };
                On<Collider2D>(food);
                On<AthleteFoodInfo>(food).AGI = manager;
                return food;
            }
            // GoodFood is index 0 and BadFood index 1. The same array and the same sprite list go
            // to both spawners.
            GameObject[] foodParts = { Food("GoodFood"), Food("BadFood") };
            Sprite[] goodFoodList = Enumerable.Range(0, 3).Select(i => new Sprite { name = "goodFoodList[" + i + "]" }).ToArray();
            // Each spawner sends food from above its runner's two lanes down to the runner (the spawn point's child 0).
            AthleteSpawner Spawner(string name, float outerLane, float innerLane)
            {
                GameObject spawnerObject = Obj(name);
                AthleteSpawner spawner = On<AthleteSpawner>(spawnerObject);
                spawner.AGI = manager;
                spawner.foodParts = foodParts;
                spawner.goodFoodList = goodFoodList;
                // Worked example: a spawn point at local y 4 has its Target at local y -7 under
                // it. Relative to the spawner object, the Target sits at 4 - 7 = -3, the runners'
                // y.
                spawner.spawners = new[] { outerLane, innerLane }.Select(x => Placed("SpawnPoint", spawnerObject, x, 4).transform).ToArray();
                foreach (Transform point in spawner.spawners) Placed("Target", point.gameObject, 0, -7);
                return spawner;
            }
            // The left lanes are at -5.8 and -1.5, and the right lanes mirror them at 5.8 and 1.5.
            manager.AS = new[] { Spawner("LeftSpawner", -5.8f, -1.5f), Spawner("RightSpawner", 5.8f, 1.5f) };

            // The achievement panel waits below the screen; ShowAchievement brings it up. This game has no Menu.
            GameObject panel = Placed("AchievementPanel", parts.canvas, 0, -720);
            AchievementBehaviour achievement = On<AchievementBehaviour>(panel);
            manager.achievementPanel = achievement;
            // This is the frame's texts asset, whose second achievement entry this game uses.
            achievement.localizationInfo = parts.localizationInfo;
            Obj("Shade", panel);
            GameObject achievementParent = Obj("AchievementParent", panel);
            achievement.achievementeNameText = Label("AchievementName", achievementParent);
            achievement.achievementDescriptionText = Label("AchievementDescription", achievementParent);
            achievement.achievementImage = On<Image>(Obj("AchievementImage", achievementParent));
            // Because the panel is passed in, HiddenMenu links it both ways (menu.achievementPanel
            // and panel.menu) instead of adding a second panel.
            HiddenMenu(panel, achievement);
        }

        // ---- MiniGame_3: drag the character past forty hazards, picking up what they carry

        static void FingerDragScene()
        {
            GameObject character = Obj("Character");
            On<SphereCollider>(character);
            CharacterController_ctrl controller = On<CharacterController_ctrl>(character);
            // Three tutorial labels. The frame adds nothing under the character, so Look, added
            // next, stays child 0.
            MiniGameParts parts = MiniGameFrame(controller, 3);
            // Child 0 shows the character (sprite, animator) and its child 0 the trail.
            GameObject look = Obj("Look", character);
            On<SpriteRenderer>(look);
            On<Animator>(look);
            On<Animator>(Obj("Trail", look));
            controller.gameTime = 60;
            // The distance text and the frame's Points label are one Text object.
            controller.distancePointText = parts.pointsText;
            controller.introMessage = Label("IntroMessage", parts.canvas);
            // Three entries in each of the sprite, animator and trail arrays.
            controller.PPGSprites = Enumerable.Range(0, 3).Select(i => new Sprite { name = "PPGSprites[" + i + "]" }).ToArray();
            controller.PPGAnimators = Enumerable.Range(0, 3).Select(i => new RuntimeAnimatorController { name = "PPGAnimators[" + i + "]" }).ToArray();
            controller.PPGTrails = Enumerable.Range(0, 3).Select(i => new RuntimeAnimatorController { name = "PPGTrails[" + i + "]" }).ToArray();
            controller.distanceReference = Obj("DistanceReference").transform;
            // The start point is a root object at world position (10, 0).
            controller.startPoint = Placed("StartPoint", null, 10, 0).transform;
            controller.movingBackground = Obj("Background");
            controller.shockPrefab = Obj("Shock", parts.prefabs);
            controller.gameInfo = On<HazardsGameInfo>(Obj("HazardsGameInfo"));

            // Each hazard prefab carries an inactive PickUp child with its own collider, and
            // HazardInfo.pickUp points at that child.
            GameObject Hazard(string name)
            {
                GameObject hazard = Obj(name, parts.prefabs);
                On<SphereCollider>(hazard);
                On<Animator>(hazard);
                GameObject pickUp = Obj("PickUp", hazard, false);
                On<SphereCollider>(pickUp);
                On<HazardInfo>(hazard).pickUp = pickUp.transform;
                return hazard;
            }
            HazardSpawner spawner = On<HazardSpawner>(Obj("HazardSpawner"));
            controller.hazardSpawner = spawner;
            spawner.characterController = controller;
            spawner.hazardsParent = Obj("Hazards").transform;
            GameObject sliding = Hazard("SlidingHazard"), spinning = Hazard("SpinningHazard");
            // The two prefabs differ only in their flags: the sliding one moves left and right
            // with mirroring, and the spinning one rotates.
            HazardBehaviour slides = On<HazardBehaviour>(sliding), spins = On<HazardBehaviour>(spinning);
            slides.moveLeftAndRight = slides.leftAndRightMirror = true;
            spins.rotate = true;
            // Added in order: sliding first, then spinning.
            spawner.levelHazards.Add(sliding);
            spawner.levelHazards.Add(spinning);
            // HundredLine is a root object at x -90, tagged and given a collider.
            spawner.hundredLine = Placed("HundredLine", null, -90, 0);
            spawner.hundredLine.tag = "HundredLine";
            On<SphereCollider>(spawner.hundredLine);
        }
    }
}
