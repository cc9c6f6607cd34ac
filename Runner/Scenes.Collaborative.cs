// The scene table, the collaborative games: Pre_Collaboratives and the four scenes that LoadColl_test loads.
using System;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        static void CollaborativeScenes(string server)
        {
            Add("Pre_Collaboratives", () => On<LoadColl_test>(Obj("LoadColl_test")));
            Add("PowerPuff Girls", () => CollaborativeScene<ExerciseGameplay_1_COL_ctrl>(server, 0));
            Add("Steven Universe", () => CollaborativeScene<ExerciseGameplay_2_COL_ctrl>(server, 1));
            Add("We Bare Bears", () => CollaborativeScene<ExerciseGameplay_3_COL_ctrl>(server, 2));
            Add("Adventure Time Marceline Stakes", () => CollaborativeScene<ExerciseGameplay_4_COL_ctrl>(server, 3));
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
            apiObject.tag = "APIConnector";
            On<Api.APIConnector>(apiObject).baseUrl = server;

            GameObject root = Obj("Collaborative");
            On<AudioListener>(Obj("camera_UI", root));
            Obj("EventSystem", root);
            GameObject prefabs = Obj("Prefabs", root, false);

            dynamic controller = On<T>(Obj("Exercise", root));
            controller.idExerciseColl = id;
            controller.TimeExercise1 = controller.TimeExercise2 = controller.TimeExercise3 = 30;
            controller.threshold_Ex1 = 1.5f;
            controller.threshold_Ex2 = 1.3f;
            controller.threshold_Ex3 = 1.8f;
            controller.pointForDetect = new[] { 10, 5, 10 };
            controller.maxPointsColl = 300;

            Interfaz_Col_manager ui = On<Interfaz_Col_manager>(Obj("Interfaz_Col_manager", root));
            ui.exercise = controller;
            ui.cities = new[] { "Buenos Aires", "San Pablo", "Bogotá", "Ciudad de México", "Santo Domingo" };
            ui.currentScoreExColl = new int[3];
            ui.textExercise = Asset<LocalizationCollExercise_scrObj>("textExercise", a => a.exerciseList = Enumerable.Range(0, 4)
                .Select(i => new ExerciseCollText { context = new TextColl[3], feedbackGood = new TextColl[3], feedbackBad = new TextColl[3] }).ToList());
            ui.audioNarratorColl = Asset<AudioLocalizationColl_scrObj>("audioNarratorColl", a => a.exerciseList = Enumerable.Range(0, 4)
                .Select(i => new ExerciseCollAudio { contex = new LocalizedAudio[3], feedbackGood = new LocalizedAudio[3], feedbackBad = new LocalizedAudio[3] }).ToList());
            ui.textScenesColl = Asset<ExerciseCollSetup_scrObj>("textScenesColl", a => a.exerciseList.Add(new ExerciseCollSetup { titleExercise = new LocalizedCollTextGameplay[3] }));
            ui.textGameplayEx = Asset<LocalizedTextGameplay_scrObj>("textGameplayEx", a => a.exerciseList.Add(new TextExerciseGameplay { msgGameplay = new LocalizedTextGameplay[4] }));

            RectTransform canvas = Rect("Canvas", root);
            canvas.sizeDelta = new Vector2(1280, 720);
            ui.canvasRect = canvas;
            ui.posRefLeft = Obj("PosRefLeft", canvas.gameObject);
            ui.posRefLeft.transform.localPosition = new Vector3(-1280, 0, 0);
            ui.posRefMid = Obj("PosRefMid", canvas.gameObject);
            ui.posRefRight = Obj("PosRefRight", canvas.gameObject);
            ui.posStartFeed = Obj("PosStartFeed", canvas.gameObject);
            ui.posRefRight.transform.localPosition = ui.posStartFeed.transform.localPosition = new Vector3(1280, 0, 0);

            // The home panel: the city's end date and progress, and the three sub-exercises with their best scores.
            GameObject home = Obj("PanelHomeColl", canvas.gameObject);
            ui.panelHomeColl = home;
            ui.textFinishDate = Label("FinishDateTitle", home);
            ui.finalDateColl = Label("FinalDate", home);
            ui.scoreObjColl = On<Image>(Obj("ScoreObjective", home));
            ui.textTitlesExColl = new Text[3];
            ui.textHighScoreExColl = new Text[3];
            ui.bgHighScoreExHome = new Image[3];
            ui.cupHighScoreHome = new GameObject[3];
            ui.btnShareFB = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                Image slot = On<Image>(Rect("Exercise" + (i + 1), home).gameObject);
                ui.bgHighScoreExHome[i] = slot;
                ui.textTitlesExColl[i] = Label("Title", slot.gameObject);
                ui.textHighScoreExColl[i] = Label("HighScore", slot.gameObject);
                ui.cupHighScoreHome[i] = Obj("Cup", slot.gameObject);
                ui.btnShareFB[i] = Obj("ShareFB", slot.gameObject);
                On<Button>(ui.btnShareFB[i]);
            }

            // The intro of the chosen sub-exercise, waiting off screen to the right, with its character.
            RectTransform contex = Rect("ContexExercises", canvas.gameObject, false);
            contex.anchoredPosition = new Vector2(1280, 0);
            ui.contexExercises = contex.gameObject;
            ui.contexText = Label("ContexText", contex.gameObject);
            ui.parentsAnimContex = new GameObject[3];
            for (int i = 0; i < 3; i++) ui.parentsAnimContex[i] = Obj("AnimContex" + (i + 1), contex.gameObject, false);
            ui.parentCharacterContextEx1 = ui.parentsAnimContex[0].transform;
            ui.parentCharacterContextEx2 = ui.parentsAnimContex[1].transform;
            ui.parentCharacterContextEx3 = ui.parentsAnimContex[2].transform;
            ui.characterPrefabEx1 = Character("CharacterEx1", prefabs);
            ui.characterPrefabEx2 = Character("CharacterEx2", prefabs);
            ui.characterPrefabEx3 = Character("CharacterEx3", prefabs);

            // The panel swiped in from the right to start the countdown.
            RectTransform countDownPanel = Rect("PanelCountDown", canvas.gameObject);
            ui.panelCountDown = countDownPanel;
            ui.panelCountDownObj = countDownPanel.gameObject;
            ui.slotNextScreen = On<Image>(Rect("SlotNextScreen", countDownPanel.gameObject).gameObject);

            GameObject gameplay = Obj("UIGamePlay", canvas.gameObject);
            ui.uiGamePlay = gameplay;
            ui.textScoreGameplayColl = Label("Score", gameplay);
            ui.txt_TimeExercise = Label("Time", gameplay);
            ui.faceChar = On<Image>(Obj("FaceChar", gameplay));
            ui.facesCharactersEx1 = Faces("facesCharactersEx1");
            ui.facesCharactersEx2 = Faces("facesCharactersEx2");
            ui.facesCharactersEx3 = Faces("facesCharactersEx3");
            ui.msgExercise = Obj("MsgExercise", gameplay);
            ui.textMsgExercise = Label("Text", ui.msgExercise);

            GameObject countDown = Obj("CountDownAnim", canvas.gameObject, false);
            On<Animator>(countDown);
            CountDownCollAnim countDownAnim = On<CountDownCollAnim>(countDown);
            countDownAnim.exercise = controller;
            countDownAnim.panelCountDown = ui.panelCountDownObj;
            countDownAnim.panelGamePlay = gameplay;
            countDownAnim.panelHomeColl = home;
            ui.countDownAnim = countDown;

            // The feedback panel, waiting off screen to the right: the score against the best, and the character's spot for each sub-exercise.
            GameObject feedback = Obj("UIFeedback", canvas.gameObject, false);
            feedback.transform.localPosition = new Vector3(1280, 0, 0);
            ui.uiFeedback = feedback;
            ui.feedbackText = Label("Feedback", feedback);
            ui.scoreTitleFB = Label("ScoreTitle", feedback);
            ui.textCurrentScoreFB = Label("CurrentScore", feedback);
            ui.highscoreTitleFB = Label("HighScoreTitle", feedback);
            ui.textHighScoreFB = Label("HighScore", feedback);
            ui.parentCharacterFB = Rect("Characters", feedback);
            ui.parentCharacterContextFB = Obj("CharacterFB1", ui.parentCharacterFB.gameObject).transform;
            ui.parentCharacterContextFB2 = Obj("CharacterFB2", ui.parentCharacterFB.gameObject).transform;
            ui.parentCharacterContextFB3 = Obj("CharacterFB3", ui.parentCharacterFB.gameObject).transform;
            On<PlayStarsFBColl>(Obj("Stars", feedback)).uiIndividual = ui;

            Text updateScore = Label("LabelUpdateScore", canvas.gameObject);
            updateScore.transform.localPosition = new Vector3(0, 350, 0);
            ui.labelUpdateScore = updateScore.gameObject;
            ui.textLabelUpdateScore = updateScore;

            ParentControl parentControl = On<ParentControl>(Obj("ParentControl", canvas.gameObject, false));
            parentControl.numberList = new[] { 0, 5 };
            parentControl.localizationTitle = Named("localizationTitle", 2);
            parentControl.localizationError = Named("localizationError", 2);
            parentControl.localizationbtn = Named("localizationbtn", 2);
            ui.panelParentCtrl = parentControl.gameObject;

            GameObject tutorialObject = Obj("TutorialColl", canvas.gameObject);
            TutorialColl_ctrl tutorial = On<TutorialColl_ctrl>(tutorialObject);
            tutorial.animTutorial = On<Animator>(tutorialObject);
            tutorial.textTutorial = Label("Text", tutorialObject);
            tutorial.localizedTextTutorial_ESP = Named("localizedTextTutorial_ESP", 4);
            tutorial.localizedTextTutorial_POR = Named("localizedTextTutorial_POR", 4);
        }

        /// <summary>An asset with the list entries that the code reads; as the filler does, its strings name their own path and its clips are blanks.</summary>
        static TAsset Asset<TAsset>(string name, Action<TAsset> entries) where TAsset : ScriptableObject
        {
            TAsset asset = ScriptableObject.CreateInstance<TAsset>();
            asset.name = name;
            entries(asset);
            FillAsset(asset, "");
            return asset;
        }

        /// <summary>A character prefab: what CreateCharacter copies, with the animator that its controller plays.</summary>
        static GameObject Character(string name, GameObject prefabs)
        {
            GameObject character = Obj(name, prefabs);
            On<Animator>(character);
            On<CharacterContx_ctrl>(character);
            return character;
        }

        /// <summary>Faces to draw from: LoadTexture draws again until the face changes, so it needs two.</summary>
        static Sprite[] Faces(string name)
        {
            return Enumerable.Range(0, 2).Select(i => (Sprite)Placeholder(typeof(Sprite), name + "[" + i + "]", null, null)).ToArray();
        }

        static string[] Named(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => name + "[" + i + "]").ToArray();
        }
    }
}
