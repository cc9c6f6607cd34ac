/*
 * Drives MainMenu and Profile through the Play and Host helpers to check several behaviours: how
 * favourites raise achievements, how achievement popups queue and then open the profile, what the
 * profile displays, how the parental gate answers, and what the share buttons write to the
 * captured output. Each test starts from the static PersistentData reset in the constructor,
 * starts a scene and edits PlayerPrefs. It then issues runner commands such as run, wait and call,
 * and asserts on scene objects, saved strings and output lines. Saved lists are
 * underscore-separated strings, so many assertions compare whole strings or split on '_'.
 */
using System;
using System.IO;
using System.Linq;
using Runner;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

namespace Game.Tests
{
    /// <summary>Favourites and achievements in MainMenu, the profile, the parental gate and the shares.</summary>
    public class FavouritesTests
    {
        /// <summary>
        /// True when the named object's Button accepts clicks. It serves for favourite buttons that
        /// switch off once pressed and for profile slots that switch on when filled or unlocked.
        /// </summary>
        static bool On(string name) { return Host.Find(name).GetComponent<Button>().interactable; }

        /// <summary>
        /// Returns the name of the sprite on the named object's Image, so a slot's picture can be
        /// compared with the expected name as a plain string.
        /// </summary>
        static string Sprite(string name) { return Host.Find(name).GetComponent<Image>().sprite.name; }

        /// <summary>
        /// Counts non-overlapping occurrences by how much the text shrinks when every occurrence is
        /// removed: for "abab" and "ab" the length drops from 4 to 0, and 4 / 2 gives 2. The part
        /// must not be empty, because string.Replace rejects an empty value to replace.
        /// </summary>
        static int Count(string text, string part) { return (text.Length - text.Replace(part, "").Length) / part.Length; }

        /// <summary>
        /// xUnit builds a new instance for every test, so this reset runs before each one and keeps
        /// static state from leaking between tests. Language 0 is the one the expected texts ending
        /// in [0] assume.
        /// </summary>
        public FavouritesTests()
        {
            PersistentData.languange = 0;
            PersistentData.loadedFromProfile = PersistentData.isOutside = false;
            // The one-argument Array.Clear zeroes every element, which means null for the string
            // and Sprite arrays, so no sponsored content exists unless a test sets it.
            Array.Clear(PersistentData.achievements);
            Array.Clear(PersistentData.achievementsRequirements);
            PersistentData.outsideAchievementsList.Clear();
            Array.Clear(PersistentData.sponsoredAchievementTitle);
            Array.Clear(PersistentData.sponsoredAchievementDescription);
            Array.Clear(PersistentData.sponsoredAchievementImage);
        }

