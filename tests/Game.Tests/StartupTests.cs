/*
 * Runs the game from the splash or the LoginCheck scene against a GameServer.Server, a closed
 * address or a listener that holds requests. It then checks which scene the startup check opens
 * and which values it stores. Check gives each run a fresh data folder, sets the chosen prefs
 * before starting and frames until LoginCheck unloads. The sponsored arrays are cleared for each
 * test, so their assertions see only values from this run.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>After the splash: the intro video, the loading screen and the startup check against the server stand-in.</summary>
    public class StartupTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server(GameServer.Server.FreePort()) { Log = false };

        public StartupTests()
        {
            server.Start();
            Array.Clear(PersistentData.sponsoredAchievementTitle);
            Array.Clear(PersistentData.sponsoredAchievementImage);
        }

        public void Dispose() { server.Stop(); }

        /// <summary>The startup check of a player of CITY with the saved prefs, against BASEURL, until it leaves its scene.</summary>
        static void Check(int city, string baseUrl, params string[] prefs)
        {
            // Play.Start gets this same path as its data folder, so each call starts a new player.
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "startup-" + Path.GetRandomFileName());
            // Each named pref is set to 1 before the start, so the check reads it when it picks a
            // scene.
            foreach (string key in prefs) PlayerPrefs.SetInt(key, 1);
            PersistentData.city = city;
            Play.Start("LoginCheck", baseUrl, Application.persistentDataPath);
            Play.Until(() => !Play.Loaded("LoginCheck"));
        }

        /// <summary>A server on PORT that keeps every request waiting, but the connection check when ANSWERSCHECK.</summary>
        static HttpListener Slow(int port, bool answersCheck)
        {
            var listener = new HttpListener();
            listener.Prefixes.Add("http://127.0.0.1:" + port + "/");
            listener.Start();
            AsyncCallback next = null;
            next = result =>
            {
                try
                {
                    // The next wait is armed before this request is handled, so every later
                    // request is also accepted and held.
                    HttpListenerContext context = listener.EndGetContext(result);
                    listener.BeginGetContext(next, null);
                    // Closing the response on the root path sends an empty reply; any other
                    // request stays open until the game gives up on it.
                    if (answersCheck && context.Request.Url.AbsolutePath == "/") context.Response.Close();
                }
                catch (Exception) { } // the listener was closed
            };
            listener.BeginGetContext(next, null);
            return listener;
        }

        [Fact]
        public void NewPlayerGoesFromTheSplashThroughTheCheckToTutorial()
        {
            PersistentData.languange = 1;
            PersistentData.city = 2;
            StringWriter output = Play.Start("SplashScreen", server.BaseUrl);
            Play.Run("call SplashController LoadNextScene");
            Play.Until(() => Play.Loaded("LoadingScene"));
            Play.Run("run 1");
            // Language 1 plays the POR intro video and shows the Portuguese loading text.
            Assert.Contains("device: movie IntroPOR.mp4", output.ToString());
            Assert.Equal("Carregando...", GameObject.Find("TextLoading").GetComponent<Text>().text);

            // Before Tutorial opens, startup fills the collaborative and sponsored values and
            // registers the device with its city name and token.
            Play.Until(() => Play.Loaded("Tutorial"));
            Assert.Equal("Reto Monserrate", PersistentData.collaborativeGameName);
            Assert.Equal(100000, PersistentData.scoreObjectiveColl);
            Assert.Equal("2026/12/31", PersistentData.finishDateColl);
            Assert.Equal("Bogotá achievement 3", PersistentData.sponsoredAchievementTitle[2]);
            Assert.Equal(64, PersistentData.sponsoredAchievementImage[11].texture.width);
            Assert.Equal(1, PlayerPrefs.GetInt("DeviceSubscribed"));
            Assert.NotEmpty(server.Devices);
            Assert.All(server.Devices, d => Assert.Equal(("Bogotá", Pushwoosh.DeviceToken), (d.CityName, d.DeviceToken)));
        }

        [Fact]
        public void CheckRoutesBySavedStateOnlineAndOffline()
        {
            // With no prefs the check opens Tutorial, with HasSeenTutorial it opens Login, and
            // with IsLoggedIn it opens MainMenu and subscribes the device.
            Check(2, server.BaseUrl);
            Assert.True(Play.Loaded("Tutorial"));
            Check(2, server.BaseUrl, "HasSeenTutorial");
            Assert.True(Play.Loaded("Login"));
            Check(2, server.BaseUrl, "IsLoggedIn");
            Assert.True(Play.Loaded("MainMenu"));
            Assert.Equal(1, PlayerPrefs.GetInt("DeviceSubscribed"));

            // Offline, the same prefs lead to the same scenes, but the collaborative name is kept
            // and the device is not subscribed.
            server.Stop();
            PersistentData.collaborativeGameName = "kept";
            Check(2, server.BaseUrl, "IsLoggedIn");
            Assert.True(Play.Loaded("MainMenu"));
            Check(2, server.BaseUrl, "HasSeenTutorial");
            Assert.True(Play.Loaded("Login"));
            Assert.Equal("kept", PersistentData.collaborativeGameName);
            Assert.Equal(0, PlayerPrefs.GetInt("DeviceSubscribed"));
        }

        [Fact]
        public void CheckGoesOfflineWhenTheServerDoesNotAnswerTheConnectionCheck()
        {
            int port = GameServer.Server.FreePort();
            using HttpListener slow = Slow(port, false);
            // The connection check never gets an answer, so the run counts as offline and a player
            // who has seen the tutorial goes to Login.
            Check(2, "http://127.0.0.1:" + port + "/", "HasSeenTutorial");
            Assert.True(Play.Loaded("Login"));
        }

        [Fact]
        public void EachRequestTimesOutOnItsOwnWhenTheServerAnswersOnlyTheConnectionCheck()
        {
            int port = GameServer.Server.FreePort();
            using HttpListener slow = Slow(port, true);
            PersistentData.collaborativeGameName = "kept";
            // The connection check succeeds, but the collaborative request is never answered; it
            // times out on its own and the check still opens Tutorial with the old name.
            Check(2, "http://127.0.0.1:" + port + "/");
            Assert.True(Play.Loaded("Tutorial"));
            Assert.Equal("kept", PersistentData.collaborativeGameName);

            // A signed-in player's device registration times out too, and the check still opens the menu.
            Check(2, "http://127.0.0.1:" + port + "/", "IsLoggedIn");
            Assert.True(Play.Loaded("MainMenu"));
            Assert.Equal(0, PlayerPrefs.GetInt("DeviceSubscribed"));
        }

        [Fact]
        public void ErrorRepliesKeepTheValuesAndSponsorIdsOutsideTheSlotsAreSkipped()
        {
            var oneCity = new GameServer.Server(GameServer.Server.FreePort(), Path.Combine(AppContext.BaseDirectory, "data", "one-city.json")) { Log = false };
            oneCity.Start();
            PersistentData.collaborativeGameName = "kept";
            // City 0 gets error replies: the old name stays, and no device is registered on the
            // server or in the prefs.
            Check(0, oneCity.BaseUrl);
            Assert.True(Play.Loaded("Tutorial"));
            Assert.Equal("kept", PersistentData.collaborativeGameName);
            Assert.Equal(0, PlayerPrefs.GetInt("DeviceSubscribed"));
            Assert.Empty(oneCity.Devices);

            Check(2, oneCity.BaseUrl);
            // The server is stopped before the assertions, which read only the stored static
            // values.
            oneCity.Stop();
            Assert.Equal("Reto de prueba", PersistentData.collaborativeGameName);
            // Of the 30 slots only index 6 is filled, holding the title "id 7"; sponsor ids
            // outside the slots leave no title.
            Assert.Equal(new[] { 6 }, Enumerable.Range(0, 30).Where(i => PersistentData.sponsoredAchievementTitle[i] != null));
            Assert.Equal("id 7", PersistentData.sponsoredAchievementTitle[6]);
        }
    }
}
