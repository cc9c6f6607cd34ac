/*
 * Plays the duo exercise scenes, added over MainMenu. Begin clears the achievement counters, the
 * duo progress arrays and the list of finished exercises, then loads the scene and sets the
 * exercise's needScore field by reflection. Turn plays one player's turn using ExerciseTests'
 * Swipe and Shake. The tests then read Interfaz_Duo_manager's star counts, star sprites, panels
 * and texts, along with the narration lines in the output.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Runner;
using UnityEngine;
using Xunit;

namespace Game.Tests
{
    /// <summary>The duo exercises: player 1's turn, the prepare-player-2 panel, player 2's turn, and the feedback of both.</summary>
    public class DuoExerciseTests
    {
        /// <summary>
        /// The achievementsRequirements indices that the duo tests expect to rise. At 457 the sum
        /// over all 34 counters equals their count, so no other counter moves.
        /// </summary>
        static readonly int[] Counters = { 2, 4, 6, 14, 19, 25, 27 };

        static Interfaz_Duo_manager Begin(string scene, out StringWriter output, bool needScore = true)
        {
            // New zeroed arrays, so every count the tests read comes only from this run.
            PersistentData.achievementsRequirements = new int[34];
            PersistentData.dualInside = new int[10];
            PersistentData.dualOutside = new int[10];
            PersistentData.exercisesDone = new List<int>();
            PersistentData.loadedFromProfile = false;
            output = Play.Start("MainMenu");
            Play.Run("add " + scene);
            var ui = (Interfaz_Duo_manager)Host.FindComponent("Interfaz_Duo_manager");
            // The field is looked up on the exercise's runtime type and set before the two "run 2"
            // frames.
            ui.exercise.GetType().GetField("needScore").SetValue(ui.exercise, needScore);
            Play.Run("run 2");
            return ui;
        }

        /// <summary>A whole turn: the swipe, the shakes, and the time running out.</summary>
        static void Turn(int shakes)
        {
            ExerciseTests.Swipe("CountDownDuoAnim");
            ExerciseTests.Shake(shakes);
            // A turn lasts 20 seconds (GetTimeLeft returns 20 after player 1's turn), so "wait 21"
            // always outlasts it.
            Play.Run("wait 21");
        }

        static string Animation(Interfaz_Duo_manager ui)
        {
            // The first child of the feedback character's parent holds "Good" or "Bad" as its
            // start animation.
            return ui.parentCharacterContextFB.GetChild(0).GetComponent<CharacterContx_ctrl>().startAnimation;
        }

        [Fact]
        public void BothPlayersPlayInTurnAndTheFeedbackShowsTheStarsOfEach()
        {
            PersistentData.languange = 1;
            Interfaz_Duo_manager ui = Begin("ExerciseDuo_1_DU_IN", out StringWriter output);
            Assert.Equal("exerciseList[21].context.portuguese", ui.contexText.text);
            Turn(20);
            // Twenty shakes give player 1 two stars. The game panel then gives way to the prepare
            // panel, which takes the game panel's position.
            Assert.Equal(2, ui.amountStar);
            Assert.False(ui.uiGamePlay.activeSelf);
            Assert.True(ui.uiPrepareDuo.activeSelf);
            Assert.Equal(ui.uiGamePlay.transform.position, ui.uiPrepareDuo.transform.position);
            Assert.Equal("exerciseList[0].secondPlayer[0].portuguese", ui.secondPlayer.text);

            ExerciseTests.Swipe("CountDownDuoAnim");
            Assert.True(ui.uiGamePlay_Duo.activeSelf);
            Assert.False(ui.uiPrepareDuo.activeSelf);
            ExerciseTests.Shake(30);
            Play.Run("wait 21");
            // Two stars and three stars map to full, full, empty for player 1 and full three times
            // for player 2.
            Assert.Equal(new[] { 2, 3 }, new[] { ui.amountStar, ui.amountStar_Duo });
            Assert.Equal(new[] { ui.fullStar, ui.fullStar, ui.emptyStar, ui.fullStar, ui.fullStar, ui.fullStar },
                new[] { ui.star1FB, ui.star2FB, ui.star3FB, ui.star1FB_Duo, ui.star2FB_Duo, ui.star3FB_Duo }.Select(s => s.sprite));
            Assert.True(ui.starsFeedbackDuo.activeInHierarchy);
            Assert.Equal("exerciseList[21].feedbackGood.portuguese", ui.feedbackText.text);
            Assert.Equal("Good", Animation(ui));
            // The good narration must be logged exactly once, not once per player.
            Assert.Single(output.ToString().Split(Environment.NewLine), l => l == "sound: exerciseList[21].feedbackGood.portuguese");
            Assert.Equal(new[] { 1, 1, 1, 1, 1, 1, 1 }, Counters.Select(i => PersistentData.achievementsRequirements[i]));
            Assert.Equal(Counters.Length, PersistentData.achievementsRequirements.Sum());
            Assert.Equal(new[] { 21 }, PersistentData.exercisesDone);
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void PlayerTwoStartsOnTheFullTimeFromNoPointsAndEitherPlayersTwoStarsMakeTheFeedbackGood()
        {
            PersistentData.languange = 0;
            Interfaz_Duo_manager ui = Begin("ExerciseDuo_1_DU_IN", out StringWriter output);
            ExerciseDuoGameplay_ctrl exercise = ui.exercise;
            Turn(10);
            // After player 1's turn the time is back to 20 and the points are 0. The 10 points are
            // kept in countScoreP1.
            Assert.Equal(20, exercise.GetTimeLeft());
            Assert.Equal(new[] { 0, 0, 10 }, new[] { exercise.GetPoints(), ui.countScore, ui.countScoreP1 });
            ExerciseTests.Swipe("CountDownDuoAnim");
            ExerciseTests.Shake(3);
            Assert.Equal(3, exercise.GetPoints());
            // Three shakes of 8 frames each make 24 frames. The expected time left takes 30 frames
            // per second, so 24 / 30 s have passed.
            Assert.Equal(20 - 24 / 30f, exercise.GetTimeLeft(), 3);
            ExerciseTests.Shake(17);
            Play.Run("wait 21");
            // Player 1's 10 shakes give one star and player 2's 20 give two, so the feedback is
            // good. With 10 and then 0 shakes below, it is bad.
            Assert.Equal(new[] { 1, 2 }, new[] { ui.amountStar, ui.amountStar_Duo });
            Assert.Equal("exerciseList[21].feedbackGood.spanish", ui.feedbackText.text);
            Assert.Equal("Good", Animation(ui));
            Assert.Contains("sound: exerciseList[21].feedbackGood.spanish", output.ToString());

            ui = Begin("ExerciseDuo_1_DU_IN", out _);
            Turn(10);
            Turn(0);
            Assert.Equal("exerciseList[21].feedbackBad.spanish", ui.feedbackText.text);
            Assert.Equal("Bad", Animation(ui));
        }

        [Fact]
        public void ThreeStarCountersRiseOnceForEachPlayerWithThreeStars()
        {
            Begin("ExerciseDuo_1_DU_IN", out _);
            Turn(30);
            Turn(30);
            // When both players reach three stars, the counters at 4, 14 and 25 reach 2, while
            // those at 2, 6, 19 and 27 stay at 1.
            Assert.Equal(new[] { 1, 2, 1, 2, 1, 2, 1 }, Counters.Select(i => PersistentData.achievementsRequirements[i]));
        }
        /// <summary>A scene of each player's group of controllers.</summary>
        static readonly string[] Scenes = { "ExerciseDuo_1_DU_IN", "ExerciseDuo_1_DU_OUT" };

        [Fact]
        public void AnExerciseWithNoMoveListenerStillCountsTheMovesAndFinishes()
        {
            foreach (string scene in Scenes)
            {
                Interfaz_Duo_manager ui = Begin(scene, out StringWriter output);
                // With the move listener cleared, the shakes must still score, and the turn must
                // still end on the prepare panel.
                ui.exercise.onDetectMove = null;
                ExerciseTests.Swipe("CountDownDuoAnim");
                ExerciseTests.Shake(5);
                Assert.Equal(5, ui.exercise.GetPoints());
                Play.Run("wait 21");
                Assert.True(ui.uiPrepareDuo.activeSelf);
                Assert.DoesNotContain("error:", output.ToString());
            }
        }

        [Fact]
        public void AFinishListenerReadsTheTurnsPointsAndTheNextTurnStartsFromNone()
        {
            foreach (string scene in Scenes)
            {
                Interfaz_Duo_manager ui = Begin(scene, out _);
                var read = new List<int>();
                // The listener sees the turn's 5 points during finish. After the turn ends the
                // points are back to 0.
                ui.exercise.onFinishExercise += () => read.Add(ui.exercise.GetPoints());
                Turn(5);
                Assert.Equal(new[] { 5 }, read);
                Assert.Equal(0, ui.exercise.GetPoints());
            }
        }

        [Fact]
        public void AStillPhoneIsNoMoveAndAStarSoundDueStaysInItsPlayersTurn()
        {
            foreach (string scene in Scenes)
            {
                Interfaz_Duo_manager ui = Begin(scene, out StringWriter output);
                Sprite face = ui.faceChar.sprite;
                ExerciseTests.Swipe("CountDownDuoAnim");
                // Holding z at -1 for ten seconds has no edge, so the face sprite does not change.
                // Ten shakes then change it.
                Play.Run("accel 0 0 -1", "wait 10");
                Assert.Equal(face, ui.faceChar.sprite);
                ExerciseTests.Shake(10);
                Assert.NotEqual(face, ui.faceChar.sprite);
                Play.Run("wait 11");
                ExerciseTests.Swipe("CountDownDuoAnim");
                ExerciseTests.Shake(1);
                // After player 1's ten shakes and player 2's first shake, no getStarAudio line
                // appears anywhere in the output.
                Assert.DoesNotContain("sound: getStarAudio", output.ToString());
            }
        }

        [Fact]
        public void ASustainedMoveCountsOncePerCrossing()
        {
            Interfaz_Duo_manager ui = Begin("ExerciseDuo_5_DU_OUT", out _);
            ExerciseTests.Swipe("CountDownDuoAnim");
            // One push held for 12 frames and released for 12 frames counts 2 in this exercise,
            // one for each crossing.
            Play.Run("accel 0 0 -3", "run 12", "accel 0 0 -1", "run 12");
            Assert.Equal(2, ui.exercise.GetPoints());
        }

        [Fact]
        public void AnExerciseWithoutScoreEndsOnTheGoodCharacterTextAndNarration()
        {
            PersistentData.languange = 0;
            // With needScore false, both turns give zero stars, yet the ending uses the good text,
            // animation and narration.
            Interfaz_Duo_manager ui = Begin("ExerciseDuo_1_DU_IN", out StringWriter output, false);
            Turn(0);
            Turn(0);
            // The extra two seconds give the feedback time to appear before it is read.
            Play.Run("wait 2");
            Assert.Equal(new[] { 0, 0 }, new[] { ui.amountStar, ui.amountStar_Duo });
            Assert.Equal("exerciseList[21].feedbackGood.spanish", ui.feedbackText.text);
            Assert.Equal("Good", Animation(ui));
            Assert.Contains("sound: exerciseList[21].feedbackGood.spanish", output.ToString());
        }
    }
}
