using System;
using System.Collections.Generic;
using System.Linq;
using Runner;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Mini-games 4 (kicks along a drawn curve) and 5 (hop and collect), through the scene table and player loop.</summary>
    public class MiniGame45Tests
    {
        /// <summary>A player whose first run saved the favourites, on SCENE, past the tutorial and the countdown.</summary>
        static void StartRound(string scene, string beginPlay)
        {
            Play.Start(scene);
            PlayerPrefs.SetString("FavoriteGames", "0_0_0_0_0");
            PersistentData.languange = 0;
            PersistentData.loadedFromProfile = false;
            Play.Run("run 1", beginPlay, "wait 3.1");
        }

        static Vector3 At(string name) { return Host.Find(name).transform.position; }

        static void Near(Vector3 expected, Vector3 actual) { Assert.True((expected - actual).magnitude < 0.01f, expected + " != " + actual); }

        /// <summary>The round runs out: the results show the score and the record is saved when beaten.</summary>
        static void EndsWithResults(string recordKey, int points)
        {
            Play.Run("wait 62");
            Assert.True(Host.Find("Results").activeSelf);
            Assert.Equal(points.ToString(), Host.Find("ScoreResult").GetComponent<Text>().text);
            Assert.Equal(points, PlayerPrefs.GetInt(recordKey));
        }

        [Fact]
        public void KickSendsTheBallAlongTheDrawnGuides()
        {
            StartRound("MiniGame_4", "call SumoCharacterController_ctrl BeginPlay Tutorial");
            // Guides two units up from the press, then two up and two right.
            Play.Run("mouse down 640 108", "run 1", "mouse hold 640 252", "run 1", "mouse hold 784 396", "run 1", "mouse up 784 396", "run 1");
            Near(At("Character"), At("Ball"));

            Play.Run("run 5");
            Vector3 first = At("Ball") - At("Character");
            Near(Vector3.up, first.normalized);
            Assert.InRange(first.y, 1, 2);
            Play.Run("run 3");
            Vector3 turned = At("Ball");
            Play.Run("run 6");
            Near(new Vector3(1, 1, 0).normalized, (At("Ball") - turned).normalized);
        }

        [Fact]
        public void KickRoundScoresGoalsAndHitsAndEndsWithTheRecordSaved()
        {
            StartRound("MiniGame_4", "call SumoCharacterController_ctrl BeginPlay Tutorial");
            PlayerPrefs.SetInt("PPGScore", 5);
            var game = (SumoCharacterController_ctrl)Host.FindComponent("SumoCharacterController_ctrl");
            Play.Run("collide Ball Cone", "run 1");
            Assert.Equal(0, game.points);

            Play.Run("collide Ball goal", "run 1");
            Assert.Equal(10, game.points);
            Play.Run("wait 1.1");
            Assert.Equal(2, GameObject.FindGameObjectsWithTag("Barrier").Length);
            Assert.Null(GameObject.FindGameObjectWithTag("GoalKeeper"));
            Play.Run("collide Ball goal", "wait 1.1", "collide Ball goal", "wait 1.1");
            Assert.Equal(30, game.points);
            GameObject keeper = GameObject.FindGameObjectWithTag("GoalKeeper");
            Assert.False(keeper.GetComponent<SumoClarenceMovement>().canMove);

            Play.Run("collide Ball " + keeper.name, "run 1", "collide Ball Cone", "run 1", "collide Ball Outside", "run 1");
            Assert.Equal(10, game.points);

            Play.Run("call SumoCharacterController_ctrl PauseGame PauseButton", "run 30");
            float left = game.gameTime;
            Play.Run("run 30");
            Assert.Equal(left, game.gameTime);
            Play.Run("call SumoCharacterController_ctrl PauseGame PauseButton");
            EndsWithResults("PPGScore", 10);

            Player.SceneTable.Add(new KeyValuePair<string, Action>("MainMenu", () => new GameObject("Menu")));
            Play.Run("call SumoCharacterController_ctrl LoadHome", "run 2");
            Assert.True(SceneManager.GetSceneByName("MainMenu").isLoaded);
            Assert.False(SceneManager.GetSceneByName("MiniGame_4").isLoaded);
        }

        [Fact]
        public void HopRoundEatsTheFoodOnTheSpotsAndEndsWithTheRecordSaved()
        {
            StartRound("MiniGame_5", "call FuerzaMapacheSpawner BeginPlay BeginPlay");
            var spots = GameObject.FindGameObjectsWithTag("Spot").Select(s => s.transform.position).ToList();
            var food = GameObject.FindGameObjectsWithTag("GoodFood").Concat(GameObject.FindGameObjectsWithTag("BadFood")).Select(f => f.transform.position).ToList();
            Assert.InRange(food.Count, 10, 19);
            Assert.All(food, at => Assert.Contains(at, spots));
            Assert.Equal(food.Count, food.Distinct().Count());

            // A tap on the left half, then hops: up to the top row, where it turns down; the left limit turns it right.
            Play.Run("mouse down 300 300", "run 1", "mouse up 300 300", "call FuerzaMachapeController_ctrl Direction", "run 4");
            Near(new Vector3(-2.4f, 12, 0), At("Raccoon"));
            Play.Run("call FuerzaMachapeController_ctrl Direction", "run 4", "trigger Raccoon LeftLimit", "run 1", "call FuerzaMachapeController_ctrl Direction", "run 4");
            Near(new Vector3(-2.4f, 8, 0), At("Raccoon"));

            var game = (FuerzaMachapeController_ctrl)Host.FindComponent("FuerzaMachapeController_ctrl");
            GameObject eaten = Host.Find("GoodFood(Clone)");
            Play.Run("trigger Raccoon GoodFood(Clone)", "run 1");
            Assert.Equal(10, game.point);
            Play.Run("wait 1.1");
            Assert.False(eaten);
            Play.Run("trigger Raccoon BadFood(Clone)", "wait 1.1", "trigger Raccoon BadFood(Clone)", "wait 1.1", "trigger Raccoon GoodFood(Clone)", "run 1");
            Assert.Equal(10, game.point);

            EndsWithResults("FuerzaMapacheScore", 10);
            Play.Run("call FuerzaMachapeController_ctrl CloseGame", "run 1");
            Assert.False(SceneManager.GetSceneByName("MiniGame_5").isLoaded);
        }
    }
}
