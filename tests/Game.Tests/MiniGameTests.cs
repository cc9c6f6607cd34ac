/*
 * Plays each of the five mini-games the way a player would: its scene is opened over MainMenu, the
 * tutorial and countdown are passed, then taps, touches, triggers and collisions drive it. Along
 * the way the tests check points, timers, saved records and how each game is left. StartPlaying
 * sets the static PersistentData and the saved favourites before a round, and PlayToResults runs
 * the clock out and checks the results panel and the stored record. Several position checks rely
 * on 72 screen pixels per world unit, measured from the screen centre.
 */
using System.IO;
using System.Linq;
using Runner;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The five mini-games, each opened over MainMenu, through the scene table and player loop.</summary>
    public class MiniGameTests
    {
        /// <summary>A player past the first run (the favourite flags saved) opens SCENE over MainMenu, and plays past the tutorial (BEGIN) and the countdown.</summary>
        static StringWriter StartPlaying(string scene, string begin, string favorites = "0_0_0_0_0", int language = 0, bool fromProfile = false)
        {
            // Language and profile origin are static fields shared with other tests, so each round
            // sets them explicitly.
            PersistentData.languange = language;
            PersistentData.loadedFromProfile = fromProfile;
            StringWriter output = Play.Start("MainMenu");
            // A 1 in a game's slot of the saved favourites hides that game's favourite button.
            PlayerPrefs.SetString("FavoriteGames", favorites);
            // The 3.1 s wait covers the countdown, so input sent after the return reaches a
            // running game.
            Play.Run("add " + scene, "run 1", begin, "wait 3.1");
            return output;
        }

        /// <summary>The round runs out: the results panel shows the points, and the record is RECORD.</summary>
        static void PlayToResults(string recordKey, int points, int record)
        {
            // 62 s outlasts the round, so the results panel must be up by then.
            Play.Run("wait 62");
            Assert.True(Play.Shown("Results"));
            Assert.Equal(points.ToString(), Play.Text("ScoreResult"));
            // The record is the best score saved under the game's key; a lower round leaves a
            // higher stored value in place.
            Assert.Equal(record, PlayerPrefs.GetInt(recordKey));
        }

        [Fact]
        public void PunchAndEatScoresFishInTheMouthAndWoodOnTheFistAndSavesTheRecord()
        {
            // Language 1 selects the tutorial text with index [1], and the saved flag for game 1
            // keeps the favourite button hidden.
            StartPlaying("MiniGame_1", "call CharacterBehaviour_ctrl BeginPlay Tutorial", "1_0_0_0_0", 1);
            var bear = GameObject.Find("Bear").GetComponent<CharacterBehaviour_ctrl>();
            Assert.Equal("miniGameInfo_1.tutorial_1[1]", bear.tutorialTexts[0].text);
            Assert.False(Play.Shown("Tutorial") || Play.Shown("FavoriteButton"));
            Assert.True(bear.beginPlay && Play.Shown("Countdown"));

            // A tap at one point: press, a frame, release, a frame.
            string[] press = { "mouse down 640 300", "run 1", "mouse up 640 300", "run 1" };
            // Play.Until advances until the condition holds, here until a fish has spawned.
            Play.Until(() => Play.Shown("Fish(Clone)"));
            Play.Run(press);
            // A fish meeting the player after a tap scores 10.
            Play.Run("trigger PlayerCollider Fish(Clone)", "run 1");
            Assert.Equal(10, bear.points);
            // Wood comes once the bear has finished eating; two wood contacts after a tap take the
            // points back to 0.
            Play.Until(() => Play.Shown("Wood(Clone)") && !bear.isEating);
            Play.Run(press);
            Play.Run("trigger PlayerCollider Wood(Clone)", "run 1", "trigger PlayerCollider Wood(Clone)", "run 1");
            Assert.Equal(0, bear.points);
            // After a pause, a drag from low to high on the screen makes the bear hit, and wood
            // struck while hitting scores 10.
            Play.Run("wait 1.1", "mouse down 640 200", "run 1", "mouse up 640 500", "run 1");
            Assert.True(bear.isHitting);
            Play.Run("trigger PlayerCollider Wood(Clone)", "run 1");
            Assert.Equal(10, bear.points);
            // The points label joins the number and the localized unit text.
            Assert.Equal("10miniGameInfo_1.points[1]", Play.Text("Points"));
            Play.Until(() => Play.Shown("LeftBearCollider"));

            PlayToResults("KarateScore", 10, 10);
        }

        [Fact]
        public void LaneCatchMovesTheRunnersAndScoresTheFoodTheyMeet()
        {
            StartPlaying("MiniGame_2", "call AthleteGameInfo_manager BeginPlay Tutorial");
            var manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<AthleteGameInfo_manager>();
            Assert.True(Play.Shown("FavoriteButton"));

            // A tap on the left half moves the left runner and one on the right half the right
            // runner, each ending 1.5 units from the centre.
            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "mouse down 1000 300", "run 1", "mouse up 1000 300", "wait 0.5");
            Assert.Equal(-1.5f, GameObject.Find("LeftRunner").transform.position.x, 2);
            Assert.Equal(1.5f, GameObject.Find("RightRunner").transform.position.x, 2);
            // A second tap on the left moves the left runner further out, to -5.8.
            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "wait 0.5");
            Assert.Equal(-5.8f, GameObject.Find("LeftRunner").transform.position.x, 2);

            Play.Until(() => Play.Shown("GoodFood(Clone)"));
            // Good food scores 10 and bad food takes 10, so the score falls back to 0.
            Play.Run("trigger LeftRunner GoodFood(Clone)", "run 1");
            Assert.Equal(10, manager.points);
            Play.Until(() => Play.Shown("BadFood(Clone)"));
            Play.Run("trigger RightRunner BadFood(Clone)", "run 1");
            Assert.Equal(0, manager.points);
            // After bad food the runner's sprite blinks to full transparency, and bad food met
            // during that time leaves the score at 0.
            Play.Run("wait 0.3");
            Assert.Equal(0, GameObject.Find("RightRunner").GetComponent<SpriteRenderer>().color.a);
            Play.Until(() => Play.Shown("BadFood(Clone)"));
            Play.Run("trigger RightRunner BadFood(Clone)", "run 1");
            Assert.Equal(0, manager.points);
            Play.Until(() => Play.Shown("GoodFood(Clone)"));
            Play.Run("trigger RightRunner GoodFood(Clone)", "run 1");

            // Key A grants achievement 1: its popup moves to the origin and its flag is saved as
            // 1.
            Play.Run("key A", "run 1");
            Assert.Equal(Vector3.zero, GameObject.Find("AchievementPanel").transform.localPosition);
            Assert.Equal("achievementInfo[1].achievementName[0]", Play.Text("AchievementName"));
            Assert.Equal("1", PlayerPrefs.GetString("Achievements").Split('_')[1]);

            // Mini-game 2 keeps its record under KarateScore too.
            PlayToResults("KarateScore", 10, 10);
        }

        [Fact]
        public void FingerDragFollowsTheFingerPastHazardsAndPickUps()
        {
            StartPlaying("MiniGame_3", "call CharacterController_ctrl BeginPlay Tutorial");
            var character = GameObject.Find("Character").GetComponent<CharacterController_ctrl>();
            // A touch at (800, 500) is 160 and 140 pixels from the screen centre (640, 360); at 72
            // pixels per unit the character lands at (160/72, 140/72).
            Play.Run("run 1", "touch moved 800 500", "run 1");
            Assert.True(Vector3.Distance(new Vector3(160 / 72f, 140 / 72f, 0), character.transform.position) < 0.001f);
            // The hazard field is built with 40 children.
            Assert.Equal(40, GameObject.Find("Hazards").transform.childCount);

            // A pick-up scores 10; crossing HundredLine adds nothing and disables its collider.
            Play.Run("trigger Character PickUp", "run 1");
            Assert.Equal(10, character.points);
            Play.Run("trigger Character HundredLine", "run 1");
            Assert.Equal(10, character.points);
            Assert.False(GameObject.Find("HundredLine").GetComponent<Collider>().enabled);
            // A sliding hazard takes the points to 0 and spawns a shock effect; after a spinning
            // hazard, a pick-up still brings 10.
            Play.Run("trigger Character SlidingHazard(Clone)", "run 1");
            Assert.Equal(0, character.points);
            Assert.True(Play.Shown("Shock(Clone)"));
            Play.Run("trigger Character SpinningHazard(Clone)", "run 1", "trigger Character PickUp", "run 1");
            Assert.Equal(10, character.points);

            // Mini-game 3 saves its record under PPGScore.
            PlayToResults("PPGScore", 10, 10);
        }

        [Fact]
        public void PauseFreezesTheTimerALowerScoreKeepsTheRecordAndLoadHomeLeavesMainMenuAlone()
        {
            StringWriter output = StartPlaying("MiniGame_1", "call CharacterBehaviour_ctrl BeginPlay Tutorial");
            // A stored record of 50, which this round cannot beat.
            PlayerPrefs.SetInt("KarateScore", 50);
            var bear = GameObject.Find("Bear").GetComponent<CharacterBehaviour_ctrl>();
            // Pausing sets timeScale to 0, freezes gameTime and mutes the music at -80 on the
            // mixer.
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton");
            float left = bear.gameTime;
            Play.Run("wait 2");
            Assert.Equal(left, bear.gameTime);
            Assert.Equal(0, Time.timeScale);
            Assert.True(Play.Shown("PauseBackground"));
            Assert.Contains("mixer: MusicVolume = -80", output.ToString());
            // Unpausing lets gameTime count down again, by more than 0.9 over a 1 s wait.
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton", "wait 1");
            Assert.True(bear.gameTime < left - 0.9f);
            Assert.False(Play.Shown("PauseBackground"));

            // A final score of 0 keeps the stored 50.
            PlayToResults("KarateScore", 0, 50);
            // Going home from a paused game restores timeScale 1 and unloads the mini-game,
            // leaving MainMenu.
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton", "call CharacterBehaviour_ctrl LoadHome", "run 2");
            Assert.Equal(1, Time.timeScale);
            Assert.True(!Play.Loaded("MiniGame_1") && Play.Loaded("MainMenu"));
        }

        [Fact]
        public void CloseGameLeavesTheGameOrGoesBackToTheProfileItWasOpenedFrom()
        {
            // Closing a game raises requirement 8 from 0 to 1.
            PersistentData.achievementsRequirements[8] = 0;
            StartPlaying("MiniGame_3", "call CharacterController_ctrl BeginPlay Tutorial");
            Play.Run("call CharacterController_ctrl CloseGame", "run 1");
            Assert.True(SceneManager.sceneCount == 1 && Play.Loaded("MainMenu"));
            Assert.Equal(1, PersistentData.achievementsRequirements[8]);

            // Opened from the profile, the game hides its favourite button, shows endGameIcon on
            // its end button and on close returns to Profile over MainMenu.
            StartPlaying("MiniGame_2", "call AthleteGameInfo_manager BeginPlay Tutorial", fromProfile: true);
            Assert.False(Play.Shown("FavoriteButton"));
            Assert.Equal("endGameIcon", GameObject.Find("EndGameButton").GetComponent<Image>().sprite.name);
            Play.Run("call AthleteGameInfo_manager CloseGame", "run 2");
            Assert.True(SceneManager.sceneCount == 2 && Play.Loaded("MainMenu") && Play.Loaded("Profile"));
            // The flag is static, so it is reset to keep later tests from starting as if opened
            // from the profile.
            PersistentData.loadedFromProfile = false;
        }

        [Fact]
        public void LeavingAPausedGameByCloseOrHomeLeavesTimeRunningAndTheSoundOn()
        {
            // Each row holds the scene, the component that begins and pauses play, the component
            // that leaves the game and the argument to BeginPlay; mini-game 5 splits these between
            // two components.
            string[][] games =
            {
                new[] { "MiniGame_1", "CharacterBehaviour_ctrl", "CharacterBehaviour_ctrl", "Tutorial" },
                new[] { "MiniGame_2", "AthleteGameInfo_manager", "AthleteGameInfo_manager", "Tutorial" },
                new[] { "MiniGame_3", "CharacterController_ctrl", "CharacterController_ctrl", "Tutorial" },
                new[] { "MiniGame_4", "SumoCharacterController_ctrl", "SumoCharacterController_ctrl", "Tutorial" },
                new[] { "MiniGame_5", "FuerzaMapacheSpawner", "FuerzaMachapeController_ctrl", "BeginPlay" },
            };
            // Every game is left both ways, each time from a paused state.
            foreach (string[] game in games)
                foreach (string leave in new[] { "CloseGame", "LoadHome" })
                {
                    StringWriter output = StartPlaying(game[0], "call " + game[1] + " BeginPlay " + game[3]);
                    Play.Run("call " + game[1] + " PauseGame PauseButton", "call " + game[2] + " " + leave, "run 2");
                    Assert.Equal(1, Time.timeScale);
                    // Keeps the output after the last mute line, so only the volumes set after the
                    // pause are checked; the mute line must be present, or LastIndexOf gives -1
                    // and Substring throws.
                    string afterPause = output.ToString().Substring(output.ToString().LastIndexOf("= -80"));
                    // Leaving sets the mixer back to the saved effect and music volumes, along
                    // with timeScale 1.
                    Assert.Contains("mixer: FXVolume = " + PersistentData.soundFXVolume, afterPause);
                    Assert.Contains("mixer: MusicVolume = " + PersistentData.musicVolume, afterPause);
                }
        }

        [Fact]
        public void LaneCatchFoodComesAtTheSpawnersInterval()
        {
            StartPlaying("MiniGame_2", "call AthleteGameInfo_manager BeginPlay Tutorial");
            var manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<AthleteGameInfo_manager>();
            // The spawners wait 2 to 3 s between items.
            Play.Run("wait 1.5");
            // No item has arrived after 1.5 s, and two are on the level by 3 s.
            Assert.Empty(manager.foodOnLevel);
            Play.Run("wait 1.5");
            Assert.Equal(2, manager.foodOnLevel.Count);
        }

        [Fact]
        public void FingerDragStartsAtTheScreenCentreWhereverTheCameraStands()
        {
            PersistentData.languange = 0;
            PersistentData.loadedFromProfile = false;
            Play.Start("MainMenu");
            PlayerPrefs.SetString("FavoriteGames", "0_0_0_0_0");
            Play.Run("add MiniGame_3");
            var character = GameObject.Find("Character").GetComponent<CharacterController_ctrl>();
            // Moving the camera before BeginPlay shows that the start point follows the camera
            // rather than a fixed world spot.
            character.mainCam.transform.position = new Vector3(2, 1, -10);
            Play.Run("run 1", "call CharacterController_ctrl BeginPlay Tutorial", "wait 3.1");
            // The character starts at the camera's x and y on the z = 0 plane.
            Near(new Vector3(2, 1, 0), character.transform.position);
        }

        /// <summary>
        /// World position of the named object.
        /// </summary>
        static Vector3 At(string name) { return Host.Find(name).transform.position; }

        /// <summary>
        /// Vectors count as equal within 0.01 units; the message shows both when they differ.
        /// </summary>
        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

        [Fact]
        public void KickSendsTheBallAlongTheDrawnGuides()
        {
            StartPlaying("MiniGame_4", "call SumoCharacterController_ctrl BeginPlay Tutorial");
            // Guides two units up from the press, then two up and two right.
            Play.Run("mouse down 640 108", "run 1", "mouse hold 640 252", "run 1", "mouse hold 784 396", "run 1", "mouse up 784 396", "run 1");
            // While the guides are drawn, the ball waits at the character.
            Near(At("Character"), At("Ball"));

            // After five runs the ball has gone straight up, between 1 and 2 units.
            Play.Run("run 5");
            Vector3 first = At("Ball") - At("Character");
            Near(Vector3.up, first.normalized);
            Assert.InRange(first.y, 1, 2);
            Play.Run("run 3");
            Vector3 turned = At("Ball");
            Play.Run("run 6");
            // After the turn it moves diagonally up and right, along the second guide.
            Near(new Vector3(1, 1, 0).normalized, (At("Ball") - turned).normalized);
        }

        [Fact]
        public void KickRoundScoresGoalsAndHitsAndEndsWithTheRecordSaved()
        {
            StartPlaying("MiniGame_4", "call SumoCharacterController_ctrl BeginPlay Tutorial");
            // A stored record of 5, which the round beats.
            PlayerPrefs.SetInt("PPGScore", 5);
            var game = (SumoCharacterController_ctrl)Host.FindComponent("SumoCharacterController_ctrl");
            // Hitting a cone with no points leaves 0.
            Play.Run("collide Ball Cone", "run 1");
            Assert.Equal(0, game.points);

            // A goal scores 10, and 1.1 s later two barriers stand with no keeper yet.
            Play.Run("collide Ball goal", "run 1");
            Assert.Equal(10, game.points);
            Play.Run("wait 1.1");
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Barrier").Length);
            Assert.Null(GameObject.FindGameObjectWithTag("GoalKeeper"));
            // The third goal brings 30 and a goalkeeper that does not move.
            Play.Run("collide Ball goal", "wait 1.1", "collide Ball goal", "wait 1.1");
            Assert.Equal(30, game.points);
            GameObject keeper = GameObject.FindGameObjectWithTag("GoalKeeper");
            Assert.False(keeper.GetComponent<SumoClarenceMovement>().canMove);

            // Keeper, cone and outside hits together take the score from 30 to 10.
            Play.Run("collide Ball " + keeper.name, "run 1", "collide Ball Cone", "run 1", "collide Ball Outside", "run 1");
            Assert.Equal(10, game.points);

            // While paused, gameTime stays the same over further runs.
            Play.Run("call SumoCharacterController_ctrl PauseGame PauseButton", "run 30");
            float left = game.gameTime;
            Play.Run("run 30");
            Assert.Equal(left, game.gameTime);
            Play.Run("call SumoCharacterController_ctrl PauseGame PauseButton");
            PlayToResults("PPGScore", 10, 10);

            // LoadHome unloads mini-game 4 and leaves MainMenu.
            Play.Run("call SumoCharacterController_ctrl LoadHome", "run 2");
            Assert.True(!Play.Loaded("MiniGame_4") && Play.Loaded("MainMenu"));
        }

        [Fact]
        public void HopRoundEatsTheFoodOnTheSpotsAndEndsWithTheRecordSaved()
        {
            StartPlaying("MiniGame_5", "call FuerzaMapacheSpawner BeginPlay BeginPlay");
            // Between 10 and 19 food items are placed, each on a spot of its own.
            var spots = GameObject.FindGameObjectsWithTag("Spot").Select(s => s.transform.position).ToList();
            var food = GameObject.FindGameObjectsWithTag("GoodFood").Concat(GameObject.FindGameObjectsWithTag("BadFood")).Select(f => f.transform.position).ToList();
            Assert.InRange(food.Count, 10, 19);
            Assert.All(food, at => Assert.Contains(at, spots));
            Assert.Equal(food.Count, food.Distinct().Count());

            // A tap on the left half, then hops: up to the top row, where it turns down; the left limit turns it right.
            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "call FuerzaMachapeController_ctrl Direction", "run 4");
            // The first hops end on the top row at (-2.4, 12); after the turns the raccoon is back
            // at (-2.4, 8).
            Near(new Vector3(-2.4f, 12, 0), At("Raccoon"));
            Play.Run("call FuerzaMachapeController_ctrl Direction", "run 4", "trigger Raccoon LeftLimit", "run 1", "call FuerzaMachapeController_ctrl Direction", "run 4");
            Near(new Vector3(-2.4f, 8, 0), At("Raccoon"));

            var game = (FuerzaMachapeController_ctrl)Host.FindComponent("FuerzaMachapeController_ctrl");
            // Keeps a reference to the eaten item to check its removal.
            GameObject eaten = Host.Find("GoodFood(Clone)");
            Play.Run("trigger Raccoon GoodFood(Clone)", "run 1");
            // Good food scores 10; after 1.1 s the item is destroyed, which Unity's overloaded
            // bool check reports as false.
            Assert.Equal(10, game.point);
            Play.Run("wait 1.1");
            Assert.False(eaten);
            // Two bad items, then a good one, end at 10 again.
            Play.Run("trigger Raccoon BadFood(Clone)", "wait 1.1", "trigger Raccoon BadFood(Clone)", "wait 1.1", "trigger Raccoon GoodFood(Clone)", "run 1");
            Assert.Equal(10, game.point);

            PlayToResults("FuerzaMapacheScore", 10, 10);
            // CloseGame after the results leaves only MainMenu loaded.
            Play.Run("call FuerzaMachapeController_ctrl CloseGame", "run 1");
            Assert.True(SceneManager.sceneCount == 1 && Play.Loaded("MainMenu"));
        }
    }
}
