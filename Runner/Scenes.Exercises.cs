// The scene table, the exercise scenes, single-player and duo, made by one rule from each controller's type.
using System;
using System.Collections;
using System.Reflection;
using System.Text.RegularExpressions;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        // A phone lying still reads a magnitude of 1 that does not change; a shaken one, for example
        // (0, 0, -3), reads more than MagnitudeThreshold, and its filtered magnitude changes faster
        // than SpeedThreshold per second while it goes from one reading to the other.
        const float MagnitudeThreshold = 2, SpeedThreshold = 3;

        // The ids index the exercises' setup, texts and narration: a kind's place here gives the tens
        // of its ids (1-10 single-player inside, 11-20 outside ...), which puts the warm-ups and
        // stretches at 40-49 and 50-59, the ranges that Interfaz_manager.UnlockAchievement reads.
        static readonly string[] Kinds = { "IN_IN", "IN_OUT", "DU_IN", "DU_OUT", "CA", "ES" };
        const int ExerciseIds = 60;

        // The controllers that count no points (the stretches and two warm-ups).
        static readonly string[] Uncounted = { "Exercise_4_CA", "Exercise_5_CA", "Exercise_1_ES", "Exercise_2_ES", "Exercise_5_ES", "Exercise_8_ES", "Exercise_9_ES" };

        static void ExerciseScenes()
        {
            foreach (Type type in typeof(PersistentData).Assembly.GetTypes())
            {
                Match name = Regex.Match(type.Name, @"^Exercise(Duo)?Gameplay_(\d+)_(IN_IN|IN_OUT|DU_IN|DU_OUT|CA|ES)_ctrl$");
                if (!name.Success) continue;
                int number = int.Parse(name.Groups[2].Value);
                string scene = "Exercise" + name.Groups[1].Value + "_" + number + "_" + name.Groups[3].Value;
                int id = Array.IndexOf(Kinds, name.Groups[3].Value) * 10 + number;
                // The key that FavoritesInfo.FavoriteExersice saves for the exercise: number, I/D, inside/outside.
                string favorite = number + (name.Groups[1].Success ? "D" : "I") + (name.Groups[3].Value.EndsWith("OUT") ? "O" : "I");
                if (name.Groups[1].Success) Add(scene, () => DuoExercise(type, id, number - 1).nameEx = favorite);
                else Add(scene, () => SingleExercise(type, id, number - 1, Array.IndexOf(Uncounted, scene) < 0).nameEx = favorite);
            }
            Add("ExerciseJump", () => SingleExercise(typeof(ExerciseGameplayJump_ctrl), 0, 0, true));
            Add("ExerciseGameplayJumpStar_ctrl", () =>
            {
                Interfaz_manager ui = SingleExercise(typeof(ExerciseGameplayJumpStar_ctrl), 0, 0, true);
                ((ExerciseGameplayJumpStar_ctrl)ui.exercise).uiManager = ui;
            });
            Add("acelerometerTest", AcelerometerTestScene);
        }

        /// <summary>A single-player exercise: its controller tuned, and Interfaz_manager with its countdown and feedback parts.</summary>
        static Interfaz_manager SingleExercise(Type controller, int id, int exerciseNum, bool needScore)
        {
            var exercise = (ExerciseGameplay_ctrl)Obj("Exercise").AddComponent(controller);
            Tune(exercise, id, exerciseNum, needScore, false);

            Interfaz_manager ui = ExerciseInterface<Interfaz_manager, CountDownAnim>(exercise);
            ui.btnRefresh = ui.canvasRect.Find("buttons/RefreshButton").gameObject;
            ui.faceFinn = On<Image>(Obj("faceFinn", ui.uiGamePlay));
            On<PlayStarsFBSingle>(ui.starsFeedback).uiIndividual = ui;
            return ui;
        }

        /// <summary>A duo exercise: its controller tuned for two turns, and Interfaz_Duo_manager with what it holds beyond the single-player manager.</summary>
        static Interfaz_Duo_manager DuoExercise(Type controller, int id, int exerciseNum)
        {
            var exercise = (ExerciseDuoGameplay_ctrl)Obj("Exercise").AddComponent(controller);
            Tune(exercise, id, exerciseNum, true, true);

            Interfaz_Duo_manager ui = ExerciseInterface<Interfaz_Duo_manager, CountDownDuoAnim>(exercise);
            GameObject canvas = ui.canvasRect.gameObject;
            ui.faceChar = On<Image>(Obj("faceChar", ui.uiGamePlay));
            ui.facesCharacters_Duo = Sprites("facesCharacters_Duo", 3);
            GameObject gamePlay = GamePlay(ui, "_Duo", canvas, false);
            ui.faceChar_Duo = On<Image>(Obj("faceChar_Duo", gamePlay));

            // Player 1's end slides this panel in from below; player 2 swipes the countdown panel again.
            GameObject prepare = Obj("uiPrepareDuo", canvas, false);
            prepare.transform.localPosition = new Vector3(0, -Screen.height, 0);
            ui.uiPrepareDuo = prepare;
            ui.secondPlayer = Label("secondPlayer", prepare);
            ui.uiCountDown = ui.panelCountDown.gameObject;
            CountDownDuoAnim countDown = ui.countDownAnim.GetComponent<CountDownDuoAnim>();
            countDown.uiDuo = ui;
            countDown.panelGamePlay_Duo = gamePlay;
            countDown.panelPlayerDuo = prepare;

            ui.bgStarsFBDuo = Obj("bgStarsFBDuo", ui.uiFeedback);
            GameObject starsFeedback = Obj("starsFeedbackDuo", ui.uiFeedback);
            ui.starsFeedbackDuo = starsFeedback;
            ui.star1FB_Duo = Star("star1FB_Duo", starsFeedback, ui.emptyStar);
            ui.star2FB_Duo = Star("star2FB_Duo", starsFeedback, ui.emptyStar);
            ui.star3FB_Duo = Star("star3FB_Duo", starsFeedback, ui.emptyStar);
            On<PlayStarsFB>(ui.starsFeedback).uiDuo = ui;
            return ui;
        }

        /// <summary>
        /// The tuning that a controller's fields take, for the fields it has: its setup (every id
        /// with ExerciseData's defaults), id, place in the saved difficulties, single-player or duo,
        /// scoring, and the thresholds that a shaken phone crosses and a still one doesn't; the Jump
        /// controllers, which have no setup, keep the defaults' duration and stars.
        /// </summary>
        static void Tune(Component exercise, int id, int exerciseNum, bool needScore, bool duo)
        {
            var level = new ExerciseData();
            Set(exercise, "setupExercise", ExerciseAsset<ExerciseSetup_scrObj>());
            Set(exercise, "idExercise", id);
            Set(exercise, "exerciseNum", exerciseNum);
            Set(exercise, "isIndividual", !duo);
            Set(exercise, "isDuoExercise", duo);
            Set(exercise, "needScore", needScore);
            Set(exercise, "threshold", MagnitudeThreshold);
            Set(exercise, "thresholdAcce", MagnitudeThreshold);
            Set(exercise, "thresholdUp", SpeedThreshold);
            Set(exercise, "thresholdDown", -SpeedThreshold);
            Set(exercise, "timeExercise", level.exerciseDuration);
            Set(exercise, "firstStar", level.pointsForStar1);
            Set(exercise, "secondStar", level.pointsForStar2);
            Set(exercise, "thirdStar", level.pointsForStar3);
        }

        static void Set(Component component, string field, object value)
        {
            FieldInfo f = component.GetType().GetField(field);
            if (f != null) f.SetValue(component, value);
        }

        /// <summary>
        /// What Interfaz_manager and Interfaz_Duo_manager both hold, set on the manager T on the
        /// canvas: the exercise; the texts, messages and narration of every id; the three characters
        /// as prefabs carrying CharacterContx_ctrl; the panels from the context through the countdown
        /// (inactive, with EndCountdownAnim and the countdown component TCountDown, which ends it
        /// into the gameplay panel) to the feedback. The manager's parent holds the "camera_UI" and
        /// "EventSystem" that it turns off when it loads a scene; the buttons carry the tags it
        /// looks up.
        /// </summary>
        static T ExerciseInterface<T, TCountDown>(MonoBehaviour exercise) where T : MonoBehaviour where TCountDown : MonoBehaviour
        {
            GameObject root = Obj("Interfaz");
            On<AudioListener>(On<Camera>(Obj("camera_UI", root)).gameObject);
            Obj("EventSystem", root);
            GameObject prefabs = Obj("Prefabs", root, false);
            RectTransform canvas = Rect("Canvas", root);
            canvas.sizeDelta = new Vector2(Screen.width, Screen.height);
            T manager = On<T>(canvas.gameObject);
            dynamic ui = manager;
            ui.exercise = (dynamic)exercise;
            ui.textExercise = ExerciseAsset<LocalizationExercise_scrObj>();
            ui.audioExercise = ExerciseAsset<AudioLocalization_scrObj>();
            var messages = ScriptableObject.CreateInstance<LocalizedTextGameplay_scrObj>();
            messages.exerciseList.Add(new TextExerciseGameplay { msgGameplay = new LocalizedTextGameplay[4], secondPlayer = new LocalizedTextGameplay[1] });
            FillAsset(messages, "");
            ui.textGameplayEx = messages;
            ui.characterPrefab = Character("CharacterContext", prefabs);
            ui.characterPrefabFBGood = Character("CharacterGood", prefabs);
            ui.characterPrefabFBBad = Character("CharacterBad", prefabs);
            ui.nameAnimation = "Context";
            ui.nameAnimationFBGood = "Good";
            ui.nameAnimationFBBad = "Bad";
            ui.needRefresh = true;
            ui.canvasRect = canvas;

            GameObject context = Obj("uiContextualization", canvas.gameObject);
            ui.uiContextualization = context;
            ui.contexText = Label("contexText", context);
            ui.parentCharacterContext = Obj("parentCharacterContext", context).transform;
            ui.panelCountDown = Rect("panelCountDown", canvas.gameObject);
            GameObject countDown = Obj("countDownAnim", canvas.gameObject, false);
            On<Animator>(countDown);
            On<EndCountdownAnim>(countDown);
            ui.countDownAnim = countDown;
            dynamic endCountDown = On<TCountDown>(countDown);
            endCountDown.exercise = (dynamic)exercise;
            endCountDown.panelCountDown = ui.panelCountDown.gameObject;
            endCountDown.panelGamePlay = GamePlay(manager, "", canvas.gameObject, true);
            ui.facesCharacters = (Sprite[])FillValue(new Sprite[3], typeof(Sprite[]), "facesCharacters");

            GameObject feedback = Obj("uiFeedback", canvas.gameObject, false);
            feedback.transform.localPosition = new Vector3(0, -Screen.height, 0);
            ui.uiFeedback = feedback;
            ui.feedbackText = Label("feedbackText", feedback);
            RectTransform character = Rect("parentCharacterFB", feedback);
            ui.parentCharacterFB = character;
            ui.parentCharacterContextFB = character;
            ui.bgStarsFB = Obj("bgStarsFB", feedback);
            GameObject starsFeedback = Obj("starsFeedback", feedback);
            ui.starsFeedback = starsFeedback;
            var emptyStar = (Sprite)Placeholder(typeof(Sprite), "emptyStar", null, null);
            ui.emptyStar = emptyStar;
            ui.star1FB = Star("star1FB", starsFeedback, emptyStar);
            ui.star2FB = Star("star2FB", starsFeedback, emptyStar);
            ui.star3FB = Star("star3FB", starsFeedback, emptyStar);

            GameObject buttons = Obj("buttons", canvas.gameObject);
            Obj("RefreshButton", buttons).tag = "RefreshButton";
            // The favourite button, tagged as Interfaz_manager looks it up; FavoriteButtonBehaviour runs its Animator.
            GameObject favorite = FavoriteButton("FavoritesButton", buttons);
            favorite.tag = "FavoritesButton";
            On<Image>(favorite);
            On<Animator>(favorite);
            On<FavoriteButtonBehaviour>(favorite);
            return manager;
        }

        /// <summary>A player's gameplay panel, set on the manager's fields whose names end in SUFFIX: the time, the stars and the message.</summary>
        static GameObject GamePlay(MonoBehaviour ui, string suffix, GameObject canvas, bool active)
        {
            GameObject gamePlay = Obj("uiGamePlay" + suffix, canvas, active);
            Set(ui, "uiGamePlay" + suffix, gamePlay);
            Set(ui, "txt_TimeExercise" + suffix, Label("txt_TimeExercise" + suffix, gamePlay));
            GameObject stars = Obj("panelStarsExercise" + suffix, gamePlay);
            Set(ui, "panelStarsExercise" + suffix, stars);
            for (int i = 1; i <= 3; i++) Set(ui, "star" + i + "AnimCtrl" + suffix, On<Animator>(Obj("star" + i + "AnimCtrl" + suffix, stars)));
            GameObject message = Obj("msgExercise" + suffix, gamePlay);
            On<DeactivateMsgExercise>(message).msgExercise = message;
            Set(ui, "msgExercise" + suffix, message);
            Set(ui, "textMsgExercise" + suffix, Label("textMsgExercise" + suffix, message));
            return gamePlay;
        }

        /// <summary>An asset whose exerciseList has an entry for every exercise id, filled as the filler fills one.</summary>
        static T ExerciseAsset<T>() where T : ScriptableObject
        {
            T asset = ScriptableObject.CreateInstance<T>();
            var list = (IList)typeof(T).GetField("exerciseList").GetValue(asset);
            for (int i = 0; i < ExerciseIds; i++) list.Add(null);
            FillAsset(asset, "");
            return asset;
        }

        static Image Star(string name, GameObject parent, Sprite sprite)
        {
            Image star = On<Image>(Obj(name, parent));
            star.sprite = sprite;
            return star;
        }

        static void AcelerometerTestScene()
        {
            acelerometerTest test = On<acelerometerTest>(Obj("acelerometerTest"));
            test.threshold = MagnitudeThreshold;
            test.thresholdAcce = MagnitudeThreshold;
            test.timeExercise = new ExerciseData().exerciseDuration;
            test.audioTwo.audioClip = (AudioClip)Placeholder(typeof(AudioClip), "audioTwo", null, null);
        }
    }
}
