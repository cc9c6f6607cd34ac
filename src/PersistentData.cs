/*
 * Static fields hold state shared across scenes and scripts: the chosen language and city,
 * exercise counters and done-lists, achievement progress, audio volumes, sponsored achievement
 * content, and collaborative-game and registration flags. These values are static, so they outlive
 * any single scene without the component persisting. The one exception is the effects mixer group,
 * which comes from an Inspector field and is copied into static storage when an instance wakes.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Audio;

public class PersistentData : MonoBehaviour
{

	/// <summary>
	/// Index into every per-language array; RecoverPass shows Spanish text for 0 and Portuguese for
	/// other values, and ProfileLocalizationInfo picks Portuguese race info only for 1.
	/// </summary>
	public static int languange;
	public static int [] individualInside = new int[10];
	public static int [] individualOutside = new int[10];
	public static int [] dualInside = new int[10];
	public static int [] dualOutside = new int[10];
	public static int exerciseNum = 0;
	public static bool isIndividual = false;
	public static bool isOutside = false;
	public static string warmStretch = string.Empty;
	/// <summary>
	/// Index 0 to 4 into the city name arrays and race time table; TimeCountdown.SetDate loads it
	/// from the Nationality preference.
	/// </summary>
	public static int city;
	public static float soundFXVolume = 0f;
	public static float musicVolume = 0f;
	public static int[] achievements = new int[34];
	public static int[] achievementsRequirements =  new int[34];
	public static bool hasFinish = false;
	public static bool loadedFromProfile = false;
	public static List<int> outsideAchievementsList = new List<int>(0);
	public static List<int> stretchingsDone = new List<int>(0);
	public static List<int> warmUpsDone = new List<int>(0);
	public static List<int> exercisesDone = new List<int>(0);
	public static bool isRunningDay;
	public static string finishDateColl = "0000/00/00";
	public static bool experienceBegin = false;
	public static bool hasSwitchedExercise = false;
	/// <summary>
	/// ProfileInfo uses a non-null entry here instead of the default achievement image, only for
	/// the first 30 achievement slots.
	/// </summary>
	public static Sprite[] sponsoredAchievementImage = new Sprite[30];
	public static string[] sponsoredAchievementTitle = new string[30];
	public static string[] sponsoredAchievementDescription = new string[30];
	public static int scoreObjectiveColl;
	public static int scoreAcumColl;
	public static AudioMixerGroup effectsGroup;
	public static bool isCollaborativeGameAvailable;
	public static string collaborativeGameName;
	public static bool deviceRegistred;
	public static bool collaborativeChecked;
	public static bool sponsorsChecked;

	[SerializeField] AudioMixerGroup valueForEffectsGroup;
	
	/// <summary>
	/// Copies the Inspector value into the static field so code without a reference to this
	/// component can route sounds through the effects group; it stays null until some instance has
	/// woken.
	/// </summary>
	private void Awake()
	{
		effectsGroup = valueForEffectsGroup;
	}
}
