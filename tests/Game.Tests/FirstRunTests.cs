/*
 * Starts the game at DisclaimerCheck on a data folder and checks the first-run flow: a new player
 * picks a language and accepts the disclaimer before the splash, while a later start on the same
 * folder goes straight to the splash of the saved language. It also checks that bad runner
 * commands are reported without stopping the game.
 */
using System.IO;
using Runner;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Game.Tests
{
    public class FirstRunTests
    {
        /// <summary>
        /// Silences output, starts the host on DATA at DisclaimerCheck and runs it; calling it
        /// again on the same folder acts as a restart with the saved prefs.
        /// </summary>
        static void Start(string data)
        {
            Player.Out = TextWriter.Null;
            Host.Start(data, "http://127.0.0.1:9/", null, "DisclaimerCheck");
            Host.Execute("run 5");
        }

        [Fact]
        public void NewPlayerChoosesLanguageAndReturningPlayerGoesStraightToItsSplash()
        {
            string data = Path.Combine(Path.GetTempPath(), "first-run-" + Path.GetRandomFileName());
            Start(data);
            Assert.True(SceneManager.GetSceneByName("ChooseLanguage").isLoaded);

            // Picks language 1, pages through the disclaimer, accepts it and launches the splash.
            foreach (string line in new[] { "call ChooseLanguage ChooseLanguageButton 1", "call Disclaimer ShowDisclaimer",
                "call Disclaimer NextDisclaimerPage", "call ChooseLanguage AcceptDisclaimer PopUp", "call ChooseLanguage LaunchSplash", "run 5" })
                Host.Execute(line);
            Assert.True(SceneManager.GetSceneByName("SplashScreen").isLoaded);
            Assert.True(Play.Shown("SplashPOR") && !Play.Shown("SplashES"));
            Assert.Equal(1, PlayerPrefs.GetInt("Language"));
            Assert.Equal(1, PlayerPrefs.GetInt("HasChooseLanguage"));
            // Finishing the first run saves defaults such as ten DualOutside flags and thirty
            // achievement flags.
            Assert.Equal("1_1_1_1_1_1_1_1_1_1", PlayerPrefs.GetString("DualOutside"));
            Assert.Equal(30, PlayerPrefs.GetString("Achievements").Split('_').Length);

            // The next start loads these saved flags and the nationality into PersistentData.
            PlayerPrefs.SetString("Achievements", "0_1_0");
            PlayerPrefs.SetInt("Nationality", 3);
            Start(data);
            Assert.True(SceneManager.GetSceneByName("SplashScreen").isLoaded);
            Assert.True(Play.Shown("SplashPOR"));
            Assert.Equal(1, PersistentData.achievements[1]);
            Assert.Equal(3, PersistentData.city);

            PlayerPrefs.SetInt("Language", 0);
            Start(data);
            Assert.True(Play.Shown("SplashES") && !Play.Shown("SplashPOR"));
            var output = new StringWriter();
            Player.Out = output;
            Host.Execute("call ChooseLanguage NoSuchMethod");
            Host.Execute("load NoSuchScene");
            Host.Execute("run 1");
            // Splitting on "error:" gives one more piece than there are matches, so 2 means each
            // bad command logged one error; the splash stays loaded.
            Assert.Equal(2, output.ToString().Split("error:").Length - 1);
            Assert.True(SceneManager.GetSceneByName("SplashScreen").isLoaded);
            Directory.Delete(data, true);
        }
    }
}
