/*
 * Sets the profile screen's static labels to the current language by using
 * PersistentData.languange as the index into each string array of the localization asset. Numbered
 * tip and exercise labels are built from a shared prefix. Achievement names are taken from each
 * achievement entry, and the long race info paragraphs come from one of two Inspector-filled
 * arrays. All of this runs once in Start, so a later language change only shows once the component
 * starts again.
 */
using UnityEngine;
using UnityEngine.UI;

public class ProfileLocalizationInfo : MonoBehaviour 
{
	public LocalizationInfoSet_scrObj localizationInfo;

	public Text sounds;
	public Text effects;
	public Text closeSession;

	public Text achievements;
	public Text calibration;
	public Text theRun;
	public Text games;
	public Text tips;
	public Text exercises;
	public Text miniGame_1;
	public Text miniGame_2;
	public Text miniGame_3;
	public Text miniGame_4;
	public Text miniGame_5;
	public Text progressionReset;
	public Text favoritesReset;
	public Text agree;
	public Text agreeProgression;
	public Text soonMexico;

	/// <summary>
	/// Parallel race info paragraphs, one array per language; each needs at least as many entries
	/// as textCarrerInfo has labels.
	/// </summary>
	[TextArea(2, 20)]
	public string[] textSpanishRaceInfo;

	[TextArea(2, 20)]
	public string[] textPortugueseRaceInfo;

	public Text[] textCarrerInfo;

	public Text[] tipNames;
	public Text[] exerciseNames;
	public Text[] achievementsNames;
	public Text[] cities;
	public Text trophies;
	public Text raceInfo;
	public Text colombia;

	void Start () 
	{
		// A single counter is reused by every loop below; each loop resets it to 0.
		int cnt = 0;

		// Every array in profileInfo must have an entry at the current language index, or Start
		// stops at the first short array and the labels after it keep their previous text.
		sounds.text = localizationInfo.profileInfo.sounds[PersistentData.languange];
		effects.text = localizationInfo.profileInfo.effects[PersistentData.languange];
		closeSession.text = localizationInfo.profileInfo.closeSession[PersistentData.languange];

		achievements.text = localizationInfo.profileInfo.achievements[PersistentData.languange];
		calibration.text = localizationInfo.profileInfo.calibration[PersistentData.languange];
		theRun.text = localizationInfo.profileInfo.theRun[PersistentData.languange];
		games.text = localizationInfo.profileInfo.games[PersistentData.languange];
		tips.text = localizationInfo.profileInfo.tips[PersistentData.languange];
		exercises.text = localizationInfo.profileInfo.exercises[PersistentData.languange];
		miniGame_1.text = localizationInfo.profileInfo.miniGame_1[PersistentData.languange];
		miniGame_2.text = localizationInfo.profileInfo.miniGame_2[PersistentData.languange];
		miniGame_3.text = localizationInfo.profileInfo.miniGame_3[PersistentData.languange];
		miniGame_4.text = localizationInfo.profileInfo.miniGame_4[PersistentData.languange];
		miniGame_5.text = localizationInfo.profileInfo.miniGame_5[PersistentData.languange];
		// Both reset labels read the progressionReset entry, and both agree labels read the agree
		// entry.
		favoritesReset.text = localizationInfo.profileInfo.progressionReset[PersistentData.languange];
		progressionReset.text = localizationInfo.profileInfo.progressionReset[PersistentData.languange];
		agree.text = localizationInfo.profileInfo.agree[PersistentData.languange];
		agreeProgression.text = localizationInfo.profileInfo.agree[PersistentData.languange];

		trophies.text = localizationInfo.profileInfo.trophies[PersistentData.languange];
		raceInfo.text = localizationInfo.profileInfo.raceInfo[PersistentData.languange];
		colombia.text = localizationInfo.profileInfo.colombia[PersistentData.languange];
	

		for( cnt = 0; cnt < tipNames.Length; cnt++ )
		{
			// The number is 1-based, so the first label shows the tip prefix followed by 1.
			tipNames[cnt].text = localizationInfo.profileInfo.tipName[PersistentData.languange] + (cnt+1);
		}

		for( cnt = 0; cnt < exerciseNames.Length; cnt++ )
		{
			exerciseNames[cnt].text = localizationInfo.profileInfo.exerciseName[PersistentData.languange] + (cnt+1);
		}

		for( cnt = 0; cnt < achievementsNames.Length; cnt++ )
		{
			// Achievement names are matched by position, so achievementInfo needs at least as many
			// entries as there are name labels.
			achievementsNames[cnt].text = localizationInfo.achievementInfo[cnt].achievementName[PersistentData.languange];
		}

		for( cnt = 0; cnt < achievementsNames.Length; cnt++ )
		{
			achievementsNames[cnt].text = localizationInfo.achievementInfo[cnt].achievementName[PersistentData.languange];
		}
	
		// Only language 1 uses the Portuguese paragraphs; 0 and any other value use the Spanish
		// ones.
		if(PersistentData.languange == 1)
		{
			for( cnt = 0; cnt < textCarrerInfo.Length; cnt++ )
			{
				textCarrerInfo[cnt].text = textPortugueseRaceInfo[cnt];
			}
		}
		else
		{
			for( cnt = 0; cnt < textCarrerInfo.Length; cnt++ )
			{
				textCarrerInfo[cnt].text = textSpanishRaceInfo[cnt];
			}
		}
	}
}
