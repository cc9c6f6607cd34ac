// The scene table, the collaborative games: Pre_Collaboratives and the four scenes that LoadColl_test loads.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        /// <summary>
        /// The second argument is the collaborative id: 0 to 3 in the order below, and it indexes
        /// the four entries that each text and audio asset gets.
        /// </summary>
        static void CollaborativeScenes(string server)
        {
            Add("Pre_Collaboratives", () => On<LoadColl_test>(Obj("LoadColl_test")));
            Add("PowerPuff Girls", () => CollaborativeScene<ExerciseGameplay_1_COL_ctrl>(server, 0));
            Add("Steven Universe", () => CollaborativeScene<ExerciseGameplay_2_COL_ctrl>(server, 1));
            Add("We Bare Bears", () => CollaborativeScene<ExerciseGameplay_3_COL_ctrl>(server, 2));
            Add("Adventure Time Marceline Stakes", () => CollaborativeScene<ExerciseGameplay_4_COL_ctrl>(server, 3));
            // The JSON holds two games: one with status true and a total score of 1200, and one
            // with status false and 0.
            Add("URLTest", () => On<URLTest>(Obj("URLTest")).jsonItSelfPretty = GamesJson);
        }

        const string GamesJson = "{\"collaborativeGames\":["
            + "{\"gameName\":\"Reto Monserrate\",\"startDate\":{\"date\":\"2026-12-01 00:00:00.000000\",\"timezone_type\":3,\"timezone\":\"America/Bogota\"},"
            + "\"finalDate\":{\"date\":\"2026-12-31 23:59:59.000000\",\"timezone_type\":3,\"timezone\":\"America/Bogota\"},\"cityName\":\"Bogotá\",\"status\":true,\"totalScore\":1200},"
            + "{\"gameName\":\"Maratona Paulista\",\"startDate\":{\"date\":\"2027-01-01 00:00:00.000000\",\"timezone_type\":3,\"timezone\":\"America/Sao_Paulo\"},"
            + "\"finalDate\":{\"date\":\"2027-01-31 23:59:59.000000\",\"timezone_type\":3,\"timezone\":\"America/Sao_Paulo\"},\"cityName\":\"San Pablo\",\"status\":false,\"totalScore\":0}]}";

        /// <summary>A collaborative scene: the shared-goal home panel with three sub-exercises, their intro, countdown, gameplay and feedback.</summary>
        static void CollaborativeScene<T>(string server, int id) where T : ExerciseCollabGameplay_ctrl
        {
            GameObject apiObject = Obj("APIConnector");
            // The tag is set before the APIConnector component is added, and its baseUrl is the
            // server given to Host.Start.
            apiObject.tag = "APIConnector";
            On<Api.APIConnector>(apiObject).baseUrl = server;

            GameObject root = Obj("Collaborative");
            On<AudioListener>(Obj("camera_UI", root));
            Obj("EventSystem", root);
            // The third argument false makes the object inactive, so the character prefabs kept
            // under it run no scripts of their own.
            GameObject prefabs = Obj("Prefabs", root, false);

            // Through dynamic, the fields are bound at run time on the concrete controller type,
            // so a misspelt field fails only when the scene is loaded.
            dynamic controller = On<T>(Obj("Exercise", root));
            controller.idExerciseColl = id;
            // Each of the three sub-exercises lasts 30.
            controller.TimeExercise1 = controller.TimeExercise2 = controller.TimeExercise3 = 30;
            controller.threshold_Ex1 = 1.5f;
            controller.threshold_Ex2 = 1.3f;
            controller.threshold_Ex3 = 1.8f;
            // There is one entry per sub-exercise, in order 1 to 3, next to the thresholds above.
            controller.pointForDetect = new[] { 10, 5, 10 };
            controller.maxPointsColl = 300;

            Interfaz_Col_manager manager = On<Interfaz_Col_manager>(Obj("Interfaz_Col_manager", root));
            manager.exercise = controller;
            // These are the five city names the manager can match against a game's cityName,
            // including "Bogotá" and "San Pablo" as written in GamesJson.
            manager.cities = new[] { "Buenos Aires", "San Pablo", "Bogotá", "Ciudad de México", "Santo Domingo" };
            // There is one running score per sub-exercise.
            manager.currentScoreExColl = new int[3];
            // There are four entries, one per collaborative id 0 to 3, each with three slots for
            // the sub-exercises. They are built before FillAsset runs, so the filler fills every
            // slot.
            manager.textExercise = Asset<LocalizationCollExercise_scrObj>("textExercise", asset => asset.exerciseList = Enumerable.Range(0, 4)
                .Select(i => new ExerciseCollText { context = new TextColl[3], feedbackGood = new TextColl[3], feedbackBad = new TextColl[3] }).ToList());
            manager.audioNarratorColl = Asset<AudioLocalizationColl_scrObj>("audioNarratorColl", asset => asset.exerciseList = Enumerable.Range(0, 4)
                .Select(i => new ExerciseCollAudio { contex = new LocalizedAudio[3], feedbackGood = new LocalizedAudio[3], feedbackBad = new LocalizedAudio[3] }).ToList());
            // This list gets a single entry with three title slots. The gameplay messages below
            // get one entry with four message slots.
            manager.textScenesColl = Asset<ExerciseCollSetup_scrObj>("textScenesColl", asset => asset.exerciseList.Add(new ExerciseCollSetup { titleExercise = new LocalizedCollTextGameplay[3] }));
            manager.textGameplayEx = Asset<LocalizedTextGameplay_scrObj>("textGameplayEx", asset => asset.exerciseList.Add(new TextExerciseGameplay { msgGameplay = new LocalizedTextGameplay[4] }));

            RectTransform canvas = Rect("Canvas", root);
            // The canvas is 1280 wide, so the references at -1280, 0 and +1280 are one screen left
            // of it, on it, and right of it.
            canvas.sizeDelta = new Vector2(1280, 720);
            manager.canvasRect = canvas;
            manager.posRefLeft = Obj("PosRefLeft", canvas.gameObject);
            manager.posRefLeft.transform.localPosition = new Vector3(-1280, 0, 0);
            manager.posRefMid = Obj("PosRefMid", canvas.gameObject);
            manager.posRefRight = Obj("PosRefRight", canvas.gameObject);
            manager.posStartFeed = Obj("PosStartFeed", canvas.gameObject);
            // The right reference and the feedback start share +1280, so panels that wait there
            // enter from the same spot.
            manager.posRefRight.transform.localPosition = manager.posStartFeed.transform.localPosition = new Vector3(1280, 0, 0);

            // The home panel: the city's end date and progress, and the three sub-exercises with their best scores.
            GameObject home = Obj("PanelHomeColl", canvas.gameObject);
            // The home panel stays active when the scene starts, so it is the first screen shown.
            manager.panelHomeColl = home;
            manager.textFinishDate = Label("FinishDateTitle", home);
            manager.finalDateColl = Label("FinalDate", home);
            manager.scoreObjColl = On<Image>(Obj("ScoreObjective", home));
            manager.textTitlesExColl = new Text[3];
            manager.textHighScoreExColl = new Text[3];
            manager.bgHighScoreExHome = new Image[3];
            manager.cupHighScoreHome = new GameObject[3];
            manager.btnShareFB = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                // Each slot's own Image becomes its score background, and its title, score, cup
                // and share button are children named the same in every slot.
                Image slot = On<Image>(Rect("Exercise" + (i + 1), home).gameObject);
                manager.bgHighScoreExHome[i] = slot;
                manager.textTitlesExColl[i] = Label("Title", slot.gameObject);
                manager.textHighScoreExColl[i] = Label("HighScore", slot.gameObject);
                manager.cupHighScoreHome[i] = Obj("Cup", slot.gameObject);
                manager.btnShareFB[i] = Obj("ShareFB", slot.gameObject);
                On<Button>(manager.btnShareFB[i]);
            }

            // The intro of the chosen sub-exercise, waiting off screen to the right, with its character.
            RectTransform contex = Rect("ContexExercises", canvas.gameObject, false);
            // The intro panel is inactive and placed one canvas width to the right, like the
            // feedback panel.
            contex.anchoredPosition = new Vector2(1280, 0);
            manager.contexExercises = contex.gameObject;
            manager.contexText = Label("ContexText", contex.gameObject);
            manager.parentsAnimContex = new GameObject[3];
            // The three animation parents start inactive; the character holders for the
            // sub-exercises are their transforms, in order.
            for (int i = 0; i < 3; i++) manager.parentsAnimContex[i] = Obj("AnimContex" + (i + 1), contex.gameObject, false);
            manager.parentCharacterContextEx1 = manager.parentsAnimContex[0].transform;
            manager.parentCharacterContextEx2 = manager.parentsAnimContex[1].transform;
            manager.parentCharacterContextEx3 = manager.parentsAnimContex[2].transform;
            manager.characterPrefabEx1 = Character("CharacterEx1", prefabs);
            manager.characterPrefabEx2 = Character("CharacterEx2", prefabs);
            manager.characterPrefabEx3 = Character("CharacterEx3", prefabs);

            // The panel swiped in from the right to start the countdown.
            RectTransform countDownPanel = Rect("PanelCountDown", canvas.gameObject);
            // The panel is stored twice, as a RectTransform and as its GameObject.
            manager.panelCountDown = countDownPanel;
            manager.panelCountDownObj = countDownPanel.gameObject;
            manager.slotNextScreen = On<Image>(Rect("SlotNextScreen", countDownPanel.gameObject).gameObject);

            GameObject gameplay = Obj("UIGamePlay", canvas.gameObject);
            manager.uiGamePlay = gameplay;
            manager.textScoreGameplayColl = Label("Score", gameplay);
            manager.txt_TimeExercise = Label("Time", gameplay);
            manager.faceChar = On<Image>(Obj("FaceChar", gameplay));
            manager.facesCharactersEx1 = Faces("facesCharactersEx1");
            manager.facesCharactersEx2 = Faces("facesCharactersEx2");
            manager.facesCharactersEx3 = Faces("facesCharactersEx3");
            manager.msgExercise = Obj("MsgExercise", gameplay);
            manager.textMsgExercise = Label("Text", manager.msgExercise);

            GameObject countDown = Obj("CountDownAnim", canvas.gameObject, false);
            On<Animator>(countDown);
            CountDownCollAnim countDownAnim = On<CountDownCollAnim>(countDown);
            // The countdown knows the controller and the three panels (home, countdown and
            // gameplay) that it moves between.
            countDownAnim.exercise = controller;
            countDownAnim.panelCountDown = manager.panelCountDownObj;
            countDownAnim.panelGamePlay = gameplay;
            countDownAnim.panelHomeColl = home;
            manager.countDownAnim = countDown;

            // The feedback panel, waiting off screen to the right: the score against the best, and the character's spot for each sub-exercise.
            GameObject feedback = Obj("UIFeedback", canvas.gameObject, false);
            // This panel sits at the same +1280 as PosStartFeed.
            feedback.transform.localPosition = new Vector3(1280, 0, 0);
            manager.uiFeedback = feedback;
            manager.feedbackText = Label("Feedback", feedback);
            manager.scoreTitleFB = Label("ScoreTitle", feedback);
            manager.textCurrentScoreFB = Label("CurrentScore", feedback);
            manager.highscoreTitleFB = Label("HighScoreTitle", feedback);
            manager.textHighScoreFB = Label("HighScore", feedback);
            manager.parentCharacterFB = Rect("Characters", feedback);
            manager.parentCharacterContextFB = Obj("CharacterFB1", manager.parentCharacterFB.gameObject).transform;
            manager.parentCharacterContextFB2 = Obj("CharacterFB2", manager.parentCharacterFB.gameObject).transform;
            manager.parentCharacterContextFB3 = Obj("CharacterFB3", manager.parentCharacterFB.gameObject).transform;
            // The stars read the scores from this manager.
            On<PlayStarsFBColl>(Obj("Stars", feedback)).uiIndividual = manager;

            Text updateScore = Label("LabelUpdateScore", canvas.gameObject);
            // The label sits 350 above the canvas centre, near the top of the 720-high canvas.
            updateScore.transform.localPosition = new Vector3(0, 350, 0);
            manager.labelUpdateScore = updateScore.gameObject;
            manager.textLabelUpdateScore = updateScore;

            // Whatever object ShareGate builds on the canvas becomes the manager's
            // panelParentCtrl.
            manager.panelParentCtrl = ShareGate(server, canvas.gameObject, 1).gameObject;

            GameObject tutorialObject = Obj("TutorialColl", canvas.gameObject);
            TutorialColl_ctrl tutorial = On<TutorialColl_ctrl>(tutorialObject);
            tutorial.animTutorial = On<Animator>(tutorialObject);
            tutorial.textTutorial = Label("Text", tutorialObject);
            // Each of the two localized lists has four strings.
            tutorial.localizedTextTutorial_ESP = Strings("localizedTextTutorial_ESP", 4);
            tutorial.localizedTextTutorial_POR = Strings("localizedTextTutorial_POR", 4);
        }

        /// <summary>An asset with the list entries that the code reads; as the filler does, its strings name their own path and its clips are blanks.</summary>
        static TAsset Asset<TAsset>(string name, Action<TAsset> entries) where TAsset : ScriptableObject
        {
            TAsset asset = ScriptableObject.CreateInstance<TAsset>();
            asset.name = name;
            // The entries callback runs before FillAsset, so the filler sees lists that already
            // have their final counts and fills each slot.
            entries(asset);
            FillAsset(asset, "");
            return asset;
        }

        /// <summary>A character prefab: what CreateCharacter copies, with the animator that its controller plays.</summary>
        static GameObject Character(string name, GameObject prefabs)
        {
            GameObject character = Obj(name, prefabs);
            // The Animator is added before the controller, so the controller's object already has
            // one when it is created.
            On<Animator>(character);
            On<CharacterContx_ctrl>(character);
            return character;
        }

        /// <summary>Faces to draw from: LoadTexture draws again until the face changes, so it needs two.</summary>
        static Sprite[] Faces(string name)
        {
            // The two sprites are named, for example, "facesCharactersEx1[0]" and
            // "facesCharactersEx1[1]".
            return Enumerable.Range(0, 2).Select(i => (Sprite)Placeholder(typeof(Sprite), name + "[" + i + "]", null, null)).ToArray();
        }
    }
}
