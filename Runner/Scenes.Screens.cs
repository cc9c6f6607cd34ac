// The scene table, the screens that the startup check opens: Tutorial, Login, MainMenu, and Profile.
using System.Linq;
using System.Reflection;
using StandIn;
using UnityEngine;
using UnityEngine.UI;

namespace Runner
{
    public static partial class Scenes
    {
        static void ScreenScenes(string server)
        {
            Add("Tutorial", TutorialScene);
            Add("Login", LoginScene);
            Add("MainMenu", () => MainMenuScene(server));
            Add("Profile", ProfileScene);
        }

        /// <summary>The texts of the home, profile, experience and mini-game screens, two languages each, and one entry for each achievement.</summary>
        static LocalizationInfoSet_scrObj LocalizationInfo()
        {
            var asset = ScriptableObject.CreateInstance<LocalizationInfoSet_scrObj>();
            asset.name = "localizationInfo";
            asset.achievementInfo = PersistentData.achievements.Select(a => new AchievementInfo()).ToArray();
            var sections = Serialization.AllFields(asset.GetType()).Where(f => f.FieldType != typeof(AchievementInfo[]))
                .Select(f => f.GetValue(asset)).Concat(asset.achievementInfo);
            foreach (object section in sections)
                foreach (FieldInfo f in Serialization.AllFields(section.GetType()).Where(f => f.FieldType == typeof(string[])))
                    f.SetValue(section, new string[2]);
            FillAsset(asset, "");
            return asset;
        }

        static Sprite[] Sprites(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => (Sprite)Placeholder(typeof(Sprite), name + "[" + i + "]", null, null)).ToArray();
        }

        static void TutorialScene()
        {
            GameObject canvas = Obj("Canvas");
            TutorialController tutorial = On<TutorialController>(Obj("Tutorial", canvas));
            var texts = new TextExerciseGameplay { textTutorial = Enumerable.Range(0, 9).Select(i => new LocalizedTextTutorial()).ToArray() };
            FillAsset(texts, "exerciseList[0].");
            tutorial.textLocalizedTutorial = ScriptableObject.CreateInstance<LocalizedTextGameplay_scrObj>();
            tutorial.textLocalizedTutorial.name = "textLocalizedTutorial";
            tutorial.textLocalizedTutorial.exerciseList.Add(texts);
            tutorial.panelsTuto = Enumerable.Range(1, 9).Select(i => Obj("Screen" + i, canvas)).ToArray();
            foreach (GameObject panel in tutorial.panelsTuto.Skip(1)) panel.transform.localPosition = new Vector3(1280, 0, 0);
            tutorial.screensLang = tutorial.panelsTuto.Select(On<Image>).ToArray();
            tutorial.screensPor = Sprites("screensPor", 5);
            tutorial.screensEsp = Sprites("screensEsp", 5);
            tutorial.refIn = Obj("RefIn", canvas);
            tutorial.refOut = Obj("RefOut", canvas);
            tutorial.refOut.transform.localPosition = new Vector3(-1280, 0, 0);
            tutorial.textTutoUI = Label("TutorialText", canvas);
        }

        static void LoginScene()
        {
            LocalizationInfoSet_scrObj localizationInfo = LocalizationInfo();
            GameObject canvas = Obj("Canvas");
            HomeAndLoginLocalizationInfo texts = On<HomeAndLoginLocalizationInfo>(Obj("HomeAndLogin", canvas));
            texts.localizationInfo = localizationInfo;
            texts.countryFirstOption = On<Dropdown>(Obj("Country", canvas));
            texts.countryFirstOption.options.Add(new Dropdown.OptionData());

            GameObject recover = Obj("RecoverPass", canvas, false);
            On<RecoverPass>(recover);
            Label("PassText", recover);

            GameObject camera = Obj("CameraPhoto", canvas);
            camera.transform.localScale = Vector3.zero;
            On<Image>(camera);
            CameraPhoto photo = On<CameraPhoto>(camera);
            photo.localizationInfo = localizationInfo;
            photo.photoSprite = On<Image>(Obj("Photo", canvas));
            GameObject take = Obj("TakePictureButton", camera);
            take.transform.localPosition = new Vector3(0, -210, 0);
            On<Button>(take);
            photo.leftTextField = Label("LeftText", take);
            GameObject retake = Obj("RetakeButton", camera, false);
            On<Button>(retake);
            photo.rightTextField = Label("RightText", retake);
        }

