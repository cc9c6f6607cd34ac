using UnityEngine;
using Api;

/// <summary>
/// Localization scriptable object
/// </summary>
[CreateAssetMenu(fileName = "NewExerciseImage", menuName = "GameSetup/LocalizationInfo", order = 1)]
public class LocalizationInfoSet_scrObj : ScriptableObject
{
    /// <summary>
    /// One asset holds every screen's texts. Each string array is indexed by language, so all
    /// arrays need an entry for every language.
    /// </summary>
    public HomeAndLoginInfo homeAndLoginInfo = new HomeAndLoginInfo();
    public ProfileLocalization profileInfo = new ProfileLocalization();
    public ExperienceLocalization experienceInfo = new ExperienceLocalization();
    public MiniGameInfo_1 miniGameInfo_1 = new MiniGameInfo_1();
    public MiniGameInfo_2 miniGameInfo_2 = new MiniGameInfo_2();
    public MiniGameInfo_3 miniGameInfo_3 = new MiniGameInfo_3();
    public MiniGameInfo_4 miniGameInfo_4 = new MiniGameInfo_4();
    public MiniGameInfo_5 miniGameInfo_5 = new MiniGameInfo_5();
    /// <summary>
    /// Starts empty; entries are added in the inspector.
    /// </summary>
    public AchievementInfo[] achievementInfo = new AchievementInfo[0];

}

[System.Serializable]
public class HomeAndLoginInfo
{
    /// <summary>
    /// Indexed by PersistentData.languange; the same index must give the same language in every
    /// array below.
    /// </summary>
    public string[] sessionStart; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registry; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] alreadyUser; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] newUser; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_3; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_4; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_5; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_6; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_7; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_8; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] registrySign_9; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] signUpWarning_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] signUpWarning_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] uploadPhoto; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    /// <summary>
    /// Shared by both player age fields; the screen adds the player number.
    /// </summary>
    public string[] playerAge; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] pass; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] passConfirm; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    /// <summary>
    /// Used for the country label and also the first dropdown option.
    /// </summary>
    public string[] country; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    /// <summary>
    /// Used for both player name fields and the sign-in name field.
    /// </summary>
    public string[] playerName; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] email; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] emailConfirm; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] rememberPass; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] recoverPass; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] days; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] comeOn; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    /// <summary>
    /// TextArea only changes the inspector editor so longer, multi-line text is easier to type; it
    /// does not change the data.
    /// </summary>
    [TextArea(2, 20)]
    public string[] letsRun; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] takePicture; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] tryAgainPicture; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] noInternetWarning; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] raceDay; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] duringRace; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] playTogether; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] warning_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] warning_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] warning_3; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] warning_4; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] warning_5; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
}

[System.Serializable]
public class ProfileLocalization
{
    /// <summary>
    /// Same rule: one entry per language, in the same language order as every other array.
    /// </summary>
    public string[] sounds; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] effects; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] closeSession; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] achievements; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] forParents; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] calibration; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] theRun; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] games; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] tips; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] exercises; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] miniGame_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] miniGame_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] miniGame_3; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] miniGame_4; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] miniGame_5; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] progressionReset; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] agree; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    /// <summary>
    /// These last fields also hold one entry per language.
    /// </summary>
    public string[] tipName;
    public string[] exerciseName;
    public string[] cities;
    public string[] trophies;
    [TextArea(2, 20)]
    public string[] raceInfo;
    public string[] colombia;
}

[System.Serializable]
public class ExperienceLocalization
{
    /// <summary>
    /// Read on the home screen for the "where are you" text as well.
    /// </summary>
    [TextArea(2, 20)]
    public string[] whereAreYou; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] inside; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] outside; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] leftSign; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] rightSign; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    [TextArea(2, 20)]
    public string[] howDoYouFeel; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] good; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    

}

/// <summary>
/// The tutorial, points and score texts for this mini game.
/// </summary>
[System.Serializable]
public class MiniGameInfo_1 // ROCK PAPER SCISSORS || PIEDRA PAPEL TIJERA
{
    public string[] tutorial_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] tutorial_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] points; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] scores; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
}

[System.Serializable]
public class MiniGameInfo_2 // LIGHTS AND COLORS || LUCES Y COLORES
{
    public string[] tutorial; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] info_1; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
    public string[] info_2; // String array so I can "track" the language within a magazine without using sickening if-else's or switch case
}

/// <summary>
/// Uses the same fields as MiniGameInfo_2; it adds none of its own.
/// </summary>
[System.Serializable]
public class MiniGameInfo_3 : MiniGameInfo_2 // FALLING FRUITES || FRUTAS CAYENDO
{
    
}

/// <summary>
/// Uses the same fields as MiniGameInfo_1.
/// </summary>
[System.Serializable]
public class MiniGameInfo_4 : MiniGameInfo_1 // MATCHING CARDS || PAREJAS DE CARTAS
{

}

/// <summary>
/// Uses the same fields as MiniGameInfo_2.
/// </summary>
[System.Serializable]
public class MiniGameInfo_5 : MiniGameInfo_2 // SIMON SAYS || SARTA
{
   
}

/// <summary>
/// One achievement's name and description per language, plus its image.
/// </summary>
[System.Serializable]
public class AchievementInfo
{
    public string[] achievementName;
    public string[] achievementDescription;
    public Sprite achievementImage;
}
