/*
 * Drives the Tutorial, Login and MainMenu scenes through Play and Host commands, then checks the
 * resulting texts, positions, scales and saved prefs. Each test sets the static PersistentData
 * fields it relies on before Play.Start, because that state outlives one start and every test in
 * the process shares it. "call Object Method [Arg]" invokes a scene method, and "run" and "wait"
 * let game time pass so that transitions can finish before the next assertion.
 */
using System;
using System.IO;
using System.Threading;
using Runner;
using StandIn;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>The screens that the startup check opens: Tutorial, Login and MainMenu.</summary>
    public class ScreensTests
    {
        [Fact]
        public void TutorialWalksNineScreensThenOpensLoginOrGoesBackToProfile()
        {
            // Language 1 picks the Portuguese entries, so the sprite and texts below end in Por
            // and portuguese.
            PersistentData.languange = 1;
            PersistentData.loadedFromProfile = false;
            // Starting at 0 lets the last assertion show that finishing the tutorial sets this
            // requirement to 1.
            PersistentData.achievementsRequirements[1] = 0;
            StringWriter output = Play.Start("Tutorial");
            Play.Run("run 1");
            Assert.Equal("screensPor[1]", Host.Find("Screen3").GetComponent<Image>().sprite.name);
            Assert.Equal("exerciseList[0].textTutorial[0].portuguese", Play.Text("TutorialText"));
            // After one call and the slide time, the first screen sits one screen width (1280) to
            // the left and the second is at the origin.
            Play.Run("call TutorialController NextScreen", "wait 1.1");
            Assert.Equal("exerciseList[0].textTutorial[1].portuguese", Play.Text("TutorialText"));
            Assert.Equal(new Vector3(-1280, 0, 0), Host.Find("Screen1").transform.localPosition);
            Assert.Equal(Vector3.zero, Host.Find("Screen2").transform.localPosition);
            // Seven more calls show texts 2 to 8, so the tutorial has nine texts, indices 0 to 8.
            for (int i = 2; i < 9; i++)
            {
                Play.Run("call TutorialController NextScreen");
                Assert.Equal("exerciseList[0].textTutorial[" + i + "].portuguese", Play.Text("TutorialText"));
            }
            // The ninth call, made on the last text, leaves the tutorial, and with
            // loadedFromProfile false it opens Login.
            Play.Run("call TutorialController NextScreen", "run 1");
            Assert.True(SceneManager.GetSceneByName("Login").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Tutorial").isLoaded);
            Assert.Equal(1, PlayerPrefs.GetInt("HasSeenTutorial"));
            Assert.Equal(1, PersistentData.achievementsRequirements[1]);
            Assert.DoesNotContain("error:", output.ToString());

            // Opened from the profile, the same nine calls return to Profile instead of Login.
            PersistentData.loadedFromProfile = true;
            output = Play.Start("Tutorial");
            Play.Run("run 1");
            for (int i = 0; i < 9; i++) Play.Run("call TutorialController NextScreen", "run 2");
            Assert.True(SceneManager.GetSceneByName("Profile").isLoaded);
            Assert.False(SceneManager.GetSceneByName("Tutorial").isLoaded);
            // The first run set this pref to 1, so reading 0 shows that the new player folder
            // began with fresh prefs and that the profile route does not mark the tutorial as
            // seen.
            Assert.Equal(0, PlayerPrefs.GetInt("HasSeenTutorial"));
            Assert.DoesNotContain("error:", output.ToString());
            // This resets the static flag, which would otherwise send later tutorial runs back to
            // Profile.
            PersistentData.loadedFromProfile = false;
        }

        [Fact]
        public void LoginShowsTheChosenLanguageAndTheSavedPasswordMasked()
        {
            PersistentData.languange = 1;
            StringWriter output = Play.Start("Login");
            Play.Run("run 1");
            Assert.Equal("homeAndLoginInfo.sessionStart[1]", Play.Text("sessionStart"));
            Assert.Equal("homeAndLoginInfo.playerAge[1] 2", Play.Text("playerAge_2"));
            Assert.Equal("experienceInfo.whereAreYou[1]", Play.Text("whereAreYou"));
            Assert.False(Play.Shown("RecoverPass"));

            Play.Run("call RecoverPass RecoverPassButton PassText");
            Assert.True(Play.Shown("RecoverPass"));
            // With no saved password, the panel shows a fixed Portuguese message instead of a
            // masked value.
            Assert.Equal("NENHUM USUÁRIO REGISTRADO", Play.Text("PassText"));
            PlayerPrefs.SetString("Pass", "secret");
            Play.Run("call RecoverPass CloserRecoverScreen", "call RecoverPass RecoverPassButton PassText");
            // The mask keeps the first two characters and turns each remaining one into an
            // asterisk: "secret" has six characters, giving "se" plus four asterisks.
            Assert.Equal("se****", Play.Text("PassText"));
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void CameraPhotoIsSavedAsPngAndShownAgainOnTheNextStart()
        {
            PersistentData.languange = 0;
            // The test uses its own folder so that the second start below reads the photo the
            // first one saved.
            string data = Path.Combine(Path.GetTempPath(), "screens-" + Path.GetRandomFileName());
            StringWriter output = Play.Start("Login", data: data);
            // After a shot the buttons switch to the confirm state: the left one reads USAR and
            // the right one offers another try.
            Play.Run("run 1", "call CameraPhoto OpenCamera", "call CameraPhoto TakePictureButton", "run 2");
            Assert.Equal("USAR", Play.Text("LeftText"));
            Assert.Equal("homeAndLoginInfo.tryAgainPicture[0]", Play.Text("RightText"));
            // Search returns to the capture state, restoring the take-picture text and hiding the
            // retake button.
            Play.Run("call CameraPhoto Search");
            Assert.Equal("homeAndLoginInfo.takePicture[0]", Play.Text("LeftText"));
            Assert.False(Play.Shown("RetakeButton"));

            // A second press after a shot uses it: the photo is written as photo.png, shown as a
            // sprite named photo, and the camera panel is scaled to zero.
            Play.Run("call CameraPhoto TakePictureButton", "run 2", "call CameraPhoto TakePictureButton", "wait 1.1");
            byte[] png = File.ReadAllBytes(Path.Combine(data, "photo.png"));
            // Only the first four bytes are compared, against the PNG file signature.
            Assert.Equal(new byte[] { 0x89, (byte)'P', (byte)'N', (byte)'G' }, png[..4]);
            Assert.Equal("photo", Host.Find("Photo").GetComponent<Image>().sprite.name);
            Assert.Equal(Vector3.zero, Host.Find("CameraPhoto").transform.localScale);
            Assert.DoesNotContain("error:", output.ToString());

            // A new start on the same folder loads the saved 640-pixel-wide photo into the Photo
            // image.
            Play.Start("Login", data: data);
            Play.Run("run 1");
            Assert.Equal(640, Host.Find("Photo").GetComponent<Image>().sprite.texture.width);
            Directory.Delete(data, true);
        }

        [Fact]
        public void MainMenuShowsItsTextsTheCityRaceAndTheAchievementPanel()
        {
            PersistentData.languange = 0;
            PersistentData.collaborativeGameName = "Reto";
            Array.Clear(PersistentData.achievementsRequirements);
            // Requirement 5 is met while achievement 5 is still 0, which leaves exactly one
            // achievement for AchievementsValidations to grant.
            PersistentData.achievementsRequirements[5] = 1;
            PersistentData.achievements[5] = 0;
            PersistentData.outsideAchievementsList.Clear();
            StringWriter output = Play.Start("MainMenu");
            // Nationality 2 selects cities[2] for City and leads DebugCity, which joins it with
            // the collaborative game name.
            PlayerPrefs.SetInt("Nationality", 2);
            Play.Run("run 1");
            Assert.Equal("homeAndLoginInfo.playTogether[0]", Play.Text("playTogether"));
            Assert.Equal("experienceInfo.good[0]", Play.Text("good"));
            Assert.Equal("cities[2]", Play.Text("City"));
            Assert.Equal("2Reto", Play.Text("DebugCity"));
            // Every city's race date is past by more than a day: the race has ended.
            Assert.True(Play.Shown("RaceEnd") && !Play.Shown("RaceDay") && !Play.Shown("Days"));

            // Validation shows achievement 5 in the panel, moves the panel to the origin and
            // stores "1" at index 5 of the underscore-separated Achievements pref.
            Play.Run("call Menu AchievementsValidations");
            Assert.Equal("achievementInfo[5].achievementName[0]", Play.Text("Name"));
            Assert.Equal(Vector3.zero, Host.Find("Achievement").transform.localPosition);
            Assert.Equal("1", PlayerPrefs.GetString("Achievements").Split('_')[5]);
            Assert.Empty(PersistentData.outsideAchievementsList);
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void RaceStateFollowsTheTimeLeftAndTheConnectionCheckAsksTheServer()
        {
            var server = new GameServer.Server(GameServer.Server.FreePort()) { Log = false };
            server.Start();
            Play.Start("MainMenu", server.BaseUrl);
            Play.Run("run 1");
            var countdown = (TimeCountdown)Host.FindComponent("TimeCountdown");
            // Not a running day and 1000 seconds left put the countdown before the race.
            countdown.isRunningDay = false;
            countdown.timeBeforeRace = 1000;
            // Forty frames with real 10 ms sleeps give the running server's answer time to arrive,
            // so the warning stays hidden.
            for (int i = 0; i < 40; i++) { Thread.Sleep(10); Player.Frame(); }
            Assert.False(Play.Shown("NoInternetWarning"));
            server.Stop();

            // No listener is on this address any more, so the check fails and Until waits for the
            // warning.
            Play.Start("MainMenu", server.BaseUrl);
            Play.Run("run 1");
            countdown = (TimeCountdown)Host.FindComponent("TimeCountdown");
            countdown.isRunningDay = false;
            countdown.timeBeforeRace = 1000;
            Play.Until(() => Play.Shown("NoInternetWarning"));

            // 90061 seconds is 86400 + 3600 + 60 + 1, so days, hours, minutes and seconds each
            // read 1.
            countdown.timeBeforeRace = 90061;
            Play.Run("run 1");
            Assert.Equal(new[] { "1", "1", "1", "1" }, new[] { Play.Text("Days"), Play.Text("Hours"), Play.Text("Minutes"), Play.Text("Seconds") });
            Assert.True(countdown.timeBeforeRace < 90061);

            // With no time left the countdown turns to race day: it sets the static flag, shows
            // DuringRace at full scale, hides BeforeRace and stays at 0.
            PersistentData.isRunningDay = false;
            countdown.timeBeforeRace = 0;
            Play.Run("wait 1.1");
            Assert.True(Play.Shown("RaceDay") && PersistentData.isRunningDay);
            Assert.Equal(Vector3.one, Host.Find("DuringRace").transform.localScale);
            Assert.Equal(Vector3.zero, Host.Find("BeforeRace").transform.localScale);
            Assert.Equal(0, countdown.timeBeforeRace);

            // At exactly one day (86400 seconds) past the start, RaceEnd shows, the warning is
            // gone and DuringRace is hidden again.
            countdown.timeBeforeRace = -86400;
            Play.Run("run 1");
            Assert.True(Play.Shown("RaceEnd") && !Play.Shown("RaceDay") && !Play.Shown("NoInternetWarning"));
            Assert.Equal(Vector3.zero, Host.Find("DuringRace").transform.localScale);
        }
    }
}