        /// <summary>The main menu: the base scene that the exercises, games and profile open over and go back to.</summary>
        static void MainMenuScene(string server)
        {
            LocalizationInfoSet_scrObj localizationInfo = LocalizationInfo();
            GameObject mainCamera = Obj("Main Camera");
            mainCamera.tag = "MainCamera";
            Camera cam = On<Camera>(mainCamera);
            On<AudioListener>(mainCamera);
            GameObject eventSystem = Obj("EventSystem");
            GameObject canvas = Obj("Canvas");

            Menu menu = On<Menu>(Obj("Menu", canvas));
            menu.mainCam = cam;
            menu.UIEventSystem = eventSystem;

            TimeCountdown countdown = On<TimeCountdown>(Obj("Countdown", canvas));
            countdown.url = server;
            countdown.cityTimes = new double[5];
            countdown.cities = Enumerable.Range(0, 5).Select(i => "cities[" + i + "]").ToArray();
            countdown.citiesPT = Enumerable.Range(0, 5).Select(i => "citiesPT[" + i + "]").ToArray();
            countdown.city = Label("City", countdown.gameObject);
            countdown.noInternetWarning = Label("NoInternetWarning", countdown.gameObject, "", false);
            countdown.beforeRace = Obj("BeforeRace", countdown.gameObject);
            countdown.daysText = Label("Days", countdown.beforeRace);
            countdown.hoursText = Label("Hours", countdown.beforeRace);
            countdown.minutesText = Label("Minutes", countdown.beforeRace);
            countdown.secondsText = Label("Seconds", countdown.beforeRace);
            countdown.raceEnd = Label("RaceEnd", countdown.beforeRace, "raceEnd", false);
            countdown.duringRace = Obj("DuringRace", countdown.gameObject);
            countdown.duringRace.transform.localScale = Vector3.zero;
            countdown.raceDay = Label("RaceDay", countdown.duringRace, "", false);

            HomeAndLoginLocalizationInfo texts = On<HomeAndLoginLocalizationInfo>(Obj("HomeAndLogin", canvas));
            texts.localizationInfo = localizationInfo;
            texts.noInternetWarning = countdown.noInternetWarning;
            texts.raceDay = countdown.raceDay;
            On<ExperienceLocalizationInfo>(Obj("Experience", canvas)).localizationInfo = localizationInfo;

            GameObject panel = Obj("Achievement", canvas);
            panel.transform.localPosition = new Vector3(0, -720, 0);
            AchievementBehaviour achievement = On<AchievementBehaviour>(panel);
            achievement.localizationInfo = localizationInfo;
            achievement.menu = menu;
            menu.achievementPanel = achievement;
            Obj("Background", panel);
            GameObject parent = Obj("AchievementParent", panel);
            achievement.achievementeNameText = Label("Name", parent);
            achievement.achievementDescriptionText = Label("Description", parent);
            achievement.achievementImage = On<Image>(Obj("Image", parent));

            On<DebugCity>(Label("DebugCity", canvas).gameObject);
        }

        /// <summary>The profile's texts and settings; the Favourites issue fills the rest.</summary>
        static void ProfileScene()
        {
            LocalizationInfoSet_scrObj localizationInfo = LocalizationInfo();
            GameObject canvas = Obj("Canvas");
            ProfileInfo profile = On<ProfileInfo>(Obj("Profile", canvas));
            profile.countries = Enumerable.Range(0, 5).Select(i => "countries[" + i + "]").ToList();
            profile.musicButton = On<Image>(Obj("MusicButton", canvas)).gameObject;
            profile.soundFXButton = On<Image>(Obj("SoundFXButton", canvas)).gameObject;
            profile.achievementsImageSet = localizationInfo;
            On<ProfileLocalizationInfo>(Obj("ProfileTexts", canvas)).localizationInfo = localizationInfo;
        }
    }
}
