using System;
using System.Collections.Generic;
using System.IO;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    public class MiniGameTests
    {
        /// <summary>A player past the first run (the favourite flags saved) starts SCENE, and plays past the tutorial and the countdown.</summary>
        static StringWriter StartPlaying(string scene, string controller, string favorites = "0_0_0_0_0", int language = 0, bool fromProfile = false)
        {
            PersistentData.languange = language;
            PersistentData.loadedFromProfile = fromProfile;
            StringWriter output = Play.Start(scene);
            PlayerPrefs.SetString("FavoriteGames", favorites);
            Play.Run("run 1", "call " + controller + " BeginPlay Tutorial", "wait 3.1");
            return output;
        }

        /// <summary>The round runs out: the results panel shows the points, and the record is RECORD.</summary>
        static void PlayToResults(string recordKey, int points, int record)
        {
            Play.Run("wait 62");
            Assert.True(Shown("Results"));
            Assert.Equal(points.ToString(), Text("ScoreResult"));
            Assert.Equal(record, PlayerPrefs.GetInt(recordKey));
        }

        static string Text(string name) { return GameObject.Find(name).GetComponent<Text>().text; }

        static bool Shown(string name) { return GameObject.Find(name) != null; }

        static void AddScene(string name) { Player.SceneTable.Add(new KeyValuePair<string, Action>(name, () => new GameObject(name))); }

        [Fact]
        public void PunchAndEatScoresFishInTheMouthAndWoodOnTheFistAndSavesTheRecord()
        {
            StartPlaying("MiniGame_1", "CharacterBehaviour_ctrl", "1_0_0_0_0", 1);
            var bear = GameObject.Find("Bear").GetComponent<CharacterBehaviour_ctrl>();
            Assert.Equal("miniGameInfo_1.tutorial_1[1]", bear.tutorialTexts[0].text);
            Assert.False(Shown("Tutorial") || Shown("FavoriteButton"));
            Assert.True(bear.beginPlay && Shown("Countdown"));

            string[] press = { "mouse down 640 300", "run 1", "mouse up 640 300", "run 1" };
            Play.Until(() => Shown("Fish(Clone)"));
            Play.Run(press);
            Play.Run("trigger PlayerCollider Fish(Clone)", "run 1");
            Assert.Equal(10, bear.points);
            Play.Until(() => Shown("Wood(Clone)") && !bear.isEating);
            Play.Run(press);
            Play.Run("trigger PlayerCollider Wood(Clone)", "run 1", "trigger PlayerCollider Wood(Clone)", "run 1");
            Assert.Equal(0, bear.points);
            Play.Run("wait 1.1", "mouse down 640 200", "run 1", "mouse up 640 500", "run 1");
            Assert.True(bear.isHitting);
            Play.Run("trigger PlayerCollider Wood(Clone)", "run 1");
            Assert.Equal(10, bear.points);
            Assert.Equal("10miniGameInfo_1.points[1]", Text("Points"));
            Play.Until(() => Shown("LeftBearCollider"));

            PlayToResults("KarateScore", 10, 10);
        }

        [Fact]
        public void LaneCatchMovesTheRunnersAndScoresTheFoodTheyMeet()
        {
            StartPlaying("MiniGame_2", "AthleteGameInfo_manager");
            var manager = GameObject.FindGameObjectWithTag("GameController").GetComponent<AthleteGameInfo_manager>();
            Assert.True(Shown("FavoriteButton"));

            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "mouse down 1000 300", "run 1", "mouse up 1000 300", "wait 0.5");
            Assert.Equal(-1.5f, GameObject.Find("LeftRunner").transform.position.x, 2);
            Assert.Equal(1.5f, GameObject.Find("RightRunner").transform.position.x, 2);
            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "wait 0.5");
            Assert.Equal(-5.8f, GameObject.Find("LeftRunner").transform.position.x, 2);

            Play.Until(() => Shown("GoodFood(Clone)"));
            Play.Run("trigger LeftRunner GoodFood(Clone)", "run 1");
            Assert.Equal(10, manager.points);
            Play.Until(() => Shown("BadFood(Clone)"));
            Play.Run("trigger RightRunner BadFood(Clone)", "run 1");
            Assert.Equal(0, manager.points);
            Play.Run("wait 0.3");
            Assert.Equal(0, GameObject.Find("RightRunner").GetComponent<SpriteRenderer>().color.a);
            Play.Until(() => Shown("BadFood(Clone)"));
            Play.Run("trigger RightRunner BadFood(Clone)", "run 1");
            Assert.Equal(0, manager.points);
            Play.Until(() => Shown("GoodFood(Clone)"));
            Play.Run("trigger RightRunner GoodFood(Clone)", "run 1");

            Play.Run("key A", "run 1");
            Assert.Equal(Vector3.zero, GameObject.Find("AchievementPanel").transform.localPosition);
            Assert.Equal("achievementInfo[1].achievementName[0]", Text("AchievementName"));
            Assert.Equal("1", PlayerPrefs.GetString("Achievements").Split('_')[1]);

            PlayToResults("KarateScore", 10, 10);
        }

        [Fact]
        public void FingerDragFollowsTheFingerPastHazardsAndPickUps()
        {
            StartPlaying("MiniGame_3", "CharacterController_ctrl");
            var character = GameObject.Find("Character").GetComponent<CharacterController_ctrl>();
            Play.Run("run 1", "touch moved 800 500", "run 1");
            Assert.True(Vector3.Distance(new Vector3(160 / 72f, 140 / 72f, 0), character.transform.position) < 0.001f);
            Assert.Equal(40, GameObject.Find("Hazards").transform.childCount);

            Play.Run("trigger Character PickUp", "run 1");
            Assert.Equal(10, character.points);
            Play.Run("trigger Character HundredLine", "run 1");
            Assert.Equal(10, character.points);
            Assert.False(GameObject.Find("HundredLine").GetComponent<Collider>().enabled);
            Play.Run("trigger Character SlidingHazard(Clone)", "run 1");
            Assert.Equal(0, character.points);
            Assert.True(Shown("Shock(Clone)"));
            Play.Run("trigger Character SpinningHazard(Clone)", "run 1", "trigger Character PickUp", "run 1");
            Assert.Equal(10, character.points);

            PlayToResults("PPGScore", 10, 10);
        }

        [Fact]
        public void PauseFreezesTheTimerALowerScoreKeepsTheRecordAndLoadHomeLeavesMainMenuAlone()
        {
            StringWriter output = StartPlaying("MiniGame_1", "CharacterBehaviour_ctrl");
            AddScene("MainMenu");
            PlayerPrefs.SetInt("KarateScore", 50);
            var bear = GameObject.Find("Bear").GetComponent<CharacterBehaviour_ctrl>();
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton");
            float left = bear.gameTime;
            Play.Run("wait 2");
            Assert.Equal(left, bear.gameTime);
            Assert.Equal(0, Time.timeScale);
            Assert.True(Shown("PauseBackground"));
            Assert.Contains("mixer: MusicVolume = -80", output.ToString());
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton", "wait 1");
            Assert.True(bear.gameTime < left - 0.9f);
            Assert.False(Shown("PauseBackground"));

            PlayToResults("KarateScore", 0, 50);
            Play.Run("call CharacterBehaviour_ctrl PauseGame PauseButton", "call CharacterBehaviour_ctrl LoadHome", "run 2");
            Assert.Equal(1, Time.timeScale);
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);
        }

        [Fact]
        public void CloseGameLeavesTheGameOrGoesBackToTheProfileItWasOpenedFrom()
        {
            PersistentData.achievementsRequirements[8] = 0;
            StartPlaying("MiniGame_3", "CharacterController_ctrl");
            Play.Run("call CharacterController_ctrl CloseGame", "run 1");
            Assert.Equal(0, SceneManager.sceneCount);
            Assert.Equal(1, PersistentData.achievementsRequirements[8]);

            StartPlaying("MiniGame_2", "AthleteGameInfo_manager", fromProfile: true);
            AddScene("Profile");
            Assert.False(Shown("FavoriteButton"));
            Assert.Equal("endGameIcon", GameObject.Find("EndGameButton").GetComponent<Image>().sprite.name);
            Play.Run("call AthleteGameInfo_manager CloseGame", "run 2");
            Assert.Equal(1, SceneManager.sceneCount);
            Assert.True(SceneManager.GetSceneByName("Profile").isLoaded);
            PersistentData.loadedFromProfile = false;
        }
    }
}
