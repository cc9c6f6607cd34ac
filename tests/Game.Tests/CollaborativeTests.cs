/*
 * Plays the collaborative scenes end to end through Play command scripts, against a
 * GameServer.Server that each test instance starts on a free port and stops in Dispose. Open
 * prepares PersistentData and the four CollGame best-score strings, adds an APIConnector aimed at
 * the server, fetches the city's game, and presses a LoadColl_test button. PlayRound then plays
 * one round. The tests check Interfaz_Col_manager's texts and images, the PlayerPrefs strings, and
 * the lines in the output writer returned by Play.Start.
 */
using System;
using System.IO;
using System.Linq;
using Api;
using Runner;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The collaborative scenes as LoadColl_test opens them, with the city's game fetched from the server stand-in.</summary>
    public class CollaborativeTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own server and port,
        /// with logging turned off.
        /// </summary>
        readonly GameServer.Server server = new GameServer.Server(GameServer.Server.FreePort()) { Log = false };
        /// <summary>
        /// Each Open replaces this with the writer from its own Play.Start, so later checks only
        /// see lines from the latest start.
        /// </summary>
        StringWriter output;

        public CollaborativeTests() { server.Start(); }

        public void Dispose() { server.Stop(); }

        /// <summary>A returning player of Bogotá with the given best scores: the startup's APIConnector and city's game, then LoadColl_test's button.</summary>
        Interfaz_Col_manager Open(string button, string key, string best, int language = 0)
        {
            output = Play.Start("Pre_Collaboratives", server.BaseUrl);
            PersistentData.city = 2;
            PersistentData.languange = language;
            // All four keys go back to "0_0_0" before the key under test is set, so scores from an
            // earlier Open in the same test cannot leak in. Each string holds three best scores
            // separated by underscores, one per sub-exercise, as in "20_70_40".
            for (int n = 1; n <= 4; n++) PlayerPrefs.SetString("CollGame" + n, "0_0_0");
            PlayerPrefs.SetString(key, best);
            new GameObject("APIConnector").AddComponent<APIConnector>().baseUrl = server.BaseUrl;
            FetchCityGame();
            // The two frames of "run 2" let the loaded scene start before the manager is looked
            // up.
            Play.Run("call LoadColl_test " + button, "run 2");
            return (Interfaz_Col_manager)Host.FindComponent("Interfaz_Col_manager");
        }

        static void FetchCityGame()
        {
            // The flag is cleared first so Play.Until waits for this fetch to finish, and does not
            // return early on a true value left by an earlier fetch.
            PersistentData.collaborativeChecked = false;
            new GameObject("charge").AddComponent<ChargeCollaborativesGames>().GetSettingCollaboratives();
            Play.Until(() => PersistentData.collaborativeChecked);
        }

        /// <summary>Picks the sub-exercise, swipes the countdown panel in, ends the countdown, shakes, and waits out the time and the count-up.</summary>
        static void PlayRound(int subExercise, int moves, bool retry = false)
        {
            // A retry calls RefreshExerciseColl in place of GoToContexExercise. Then a touch moves
            // from x 1000 to x 500, a 500-pixel swipe to the left, and "run 20" lets the panel
            // settle before ExitCountDown ends the countdown directly.
            Play.Run(retry ? "call Interfaz_Col_manager RefreshExerciseColl" : "call Interfaz_Col_manager GoToContexExercise " + subExercise, "run 40",
                "touch Began 1000 360", "run 1", "touch Moved 500 360 -500 0", "run 1", "touch Ended 500 360", "run 20",
                "call CountDownCollAnim ExitCountDown", "run 3");
            // Each move drops the z acceleration to -2 and back to -1, 0.2 s apart. In PPG, nine
            // moves score 90 and two score 20, so there each move is worth 10 points.
            for (int i = 0; i < moves; i++) Play.Run("accel 0 0 -2", "wait 0.2", "accel 0 0 -1", "wait 0.2");
            Play.Run("wait 32");
        }

        [Fact]
        public void NewBestIsSavedAndItsGainReachesTheCityTotal()
        {
            Interfaz_Col_manager manager = Open("LoadPPG", "CollGame1", "0_0_0");
            Assert.Equal("2026/12/31", manager.finalDateColl.text);
            // The city total is read before the round, so the gain can be checked as a difference
            // after the next fetch.
            int total = PersistentData.scoreAcumColl;

            PlayRound(1, 9);
            Assert.Contains("sound: exerciseOneAudio", output.ToString());
            Assert.Equal("exerciseList[0].feedbackGood[0].text.spanish", manager.feedbackText.text);
            Assert.Equal("90", manager.textHighScoreFB.text);
            // The new best of 90 replaces only the first field: "0_0_0" becomes "90_0_0".
            Assert.Equal("90_0_0", PlayerPrefs.GetString("CollGame1"));
            // This waits for the server's {"status":true} reply so the score has been posted
            // before the city game is fetched again.
            Play.Until(() => output.ToString().Contains("{\"status\":true}"));

            FetchCityGame();
            Assert.Equal(total + 90, PersistentData.scoreAcumColl);
            Play.Run("load Pre_Collaboratives", "call LoadColl_test LoadPPG", "wait 3");
            manager = (Interfaz_Col_manager)Host.FindComponent("Interfaz_Col_manager");
            // The bar fills to the city total divided by 100000. For example, a starting total of
            // 0 gives 90 / 100000 = 0.0009, compared to six decimals.
            Assert.Equal((total + 90) / 100000f, manager.scoreObjColl.fillAmount, 6);
            Assert.Equal("90", manager.textHighScoreExColl[0].text);
        }

        [Fact]
        public void LowerScoreSavesAndPostsNothingAndBelowThirtyPercentIsBadFeedback()
        {
            // Sub-exercise 2 starts with a best of 100. Seventeen moves in this game score 85,
            // which is below the best, so the prefs string and the city total must stay unchanged.
            Interfaz_Col_manager manager = Open("LoadSteven", "CollGame2", "0_100_0");
            int total = PersistentData.scoreAcumColl;

            PlayRound(2, 17);
            Assert.Contains("sound: exerciseTwoAudio", output.ToString());
            Assert.Equal("85", manager.textCurrentScoreFB.text);
            Assert.Equal("exerciseList[1].feedbackBad[1].text.spanish", manager.feedbackText.text);
            Assert.Equal("0_100_0", PlayerPrefs.GetString("CollGame2"));
            FetchCityGame();
            Assert.Equal(total, PersistentData.scoreAcumColl);
        }

        /// <summary>
        /// The four LoadColl_test buttons. The tests pair them with CollGame1 to CollGame4 in this
        /// order.
        /// </summary>
        static readonly string[] Games = { "LoadPPG", "LoadSteven", "LoadWBB", "LoadAdventure" };

        [Fact]
        public void RoundWhoseEventsHaveNoSubscriberStillCountsDownAndFinishes()
        {
            foreach (string game in Games)
            {
                Interfaz_Col_manager manager = Open(game, "CollGame1", "0_0_0");
                // With both delegates cleared, "wait 31" must still take the time to zero or below
                // with no "error:" line. The game name is the assertion message, so a failure
                // shows which game broke.
                manager.exercise.onFinishExercise = null;
                manager.exercise.onDetectMove = null;
                Play.Run("call CountDownCollAnim ExitCountDown", "wait 31");
                Assert.True(manager.exercise.GetTimeLeft() <= 0, game);
                Assert.DoesNotContain("error:", output.ToString());
            }
        }

        [Fact]
        public void FinishListenerReadsTheRoundsPoints()
        {
            foreach (string game in Games)
            {
                ExerciseCollabGameplay_ctrl exercise = Open(game, "CollGame1", "0_0_0").exercise;
                int read = -1;
                // The subscriber reads the points while the finish event fires. Three moves give
                // 30 in every game.
                exercise.onFinishExercise += () => read = exercise.GetPoints();
                PlayRound(1, 3);
                Assert.Equal(30, read);
            }
        }

        [Fact]
        public void RetryWithoutMovesScoresNoneAgainstTheFirstRound()
        {
            Interfaz_Col_manager manager = Open("LoadPPG", "CollGame1", "0_0_0");
            PlayRound(1, 2);
            Assert.Equal("20", manager.textCurrentScoreFB.text);
            // The retry with no moves shows 0 as the current score, while the first round's 20
            // stays the best.
            PlayRound(1, 0, true);
            Assert.Equal("0", manager.textCurrentScoreFB.text);
            Assert.Equal("20", manager.textHighScoreFB.text);
        }

        [Fact]
        public void FeedbackNarrationIsGoodOrBadAsTheFeedbackIs()
        {
            Open("LoadPPG", "CollGame1", "0_0_0");
            PlayRound(1, 2);
            // Two moves (20 points) against a best of 0 give the bad narration.
            Assert.Contains("sound: exerciseList[0].feedbackBad[0].spanish", output.ToString());

            Open("LoadPPG", "CollGame1", "100_0_0");
            PlayRound(1, 9);
            Assert.Contains("sound: exerciseList[0].feedbackGood[0].spanish", output.ToString());
            // The second Open's Play.Start gave a new writer, so the first round's bad narration
            // is not in this output.
            Assert.DoesNotContain("feedbackBad[0].spanish", output.ToString());
        }

        [Fact]
        public void HomePanelMarksTheTopBestScoreAndNoneBeforeAnyScore()
        {
            Interfaz_Col_manager manager = Open("LoadWBB", "CollGame3", "20_70_40");
            Assert.Equal(new[] { "20", "70", "40" }, manager.textHighScoreExColl.Select(t => t.text));
            // Of "20_70_40", only the middle score, the highest, gets the cup and the share
            // button. With all zeros at 245, none do.
            Assert.Equal(new[] { false, true, false }, manager.cupHighScoreHome.Select(c => c.activeSelf));
            Assert.Equal(new[] { false, true, false }, manager.btnShareFB.Select(b => b.activeSelf));

            manager = Open("LoadAdventure", "CollGame4", "0_0_0");
            Assert.DoesNotContain(manager.cupHighScoreHome, c => c.activeSelf);
            Assert.DoesNotContain(manager.btnShareFB, b => b.activeSelf);
        }

        [Fact]
        public void TutorialStepsItsTextsInTheChosenLanguageAndCloses()
        {
            // Language 1 selects the POR texts. The loop steps through screens 1 to 3 after screen
            // 0 is shown.
            Open("LoadPPG", "CollGame1", "0_0_0", 1);
            Text text = ((TutorialColl_ctrl)Host.FindComponent("TutorialColl_ctrl")).textTutorial;
            Assert.Equal("localizedTextTutorial_POR[0]", text.text);
            for (int i = 1; i <= 3; i++)
            {
                Play.Run("call TutorialColl_ctrl NextScreenTutorial");
                Assert.Equal("localizedTextTutorial_POR[" + i + "]", text.text);
            }
            Play.Run("call TutorialColl_ctrl NextScreenTutorial", "call TutorialColl_ctrl CloseTutorialColl");
            Assert.Null(GameObject.Find("TutorialColl"));
        }

        [Fact]
        public void GateSharesTheCollaborativePostInThePlayersLanguageOnlyOnTheRightAnswer()
        {
            Open("LoadWBB", "CollGame3", "0_0_0", 1);
            // The share line expected in the output. Splitting on it and subtracting one counts
            // how many times it was logged.
            string post = "name 'localizationCollaborative[1]', caption '', description 'localizationDescription[1]', picture " + server.BaseUrl + "images/urlCollaborative_1.png";
            // Opening the game already logs the post once.
            Assert.Equal(1, output.ToString().Split(post).Length - 1);
            Play.Run("call Interfaz_Col_manager ActiveParentControl", "run 1");
            var gate = (ParentControl)Host.FindComponent("ParentControl");
            // resultOp + 1 is always a wrong answer. It must show ErrorResult and add no post.
            Play.Run("type EnterResult " + (gate.resultOp + 1), "call ParentControl CheckResult");
            Assert.True(Play.Shown("ErrorResult"));
            Play.Run("type EnterResult " + gate.resultOp, "call ParentControl CheckResult");
            // Only the right answer adds a second post.
            Assert.Equal(2, output.ToString().Split(post).Length - 1);
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void UrlTestParsesItsGamesWithTheirNamesAndDates()
        {
            // This scene is started without a server URL and reads its games from its own data.
            // The test checks the parsed names, the end date string of the first game, and the
            // start timezone of the second.
            Play.Start("URLTest");
            Play.Run("run 1");
            CollaborativeGameData[] games = ((URLTest)Host.FindComponent("URLTest")).gamesArray.collaborativeGames;
            Assert.Equal(new[] { "Reto Monserrate", "Maratona Paulista" }, games.Select(g => g.gameName));
            Assert.Equal("2026-12-31 23:59:59.000000", games[0].finalDate.date);
            Assert.Equal("America/Sao_Paulo", games[1].startDate.timezone);
        }
    }
}
