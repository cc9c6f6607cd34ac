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
        /// <summary>
        /// MainMenu and Profile go in as lambdas that capture server, so the server value reaches
        /// their builders when the delegates run.
        /// </summary>
        static void ScreenScenes(string server)
        {
            Add("Tutorial", TutorialScene);
            Add("Login", LoginScene);
            Add("MainMenu", () => MainMenuScene(server));
            Add("Profile", () => ProfileScene(server));
        }

        // The tips that the main menu offers; a player keeps at most 19 of them (FavoritesInfo.FavoriteTip).
        const int TipCount = 20;

        /// <summary>The texts of the home, profile, experience and mini-game screens, two languages each, and one entry for each achievement.</summary>
        static LocalizationInfoSet_scrObj LocalizationInfo()
        {
            // One achievement entry for each entry of PersistentData.achievements, so the two
            // arrays have the same length.
            var asset = ScriptableObject.CreateInstance<LocalizationInfoSet_scrObj>();
            asset.name = "localizationInfo";
            asset.achievementInfo = PersistentData.achievements.Select(a => new AchievementInfo()).ToArray();
            // The sections are the values of every field except the achievement array, plus each
            // achievement entry on its own.
            var sections = Serialization.AllFields(asset.GetType()).Where(f => f.FieldType != typeof(AchievementInfo[]))
                .Select(f => f.GetValue(asset)).Concat(asset.achievementInfo);
            // This goes only one level deep: each section's string[] fields get two fresh slots.
            // The mini-games' TwoLanguages, by contrast, walks nested objects recursively.
            foreach (object section in sections)
                foreach (FieldInfo f in Serialization.AllFields(section.GetType()).Where(f => f.FieldType == typeof(string[])))
                    f.SetValue(section, new string[2]);
            // Runs after the sizing, so FillAsset finds two-slot arrays.
            FillAsset(asset, "");
            return asset;
        }

        /// <summary>
        /// Worked example: ("cities", 5) gives the strings cities[0] to cities[4].
        /// </summary>
        static string[] Strings(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => name + "[" + i + "]").ToArray();
        }

        /// <summary>
        /// Uses the same naming as Strings, but turns each name into a Sprite with no parent.
        /// </summary>
        static Sprite[] Sprites(string name, int count)
        {
            return Enumerable.Range(0, count).Select(i => (Sprite)Placeholder(typeof(Sprite), name + "[" + i + "]", null, null)).ToArray();
        }

        static void TutorialScene()
        {
            GameObject canvas = Obj("Canvas");
            TutorialController tutorial = On<TutorialController>(Obj("Tutorial", canvas));
            // Nine tutorial texts, as many as the screens made below.
            var texts = new TextExerciseGameplay { textTutorial = Enumerable.Range(0, 9).Select(i => new LocalizedTextTutorial()).ToArray() };
            // The prefix matches where texts ends up: as the first entry of exerciseList once it
            // is added below.
            FillAsset(texts, "exerciseList[0].");
            tutorial.textLocalizedTutorial = ScriptableObject.CreateInstance<LocalizedTextGameplay_scrObj>();
            tutorial.textLocalizedTutorial.name = "textLocalizedTutorial";
            tutorial.textLocalizedTutorial.exerciseList.Add(texts);
            tutorial.panelsTuto = Enumerable.Range(1, 9).Select(i => Obj("Screen" + i, canvas)).ToArray();
            // Screen1 keeps its place. Screens 2 to 9 start at x 1280, on the opposite side from
            // RefOut at -1280.
            foreach (GameObject panel in tutorial.panelsTuto.Skip(1)) panel.transform.localPosition = new Vector3(1280, 0, 0);
            // One Image per screen, nine in all, while screensPor and screensEsp hold five sprites
            // each.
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
            // The dropdown is given one empty option, so its options list is not empty.
            texts.countryFirstOption.options.Add(new Dropdown.OptionData());

            GameObject recover = Obj("RecoverPass", canvas, false);
            On<RecoverPass>(recover);
            Label("PassText", recover);

            GameObject camera = Obj("CameraPhoto", canvas);
            // The photo panel is active but scaled to zero, so it draws at no size.
            camera.transform.localScale = Vector3.zero;
            On<Image>(camera);
            CameraPhoto photo = On<CameraPhoto>(camera);
            photo.localizationInfo = localizationInfo;
            photo.photoSprite = On<Image>(Obj("Photo", canvas));
            GameObject take = Obj("TakePictureButton", camera);
            // The take button sits 210 below the photo panel's centre. The retake button starts
            // inactive, and each button holds one of the photo's text fields.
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
            // Each screen builds its own localization asset; no asset is shared between scenes.
            LocalizationInfoSet_scrObj localizationInfo = LocalizationInfo();
            GameObject mainCamera = Obj("Main Camera");
            // Tagged MainCamera so that Camera.main finds it, as in the mini-game frame.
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
            // Five times, matching the five names in cities and the five in citiesPT.
            countdown.cityTimes = new double[5];
            countdown.cities = Strings("cities", 5);
            countdown.citiesPT = Strings("citiesPT", 5);
            countdown.city = Label("City", countdown.gameObject);
            countdown.noInternetWarning = Label("NoInternetWarning", countdown.gameObject, "", false);
            countdown.beforeRace = Obj("BeforeRace", countdown.gameObject);
            countdown.daysText = Label("Days", countdown.beforeRace);
            countdown.hoursText = Label("Hours", countdown.beforeRace);
            countdown.minutesText = Label("Minutes", countdown.beforeRace);
            countdown.secondsText = Label("Seconds", countdown.beforeRace);
            countdown.raceEnd = Label("RaceEnd", countdown.beforeRace, "raceEnd", false);
            countdown.duringRace = Obj("DuringRace", countdown.gameObject);
            // DuringRace is scaled to zero, while BeforeRace keeps its scale.
            countdown.duringRace.transform.localScale = Vector3.zero;
            countdown.raceDay = Label("RaceDay", countdown.duringRace, "", false);

            HomeAndLoginLocalizationInfo texts = On<HomeAndLoginLocalizationInfo>(Obj("HomeAndLogin", canvas));
            texts.localizationInfo = localizationInfo;
            // HomeAndLogin gets the countdown's own warning and race-day labels, not copies of
            // them.
            texts.noInternetWarning = countdown.noInternetWarning;
            texts.raceDay = countdown.raceDay;
            On<ExperienceLocalizationInfo>(Obj("Experience", canvas)).localizationInfo = localizationInfo;

            GameObject panel = Obj("Achievement", canvas);
            // The same -720 offset as MiniGame_2's achievement panel. Menu and panel are then
            // linked to each other.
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

            // The favourite button of each tip (whose last child is its button).
            var favoriteSound = (AudioSource)Placeholder(typeof(AudioSource), "FavoriteSound", canvas, null);
            GameObject tips = Obj("Tips", canvas);
            // Tips are numbered 1 to TipCount, and tipNumber takes that 1-based i.
            for (int i = 1; i <= TipCount; i++)
            {
                GameObject tip = Obj("Tip" + i, tips);
                TipInfo info = On<TipInfo>(tip);
                info.tipNumber = i;
                info.tipName = Label("TipName" + i, tip);
                info.tipDescription = Label("TipDescription" + i, tip);
                info.tipImage = On<Image>(Obj("TipImage" + i, tip));
                // Added after the name, description and image, so the favourite button is child 3,
                // the last one. Adding another child after it would break that order.
                On<Button>(Obj("TipFavorite" + i, tip));
                // FavoritesInfo goes on the tip object itself, not on its button.
                Favorites(tip, menu, favoriteSound);
            }

            On<DebugCity>(Label("DebugCity", canvas).gameObject);
        }

        /// <summary>
        /// Used by the main menu and by FavoriteButton: adds FavoritesInfo to target and sets its
        /// menu and its sound.
        /// </summary>
        static void Favorites(GameObject target, Menu menu, AudioSource sound)
        {
            FavoritesInfo favorites = On<FavoritesInfo>(target);
            favorites.menu = menu;
            favorites.favoriteSound = sound;
        }

        /// <summary>
        /// A favourite button away from MainMenu, in an exercise or a mini-game: FavoritesInfo with the favourite sound.
        /// FavoriteExersice and FavoriteGames use no Menu, so the link is a hidden one (HiddenMenu).
        /// </summary>
        static GameObject FavoriteButton(string name, GameObject parent)
        {
            GameObject button = Obj(name, parent);
            On<Button>(button);
            // Arguments are evaluated left to right, so the button's children are Menu first and
            // FavoriteSound second.
            Favorites(button, HiddenMenu(button), Sound("FavoriteSound", button));
            return button;
        }

        /// <summary>
        /// A Menu for a link that a scene without MainMenu's needs, on an inactive object so that it doesn't start, with the
        /// given achievement panel or a hidden one of its own (the filler would chain placeholders without end).
        /// </summary>
        static Menu HiddenMenu(GameObject parent, AchievementBehaviour panel = null)
        {
            GameObject link = Obj("Menu", parent, false);
            Menu menu = On<Menu>(link);
            // With no panel given, the AchievementBehaviour goes on the same inactive object. In
            // both cases the next line sets the back-link from panel to menu.
            menu.achievementPanel = panel ?? On<AchievementBehaviour>(link);
            menu.achievementPanel.menu = menu;
            return menu;
        }

        /// <summary>
        /// The profile: the player's names and country, a place for each favourite game, tip (19 at most) and exercise
        /// (47 at most) and for each achievement, the sound settings, and the parental gate before a share.
        /// </summary>
        static void ProfileScene(string server)
        {
            LocalizationInfoSet_scrObj localizationInfo = LocalizationInfo();
            GameObject canvas = Obj("Canvas");
            ProfileInfo profile = On<ProfileInfo>(Obj("Profile", canvas));
            profile.userName = Field("UserName", canvas);
            profile.parentName = Field("ParentName", canvas);
            profile.nationality = Label("Nationality", canvas);
            // Five country names.
            profile.countries = Strings("countries", 5).ToList();
            // One flag for each mini-game until the player's first favourite is saved.
            profile.favoriteGames = Enumerable.Repeat("0", 5).ToList();
            GameObject games = Obj("FavoriteGames", canvas);
            // Each slot's child 0 is its button and child 1 its image. Games and exercises keep
            // the button, while tips keep the image. There are five game slots, 19 tip slots and
            // 47 exercise slots, and the exercise images start inactive.
            profile.favoriteAvailableGames = Enumerable.Range(1, 5).Select(i => Slot("FavoriteGame" + i, games, true).GetChild(0).gameObject).ToList();
            GameObject tips = Obj("FavoriteTips", canvas);
            profile.favoriteAvailableTips = Enumerable.Range(1, 19).Select(i => Slot("FavoriteTip" + i, tips, true).GetChild(1).gameObject).ToList();
            GameObject exercises = Obj("FavoriteExercises", canvas);
            profile.favoriteAvailableExersices = Enumerable.Range(1, 47).Select(i => Slot("FavoriteExercise" + i, exercises, false).GetChild(0).gameObject).ToList();
            GameObject achievements = Obj("Achievements", canvas);
            // One name label per achievement; the array goes to the profile texts below.
            var achievementNames = new Text[PersistentData.achievements.Length];
            for (int i = 0; i < achievementNames.Length; i++)
            {
                GameObject slot = Obj("Achievement" + i, achievements);
                // Achievement buttons start non-interactable.
                On<Button>(slot).interactable = false;
                profile.availableAchievements.Add(On<Image>(Obj("AchievementImage" + i, slot)).gameObject);
                achievementNames[i] = Label("AchievementName" + i, slot);
            }
            profile.musicButton = On<Image>(Obj("MusicButton", canvas)).gameObject;
            profile.soundFXButton = On<Image>(Obj("SoundFXButton", canvas)).gameObject;
            var images = ScriptableObject.CreateInstance<ExerciseImageSet_scrObj>();
            images.name = "imagesSet";
            // Four arrays of ten empty sprite slots each, and one TipSet per tip (TipCount, which
            // is 20).
            images.exerciseImageSet = new ImageSetData { individualInside = new Sprite[10], dualInside = new Sprite[10], individualOutside = new Sprite[10], dualOutside = new Sprite[10] };
            images.tips = Enumerable.Range(0, TipCount).Select(i => new TipSet()).ToArray();
            FillAsset(images, "");
            profile.imagesSet = images;
            // The profile's achievement images come from the same localization asset.
            profile.achievementsImageSet = localizationInfo;
            ProfileLocalizationInfo texts = On<ProfileLocalizationInfo>(Obj("ProfileTexts", canvas));
            texts.localizationInfo = localizationInfo;
            texts.achievementsNames = achievementNames;

            // The shares: Facebook behind the parental gate (hidden until a share button shows it), Twitter, and the screenshot.
            ShareGate(server, canvas, 3);
            GameObject screenshot = Obj("ShareScreenshot", canvas);
            On<Button>(screenshot);
            On<ShareScreenshot>(screenshot).message = "message";
        }

        /// <summary>
        /// The Facebook share (its texts and pictures in both languages) behind the parental gate, hidden until a
        /// button shows it; the right answer posts the share of the given type (ShareScript.ShareOnFb).
        /// </summary>
        static ParentControl ShareGate(string server, GameObject canvas, int shareType)
        {
            // Each of the four text lists holds two entries, matching the two pictures that
            // Pictures makes.
            ShareScript share = On<ShareScript>(Obj("ShareScript", canvas));
            share.localizationCollaborative = Strings("localizationCollaborative", 2);
            share.localizationTips = Strings("localizationTips", 2);
            share.localizationAchivement = Strings("localizationAchivement", 2);
            share.localizationDescription = Strings("localizationDescription", 2);
            share.urlCollaborative = Pictures(server, "urlCollaborative");
            share.urlTips = Pictures(server, "urlTips");
            share.urlAchivement = Pictures(server, "urlAchivement");
            // The gate object starts inactive, and its Animator also serves as animParent.
            GameObject gate = Obj("ParentControl", canvas, false);
            ParentControl control = On<ParentControl>(gate);
            control.shareFB = share;
            control.shareType = shareType;
            control.numberList = new[] { 0, 5 };
            control.animParent = On<Animator>(gate);
            control.localizationTitle = Strings("localizationTitle", 2);
            control.localizationError = Strings("localizationError", 2);
            control.localizationbtn = Strings("localizationbtn", 2);
            control.textTitle = Label("Title", gate);
            control.operation = Label("Operation", gate);
            control.enterResult = Field("EnterResult", gate);
            // result is the input field's own text label, not a new one.
            control.result = control.enterResult.textComponent;
            // The error panel starts inactive, with its text inside it.
            control.errorResult = Obj("ErrorResult", gate, false);
            control.textError = Label("ErrorText", control.errorResult);
            control.textbuttonNext = Label("NextText", On<Button>(Obj("Next", gate)).gameObject);
            return control;
        }

        /// <summary>A share's picture in each language, on the game's server.</summary>
        static string[] Pictures(string server, string name)
        {
            // Plain concatenation adds no separator, so server is expected to end with a slash.
            // Worked example: for "urlTips" the two entries are server + "images/urlTips_0.png"
            // and server + "images/urlTips_1.png".
            return Enumerable.Range(0, 2).Select(i => server + "images/" + name + "_" + i + ".png").ToArray();
        }

        static InputField Field(string name, GameObject parent)
        {
            InputField field = On<InputField>(Obj(name, parent));
            // The child label is named after the field plus "Text".
            field.textComponent = Label(name + "Text", field.gameObject);
            return field;
        }

        /// <summary>A favourite's place on the profile: child 0 its button (off until a favourite fills it), child 1 its image.</summary>
        static Transform Slot(string name, GameObject parent, bool imageShown)
        {
            GameObject slot = Obj(name, parent);
            // The creation order fixes the indexes the profile relies on: the button is child 0
            // and the image child 1. imageShown decides whether the image object starts active.
            On<Button>(Obj(name + "Button", slot)).interactable = false;
            On<Image>(Obj(name + "Image", slot, imageShown));
            return slot.transform;
        }
    }
}
