using System;
using System.IO;
using Runner;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The host as the tests drive it: a start on a new player folder, commands, frames until a condition.</summary>
    static class Play
    {
        /// <summary>Starts the game on SCENE with a new player folder; returns what it writes.</summary>
        public static StringWriter Start(string scene, string server = "http://127.0.0.1:9/", string data = null)
        {
            var output = new StringWriter();
            Player.Out = output;
            Host.Start(data ?? Path.Combine(Path.GetTempPath(), "play-" + Path.GetRandomFileName()), server, 1, scene);
            return output;
        }

        public static void Run(params string[] lines)
        {
            foreach (string line in lines) Host.Execute(line);
        }

        /// <summary>The text on the object NAME (an active one first).</summary>
        public static string Text(string name) { return Host.Find(name).GetComponent<Text>().text; }

        public static bool Shown(string name) { return GameObject.Find(name) != null; }

        public static bool Loaded(string scene) { return SceneManager.GetSceneByName(scene).isLoaded; }

        /// <summary>Frames until done (at most 20 s of game time).</summary>
        public static void Until(Func<bool> done)
        {
            for (int i = 0; i < 600 && !done(); i++) Player.Frame();
            Assert.True(done());
        }
    }
}
