/*
 * Plays the single-player exercise scenes, added over MainMenu. Begin clears the counters, loads
 * the scene and swipes past the countdown. Swipe and Shake are internal so DuoExerciseTests can
 * reuse them. Count matches whole output lines. The tests check Interfaz_manager's stars, texts
 * and animation, the exercise's points and time, the achievement counters, and which scenes stay
 * loaded.
 */
using System;
using System.IO;
using System.Linq;
using Runner;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    /// <summary>The single-player exercises, from the context through the countdown and the player's shakes to the feedback.</summary>
    public class ExerciseTests
    {
        /// <summary>Starts the exercise as the player does, over MainMenu: the context, a swipe to the left, the countdown's end.</summary>
        static StringWriter Begin(string scene)
        {
            // New zeroed arrays, so the counters asserted afterwards come only from this run.
            PersistentData.achievementsRequirements = new int[34];
            PersistentData.individualInside = new int[10];
            PersistentData.loadedFromProfile = false;
            StringWriter output = Play.Start("MainMenu");
            Play.Run("add " + scene, "run 2");
            Swipe("CountDownAnim");
            return output;
        }

        /// <summary>The player swipes the countdown panel to the left, and the countdown (COUNTDOWN) ends.</summary>
        internal static void Swipe(string countDown)
        {
            // The touch moves from x 900 to x 400, a 500-pixel swipe to the left. Then 20 frames
            // let the countdown panel appear, and it must exist before ExitCountDown is called.
            Play.Run("touch Began 900 360", "run 1", "touch Moved 400 360 -500 0", "run 1", "touch Ended 400 360", "run 20");
            Assert.NotNull(GameObject.Find("countDownAnim"));
            Play.Run("call " + countDown + " ExitCountDown");
        }

        internal static void Shake(int times)
        {
            // One shake holds z at -3 for 4 frames and then at -1 for 4 frames, so it lasts 8
            // frames and gives one rising edge.
            for (int i = 0; i < times; i++) Play.Run("accel 0 0 -3", "run 4", "accel 0 0 -1", "run 4");
        }

        static T Find<T>() where T : Component { return (T)Host.FindComponent(typeof(T).Name); }

        /// <summary>
        /// Only exact lines count, so a line that merely contains the text is not counted.
        /// </summary>
        static int Count(StringWriter output, string line) { return output.ToString().Split(Environment.NewLine).Count(l => l == line); }

        [Fact]
        public void ThirtyShakesGiveThreeStarsAndTheGoodFeedback()
        {
            PersistentData.languange = 1;
            StringWriter output = Begin("Exercise_1_IN_IN");
            Interfaz_manager ui = Find<Interfaz_manager>();
            Assert.Equal("exerciseList[1].context.portuguese", ui.contexText.text);
            Assert.Equal(1, Count(output, "sound: exerciseList[1].contex.portuguese"));

            Shake(30);
            Play.Run("wait 25");
            Assert.Equal(3, ui.amountStar);
            // One getStarAudio line is logged for each star earned, three in all.
            Assert.Equal(3, Count(output, "sound: getStarAudio"));
            Assert.Equal("exerciseList[1].feedbackGood.portuguese", ui.feedbackText.text);
            Assert.Equal(1, Count(output, "sound: exerciseList[1].feedbackGood.portuguese"));
            Assert.Equal(ui.fullStar, ui.star3FB.sprite);
            Assert.Equal("Good", ui.parentCharacterContextFB.GetChild(0).GetComponent<CharacterContx_ctrl>().startAnimation);
            // Among the first 26 counters, only indices 2, 4, 14, 22 and 25 rise, once each.
            Assert.Equal(new[] { 0, 0, 1, 0, 1, 0, 0, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 0, 0, 0, 0, 0, 1, 0, 0, 1 },
                PersistentData.achievementsRequirements[..26]);

            Play.Run("call Interfaz_manager ExitExercise Exercise_1_IN_IN", "run 1");
            // ExitExercise unloads the exercise scene and keeps MainMenu loaded.
            Assert.False(SceneManager.GetSceneByName("Exercise_1_IN_IN").isLoaded);
            Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);
        }

        [Fact]
        public void StarIsAwardedOnceWhileThePointsStayOnItsThreshold()
        {
            PersistentData.languange = 0;
            StringWriter output = Begin("Exercise_1_IN_IN");
            Shake(10);
            Play.Run("wait 25");
            Interfaz_manager ui = Find<Interfaz_manager>();
            // Ten shakes reach the first star. The points stay at that value for the rest of the
            // time, yet the star sound plays only once.
            Assert.Equal(1, Count(output, "sound: getStarAudio"));
            Assert.Equal(1, ui.amountStar);
            Assert.Equal("exerciseList[1].feedbackBad.spanish", ui.feedbackText.text);
            Assert.Equal(ui.emptyStar, ui.star2FB.sprite);
            Assert.Equal("Bad", ui.parentCharacterContextFB.GetChild(0).GetComponent<CharacterContx_ctrl>().startAnimation);
        }

        [Fact]
        public void RisingEdgesCountAndSomeExercisesCountEverySecondOne()
        {
            Begin("Exercise_1_IN_IN");
            var exercise = Find<ExerciseGameplay_1_IN_IN_ctrl>();
            // A single push held for 30 frames is one rising edge, so it counts 1, and two shakes
            // bring the total to 3.
            Play.Run("accel 0 0 -3", "run 30", "accel 0 0 -1", "run 30");
            Assert.Equal(1, exercise.GetPoints());
            Shake(2);
            Assert.Equal(3, exercise.GetPoints());

            Begin("Exercise_4_IN_IN");
            Shake(4);
            // Exercise_4_IN_IN counts every second edge, so four shakes give 2.
            Assert.Equal(2, Find<ExerciseGameplay_4_IN_IN_ctrl>().GetPoints());
        }

        [Fact]
        public void ExercisesEndOnceAndOneWithoutScoreEndsWithTheGoodFeedback()
        {
            PersistentData.languange = 0;
            StringWriter output = Begin("Exercise_1_ES");
            Play.Run("wait 30");
            Interfaz_manager ui = Find<Interfaz_manager>();
            Assert.Equal("exerciseList[51].feedbackGood.spanish", ui.feedbackText.text);
            // Exercise_1_ES has no score, so the star panel stays hidden while the feedback is
            // still good. The end sound plays once.
            Assert.False(ui.starsFeedback.activeSelf);
            Assert.Equal("Good", ui.parentCharacterContextFB.GetChild(0).GetComponent<CharacterContx_ctrl>().startAnimation);
            Assert.Equal(1, Count(output, "sound: endExcAudio"));

            output = Begin("ExerciseGameplayJumpStar_ctrl");
            Shake(4);
            ui = Find<Interfaz_manager>();
            // In the jump-star scene four shakes give 2 points, and the end sound still plays only
            // once after the full wait.
            Assert.Equal(2, ui.exercise.GetPoints());
            Play.Run("wait 30");
            Assert.Equal(1, Count(output, "sound: endExcAudio"));
        }

        [Fact]
        public void ExercisesWhoseEventsHaveNoListenerStillCountDownAndStop()
        {
            foreach (string scene in new[] { "Exercise_2_CA", "Exercise_4_CA", "Exercise_6_CA", "Exercise_5_ES", "Exercise_9_ES",
                "Exercise_3_IN_IN", "Exercise_5_IN_IN", "Exercise_7_IN_IN", "Exercise_3_IN_OUT", "Exercise_4_IN_OUT", "ExerciseJump" })
            {
                StringWriter output = Play.Start("MainMenu");
                Play.Run("add " + scene);
                Interfaz_manager ui = Find<Interfaz_manager>();
                // The manager is disabled, so the test starts the exercise itself with
                // StartExercise, and the events fire with nobody listening.
                ui.enabled = false;
                Play.Run("run 2", "call " + ui.exercise.GetType().Name + " StartExercise", "wait 21");
                // After 21 seconds the time must rest between -0.1 and 0, stopped within a tenth
                // of a second past zero.
                Assert.InRange(ui.exercise.GetTimeLeft(), -0.1f, 0f);
                Assert.DoesNotContain("error:", output.ToString());
            }
        }

        [Fact]
        public void ScoredWarmUpsAndStretchesCountEachRisingEdge()
        {
            foreach (string scene in new[] { "Exercise_4_CA", "Exercise_5_CA", "Exercise_2_ES", "Exercise_8_ES" })
            {
                Begin(scene);
                ExerciseGameplay_ctrl exercise = Find<Interfaz_manager>().exercise;
                ((dynamic)exercise).needScore = true;
                Shake(3);
                Assert.Equal(3, exercise.GetPoints());
            }
        }

        [Fact]
        public void ExerciseRunsItsWholeTimeThroughAWholeMinute()
        {
            PersistentData.achievementsRequirements = new int[34];
            Play.Start("MainMenu");
            Play.Run("add Exercise_9_ES");
            var exercise = Find<ExerciseGameplay_9_ES_ctrl>();
            // The longer duration is written before the setup frames run. After one second of play
            // the exercise must still be running, with no feedback shown.
            exercise.setupExercise.exerciseList[59].child.level3.exerciseDuration = 60.1f;
            Play.Run("run 2");
            Swipe("CountDownAnim");
            Play.Run("wait 1");
            Assert.True(exercise.isStartGame);
            Assert.False(Find<Interfaz_manager>().uiFeedback.activeSelf);
        }

        [Fact]
        public void RestartedExerciseStartsFromNoPoints()
        {
            foreach (string scene in new[] { "Exercise_6_CA", "Exercise_8_CA", "Exercise_3_IN_IN", "Exercise_4_IN_IN", "Exercise_7_IN_OUT" })
            {
                Begin(scene);
                ExerciseGameplay_ctrl exercise = Find<Interfaz_manager>().exercise;
                Shake(3);
                Play.Run("wait 21");
                Assert.True(exercise.GetPoints() >= 2);
                string type = exercise.GetType().Name;
                // RestartExercise followed by StartExercise must bring the points back to 0, and
                // the next shake counts from there.
                Play.Run("call " + type + " RestartExercise", "call " + type + " StartExercise");
                Assert.Equal(0, exercise.GetPoints());
                Shake(1);
                Assert.Equal(1, exercise.GetPoints());
            }
        }

        [Fact]
        public void LevelIsChosenByTheSavedDifficultyAndTheAge()
        {
            Play.Start("DisclaimerCheck");
            // These prefs are set so that DisclaimerCheck loads a saved profile. The first field
            // of each progress string is 2, and exercise 1 then takes difficulty 2.
            PlayerPrefs.SetInt("HasChooseLanguage", 1);
            PlayerPrefs.SetString("Achievements", "0");
            PlayerPrefs.SetString("AchievementsRequirements", "0");
            foreach (string key in new[] { "IndividualInside", "IndividualOutside", "DualInside", "DualOutside" })
                PlayerPrefs.SetString(key, "2_1_1_1_1_1_1_1_1_1");
            Play.Run("load DisclaimerCheck", "run 1", "add Exercise_1_IN_IN");
            var exercise = Find<ExerciseGameplay_1_IN_IN_ctrl>();
            ProfileData entry = exercise.setupExercise.exerciseList[1];
            // Each level gets its own distinct duration and three-star score, so the asserts can
            // tell which level was picked: child level 2 gives 40 and 60.
            entry.child.level2 = new ExerciseData { exerciseDuration = 40, pointsForStar3 = 60 };
            entry.parent.level1 = new ExerciseData { exerciseDuration = 50, pointsForStar3 = 70 };
            entry.child.level3 = new ExerciseData { exerciseDuration = 60, pointsForStar3 = 80 };
            Play.Run("run 1");
            Assert.Equal(2, exercise.difficulty);
            Assert.Equal(40, exercise.timeExercise);
            Assert.Equal(60, Find<Interfaz_manager>().thirdStar);

            exercise.setupExercise.ageChild = 7;
            // With the child's age set to 7, the call with 8 and 1 picks parent level 1 (50 and
            // 70), and the call with 7 and 0 picks child level 3 (60 and 80).
            exercise.SetupExercise(1, 8, 1);
            Assert.Equal(new[] { 50f, 70f }, new[] { exercise.timeExercise, exercise.thirdStar });
            exercise.SetupExercise(1, 7, 0);
            Assert.Equal(new[] { 60f, 80f }, new[] { exercise.timeExercise, exercise.thirdStar });
        }
    }
}
