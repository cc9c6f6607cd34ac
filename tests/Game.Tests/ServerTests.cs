/*
 * Calls the game's server classes directly against a GameServer.Server on a free port. Each test
 * waits with Play.Until for the static PersistentData flag the class sets, once with the server up
 * and once after it is stopped.
 */
using System;
using System.IO;
using Api;
using StandIn;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The game's own classes that talk to the server, against the server stand-in.</summary>
    public class ServerTests : IDisposable
    {
        readonly GameServer.Server server = new GameServer.Server(GameServer.Server.FreePort()) { Log = false };

        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets a fresh server, player,
        /// data folder and prefs, plus an APIConnector aimed at that server.
        /// </summary>
        public ServerTests()
        {
            server.Start();
            Player.Reset();
            Player.Out = TextWriter.Null;
            Application.persistentDataPath = Path.Combine(Path.GetTempPath(), "server-tests-" + Path.GetRandomFileName());
            PlayerPrefs.DeleteAll();
            new GameObject("api").AddComponent<APIConnector>().baseUrl = server.BaseUrl;
            PersistentData.city = 2;
        }

        public void Dispose() { server.Stop(); }

        [Fact]
        public void CollaborativeGameOfTheCityFillsPersistentData()
        {
            // The flag is cleared so that Until waits for this request's answer and not for an
            // earlier one.
            PersistentData.collaborativeChecked = false;
            new GameObject("charge").AddComponent<ChargeCollaborativesGames>().GetSettingCollaboratives();
            Play.Until(() => PersistentData.collaborativeChecked);
            Assert.True(PersistentData.isCollaborativeGameAvailable);
            Assert.Equal("Reto Monserrate", PersistentData.collaborativeGameName);
            Assert.Equal(100000, PersistentData.scoreObjectiveColl);
            Assert.Equal("2026/12/31", PersistentData.finishDateColl);

            PersistentData.collaborativeChecked = false;
            // With the server stopped the request fails, yet the checked flag is still set, so
            // Until returns.
            server.Stop();
            new GameObject("charge").AddComponent<ChargeCollaborativesGames>().GetSettingCollaboratives();
            Play.Until(() => PersistentData.collaborativeChecked);
        }

        [Fact]
        public void DeviceIsSubscribedOnlyOnceTheServerAccepts()
        {
            var go = new GameObject("push");
            PushNotificationAPI pushApi = go.AddComponent<PushNotificationAPI>();
            pushApi.api = APIConnector.Instance;
            pushApi.consoleDebug = new GameObject("console").AddComponent<Text>();
            PushNotificator notificator = go.AddComponent<PushNotificator>();
            notificator.pushNotificationAPI = pushApi;
            // One frame lets the new components start before OnSubscribe is called.
            Player.Frame();

            PersistentData.deviceRegistred = false;
            notificator.OnSubscribe(null);
            Play.Until(() => PersistentData.deviceRegistred);
            Assert.Equal(1, PlayerPrefs.GetInt("DeviceSubscribed"));

            // Without the server the registered flag still turns true, but the pref stays 0, since
            // only an accepted reply writes it.
            PlayerPrefs.SetInt("DeviceSubscribed", 0);
            PersistentData.deviceRegistred = false;
            server.Stop();
            notificator.OnSubscribe(null);
            Play.Until(() => PersistentData.deviceRegistred);
            Assert.Equal(0, PlayerPrefs.GetInt("DeviceSubscribed"));
        }
    }
}