        [Fact]
        public void FavouritesRaiseAchievementsShownOneAfterAnotherThenTheProfileOpens()
        {
            // Only achievement 18 gets sponsored content, which lets the second popup be told
            // apart from the first.
            PersistentData.sponsoredAchievementTitle[18] = "Sponsor title";
            PersistentData.sponsoredAchievementDescription[18] = "Sponsor text";
            PersistentData.sponsoredAchievementImage[18] = UnityEngine.Sprite.Create(new Texture2D(8, 8), new UnityEngine.Rect(0, 0, 8, 8), Vector2.zero);
            StringWriter output = Play.Start("MainMenu");
            // Thirty zero flags joined by '_'; the checks below find the list saved back with 34
            // entries, so a shorter stored list is accepted and extended.
            PlayerPrefs.SetString("Achievements", string.Join("_", new int[30]));
            // A single favourite tip unlocks two achievements at once: 12 is shown straight away
            // and 18 waits in outsideAchievementsList.
            Play.Run("run 1", "call FavoritesInfo#Tip3 FavoriteTip 3");
            // Each saved favourite is followed by an underscore, so tip 3 is stored as "3_".
            Assert.Equal("3_", PlayerPrefs.GetString("FavoriteTips"));
            Assert.False(On("TipFavorite3"));
            Assert.Equal("achievementInfo[12].achievementName[0]", Play.Text("Name"));
            // A popup on screen sits at the local origin; a hidden one sits 720 units below it, as
            // the later check shows.
            Assert.Equal(Vector3.zero, Host.Find("Achievement").transform.localPosition);
            Assert.Equal(new[] { 18 }, PersistentData.outsideAchievementsList);

            // Closing the first popup brings up the queued one with the sponsor's title, text and
            // the very same Sprite instance, and empties the queue.
            Play.Run("call AchievementBehaviour CloseAchievementeButton");
            Assert.Equal(("Sponsor title", "Sponsor text"), (Play.Text("Name"), Play.Text("Description")));
            Assert.Same(PersistentData.sponsoredAchievementImage[18], Host.Find("Image").GetComponent<Image>().sprite);
            string[] flags = PlayerPrefs.GetString("Achievements").Split('_');
            // Indices 12 and 18 are the only '1' flags among the 34, so both unlocks were written
            // and nothing else.
            Assert.Equal(34, flags.Length);
            Assert.Equal(new[] { 12, 18 }, Enumerable.Range(0, 34).Where(i => flags[i] == "1"));
            Assert.Empty(PersistentData.outsideAchievementsList);
            // The profile opens only after the last queued popup is closed.
            Assert.False(Play.Loaded("Profile"));

            // The 1.1 s wait covers the popup sliding away before Profile loads alongside
            // MainMenu.
            Play.Run("call AchievementBehaviour CloseAchievementeButton", "wait 1.1");
            Assert.Equal(new Vector3(0, -720, 0), Host.Find("Achievement").transform.localPosition);
            Assert.True(Play.Loaded("Profile") && Play.Loaded("MainMenu"));

            // Over an open profile, the next one replaces it.
            PersistentData.achievementsRequirements[5] = 1;
            // Raising requirement 5 and validating makes another popup appear over the open
            // profile; two loaded scenes afterwards means MainMenu plus a single Profile, not a
            // second copy.
            Play.Run("call Menu AchievementsValidations", "call AchievementBehaviour CloseAchievementeButton", "run 2");
            Assert.True(Play.Loaded("Profile"));
            Assert.Equal(2, SceneManager.sceneCount);
            // Failed commands show up as lines containing "error:", so their absence means nothing
            // failed during the test.
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void AchievementsEarnedAwayFromTheMenuShowInTurnWhenItOpensAndNotAgainAfterARestart()
        {
            // Starting in an exercise scene means every achievement is earned before the menu
            // exists to show it.
            StringWriter output = Play.Start("Exercise_1_IN_IN");
            Play.Run("run 2");
            ExerciseTests.Swipe("CountDownAnim");
            ExerciseTests.Shake(30);
            // The 25 s wait lets the exercise finish before GoToMenu returns to the menu.
            Play.Run("wait 25", "call Interfaz_manager GoToMenu Exercise_1_IN_IN", "run 30");
            Assert.Equal(Vector3.zero, Host.Find("Achievement").transform.localPosition);
            var shown = new System.Collections.Generic.List<string>();
            // Each pass records the popup's name and closes it; the loop ends when the last close
            // opens Profile, so shown holds every popup in display order.
            while (!Play.Loaded("Profile"))
            {
                shown.Add(Play.Text("Name"));
                Play.Run("call AchievementBehaviour CloseAchievementeButton", "run 1");
            }
            // Five achievements were earned, and they appear one at a time in ascending index
            // order.
            Assert.Equal(new[] { 2, 4, 14, 22, 25 }.Select(i => "achievementInfo[" + i + "].achievementName[0]"), shown);
            // Builds the expected requirements string: 34 flags with 1 at 2, 4, 14, 22 and 25, so
            // it begins "0_0_1_0_1".
            string raised = string.Join("_", Enumerable.Range(0, 34).Select(i => new[] { 2, 4, 14, 22, 25 }.Contains(i) ? 1 : 0));
            Assert.Equal(raised, PlayerPrefs.GetString("AchievementsRequirements"));

            // Clearing the in-memory flags forces the restart to rebuild them from saved data.
            Array.Clear(PersistentData.achievements);
            // Passing the persistent data path starts again on the same saved prefs, a restart
            // rather than a fresh player.
            Play.Start("DisclaimerCheck", data: Application.persistentDataPath);
            PlayerPrefs.SetInt("HasChooseLanguage", 1);
            Play.Run("load DisclaimerCheck", "run 1", "load MainMenu", "run 2");
            // The popup stays off screen, so achievements already shown are not queued again after
            // the restart.
            Assert.Equal(new Vector3(0, -720, 0), Host.Find("Achievement").transform.localPosition);
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void FavouriteExerciseIsSavedAndItsButtonHiddenWhenItOpensAgain()
        {
            Play.Start("MainMenu");
            Play.Run("add Exercise_1_IN_IN", "run 2", "call FavoritesInfo#FavoritesButton FavoriteExersice");
            // The entry is the exercise number, then two letters for the individual or dual and
            // inside or outside setting, then an underscore; the limits test below traces how the
            // number is formed.
            Assert.Equal("1II_", PlayerPrefs.GetString("FavoriteExersices"));
            // One favourite press raises requirements 12 and 18 by one each.
            Assert.Equal((1, 1), (PersistentData.achievementsRequirements[12], PersistentData.achievementsRequirements[18]));
            Assert.False(On("FavoritesButton"));

            // Restarting on the same data and reopening the exercise hides its favourite button,
            // because it is already in the saved list.
            Play.Start("MainMenu", data: Application.persistentDataPath);
            Play.Run("add Exercise_1_IN_IN", "run 2");
            Assert.False(Play.Shown("FavoritesButton"));
        }

        [Fact]
        public void GameMarkedFromItsOwnButtonIsSavedAndItsButtonHiddenWhenItOpensAgain()
        {
            StringWriter output = Play.Start("MainMenu");
            // The second FavoriteGames call for game 2 changes nothing: the flags keep a single 1.
            Play.Run("add MiniGame_3", "run 1", "call FavoritesInfo FavoriteGames 2", "call FavoritesInfo FavoriteGames 2");
            // Five flags with a zero-based index, so game 2 is the third flag, the one belonging
            // to the MiniGame_3 scene added here.
            Assert.Equal("0_0_1_0_0", PlayerPrefs.GetString("FavoriteGames"));
            Assert.False(On("FavoriteButton"));
            // The sound line shows the press played the favourite sound.
            Assert.Contains("sound: FavoriteSound", output.ToString());

            Play.Start("MainMenu", data: Application.persistentDataPath);
            Play.Run("add MiniGame_3", "run 1");
            Assert.False(Play.Shown("FavoriteButton"));
        }

        [Fact]
        public void FavouriteStringsKeepTheirFormAndTheirLimits()
        {
            StringWriter output = Play.Start("MainMenu");
            // Pressing the same tip twice stores it once, yet both presses count toward
            // requirements 12 and 18, which reach 2.
            Play.Run("run 1", "call FavoritesInfo#Tip7 FavoriteTip 7", "call FavoritesInfo#Tip7 FavoriteTip 7");
            Assert.Equal("7_", PlayerPrefs.GetString("FavoriteTips"));
            Assert.Equal((2, 2), (PersistentData.achievementsRequirements[12], PersistentData.achievementsRequirements[18]));
            // Nineteen entries "1_" to "19_"; a twentieth tip is refused and the string stays
            // unchanged, so the tip list holds at most 19.
            string nineteen = string.Concat(Enumerable.Range(1, 19).Select(i => i + "_"));
            PlayerPrefs.SetString("FavoriteTips", nineteen);
            Play.Run("call FavoritesInfo#Tip20 FavoriteTip 20");
            Assert.Equal(nineteen, PlayerPrefs.GetString("FavoriteTips"));

            // The exercise scene supplies the favourite button; the tuple assignments then change
            // which exercise the button saves.
            Play.Run("add Exercise_1_IN_IN", "run 2");
            (PersistentData.exerciseNum, PersistentData.isIndividual, PersistentData.isOutside) = (2, true, false);
            // Exercise 2, individual, inside is saved as "3II", the number plus one; the second
            // press is a duplicate and adds nothing.
            Play.Run("call FavoritesInfo#FavoritesButton FavoriteExersice", "call FavoritesInfo#FavoritesButton FavoriteExersice");
            (PersistentData.exerciseNum, PersistentData.isIndividual, PersistentData.isOutside) = (9, false, true);
            // Exercise 9, not individual, outside becomes "10DO".
            Play.Run("call FavoritesInfo#FavoritesButton FavoriteExersice");
            (PersistentData.exerciseNum, PersistentData.warmStretch) = (1, "C");
            // With a warmStretch letter set, the entry is the number and that letter, so 1 and "C"
            // give "1C", and warmStretch is emptied afterwards.
            Play.Run("call FavoritesInfo#FavoritesButton FavoriteExersice");
            Assert.Equal("3II_10DO_1C_", PlayerPrefs.GetString("FavoriteExersices"));
            Assert.Equal("", PersistentData.warmStretch);
            // All seven presses so far counted: two tips, the refused tip and four exercise
            // presses give 7 for both requirements.
            Assert.Equal((7, 7), (PersistentData.achievementsRequirements[12], PersistentData.achievementsRequirements[18]));
            // Forty-seven entries fill the exercise list; one more press is refused and the string
            // is unchanged.
            string full = string.Concat(Enumerable.Range(1, 47).Select(i => i + "E_"));
            PlayerPrefs.SetString("FavoriteExersices", full);
            Play.Run("call FavoritesInfo#FavoritesButton FavoriteExersice");
            Assert.Equal(full, PlayerPrefs.GetString("FavoriteExersices"));
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void ProfileShowsNamesCountryFavouritesAndUnlockedAchievementsCollaborativeOnesIncluded()
        {
            (PersistentData.city, PersistentData.musicVolume, PersistentData.soundFXVolume) = (3, 0, 1);
            // The sponsored image for achievement 5 should replace that achievement's own picture
            // in the profile grid.
            PersistentData.sponsoredAchievementImage[5] = UnityEngine.Sprite.Create(new Texture2D(8, 8), new UnityEngine.Rect(0, 0, 8, 8), Vector2.zero);
            // The prefs are written after the scene is started and before the wait lets it run, so
            // the profile reads these values.
            StringWriter output = Play.Start("Profile");
            PlayerPrefs.SetString("UserName", "Ana");
            PlayerPrefs.SetString("ParentName", "Luis");
            PlayerPrefs.SetString("FavoriteTips", "3_7_");
            PlayerPrefs.SetString("FavoriteGames", "0_0_1_0_0");
            PlayerPrefs.SetString("FavoriteExersices", "3II_10DO_");
            PlayerPrefs.SetString("Achievements", string.Join("_", Enumerable.Range(0, 34).Select(i => i == 5 || i == 12 || i == 31 ? 1 : 0)));
            Play.Run("wait 0.2");
            // City 3 is shown as the country at index 3.
            Assert.Equal(("Ana", "Luis", "countries[3]"), (Play.Text("UserNameText"), Play.Text("ParentNameText"), Play.Text("Nationality")));
            // Saved tip numbers are one-based while the images are zero-based: "3_7_" gives
            // tips[2] and tips[6].
            Assert.Equal(("tips[2].tipImage", "tips[6].tipImage"), (Sprite("FavoriteTip1Image"), Sprite("FavoriteTip2Image")));
            // Two favourites fill slots 1 and 2; slot 3 stays disabled.
            Assert.True(On("FavoriteTip2Button") && !On("FavoriteTip3Button"));
            // Only the flag at index 2 is set, so the third game button is the only one enabled,
            // showing miniGames[2].
            Assert.Equal(new[] { 3 }, Enumerable.Range(1, 5).Where(i => On("FavoriteGame" + i + "Button")));
            Assert.Equal("miniGames[2]", Sprite("FavoriteGame3Image"));
            // Exercise entries are read back by undoing the plus one: "3II" maps to
            // individualInside[2] and "10DO" to dualOutside[9].
            Assert.Equal("exerciseImageSet.individualInside[2]", Sprite("FavoriteExercise1Image"));
            Assert.Equal("exerciseImageSet.dualOutside[9]", Sprite("FavoriteExercise2Image"));
            // Two saved exercises show two images; the third slot is hidden.
            Assert.True(Play.Shown("FavoriteExercise2Image") && !Play.Shown("FavoriteExercise3Image"));
            // Only achievements flagged 1 are enabled, the collaborative one at 31 included.
            Assert.Equal(new[] { 5, 12, 31 }, Enumerable.Range(0, 34).Where(i => On("Achievement" + i)));
            // Achievement 5 uses the sponsored sprite instance, while 31 keeps its own image.
            Assert.Same(PersistentData.sponsoredAchievementImage[5], Host.Find("AchievementImage5").GetComponent<Image>().sprite);
            Assert.Equal("achievementInfo[31].achievementImage", Sprite("AchievementImage31"));
            Assert.Equal((new Vector3(18, 0, 0), "offSoundFXButton"), (Host.Find("MusicButton").transform.localPosition, Sprite("SoundFXButton")));
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void GateSharesOnTheRightAnswerAndGivesANewOperationOnAWrongOne()
        {
            StringWriter output = Play.Start("Profile");
            Play.Run("run 1");
            // Before the gate opens, the profile has already logged the collaborative title text.
            Assert.Contains("name 'localizationCollaborative[0]'", output.ToString());
            Play.Run("call GameObject#ParentControl SetActive true", "run 1");
            // Reading the gate's numbers and result lets the test build both a wrong and a right
            // answer.
            var gate = (ParentControl)Host.FindComponent("ParentControl");
            string first = Play.Text("Operation");
            Assert.Equal(gate.firstNumber + " X " + gate.secondNumber, first);
            Assert.Equal("localizationTitle[0]", Play.Text("Title"));

            // The correct result plus one is always wrong, which takes the error path.
            Play.Run("type EnterResult " + (gate.resultOp + 1), "call ParentControl CheckResult");
            // A wrong answer shows the error, draws a new operation, clears the typed text and
            // plays the wrong-result sound.
            Assert.True(Play.Shown("ErrorResult"));
            Assert.NotEqual(first, Play.Text("Operation"));
            Assert.Equal("", Play.Text("EnterResultText"));
            Assert.Contains("sound: wrongResultAudio", output.ToString());
            // The error is still shown at 3.9 s and gone by 4.1 s, so it lasts about four seconds.
            Play.Run("wait 3.9");
            Assert.True(Play.Shown("ErrorResult"));
            Play.Run("wait 0.2");
            Assert.False(Play.Shown("ErrorResult"));

            // The right answer closes the gate and logs the achievement share text.
            Play.Run("type EnterResult " + gate.resultOp, "call ParentControl CheckResult");
            Assert.False(Play.Shown("ParentControl"));
            Assert.Contains("name 'localizationAchivement[0]'", output.ToString());
            Assert.DoesNotContain("error:", output.ToString());
        }

        [Fact]
        public void SharesUploadTheScreenAndTwitterFallsBackToTheWebUnlessTheAppOpened()
        {
            // A fresh temporary folder holds the saved data, so the screenshot found in it later
            // is the only PNG there.
            string data = Path.Combine(Path.GetTempPath(), "favourites-" + Path.GetRandomFileName());
            StringWriter output = Play.Start("Profile", data: data);
            // TakeScreen captures the screen and posts it as a photo; the output names the file
            // and its 1280x720 size.
            Play.Run("run 1", "call ShareScript TakeScreen", "run 1");
            Assert.Contains("POST me/photos with a form; image: Screenshot.png (", output.ToString());
            Assert.Contains("an image of 1280x720)", output.ToString());

            // The web fallback line, counted below to see how often the browser route was taken.
            const string web = "device: open url https://twitter.com/intent/tweet?text=";
            // Sharing first opens the app link, with no web link yet.
            Play.Run("call ShareScript ShareToTwitter");
            Assert.Contains("device: open url twitter://post?message=", output.ToString());
            Assert.DoesNotContain(web, output.ToString());
            // After 1.1 s without the app opening, the web link is opened exactly once.
            Play.Run("wait 1.1");
            Assert.Equal(1, Count(output.ToString(), web));
            // A pause and resume in between, as when another app takes focus, stops the fallback:
            // the app link count reaches 2 and the web count stays at 1.
            Play.Run("call ShareScript ShareToTwitter", "pause", "resume", "wait 1.1");
            Assert.Equal(2, Count(output.ToString(), "twitter://post"));
            Assert.Equal(1, Count(output.ToString(), web));

            // shareScreenshot writes a PNG into the data folder and hands it to an Android intent
            // typed image/png; Single fails unless exactly one PNG exists.
            Play.Run("call ShareScreenshot shareScreenshot", "run 1");
            var screen = new Texture2D(1, 1);
            Assert.True(screen.LoadImage(File.ReadAllBytes(Directory.GetFiles(data, "*.png").Single())));
            Assert.Equal(1280, screen.width);
            Assert.Contains("android: android.content.Intent.setType(image/png)", output.ToString());
            Assert.DoesNotContain("error:", output.ToString());
            // Removes the temporary data folder; this is skipped if an assertion above fails.
            Directory.Delete(data, true);
        }
    }
}
