/*
 * Fills the profile screen from saved preferences and shared static state. A coroutine started in
 * Start waits briefly, then sets the nationality label and the saved names. It decodes the
 * underscore-separated favourite tips, games, exercises and achievements strings from PlayerPrefs
 * and, for each entry, enables the matching button and swaps in its sprite from the image sets.
 * Tips, exercises and achievements loop over the decoded entries and use the same position to pick
 * a UI slot, while games loop over the UI slots and use that position to pick a decoded flag.
 * Finally it places the music and effects toggle knobs by whether each volume is zero.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;

public class ProfileInfo : MonoBehaviour
{

	public InputField userName;
	public InputField parentName;
	public Text nationality;
	public List<string> countries;

	public List<string> favoriteTips;
	public List<string> favoriteGames;
	public List<string> favoriteExersices;
	public List<string> achievementes;

	public List<GameObject> availableAchievements;
	public List<GameObject> favoriteAvailableTips;
	public List<GameObject> favoriteAvailableGames;
	public List<GameObject> favoriteAvailableExersices;

	public GameObject musicButton;
	public GameObject soundFXButton;
	public Sprite onSoundFXButton;
	public Sprite offSoundFXButton;

	public ExerciseImageSet_scrObj imagesSet;
	public LocalizationInfoSet_scrObj achievementsImageSet;

	void Start()
	{
		StartCoroutine(ProfileCheck());
	}
	
	IEnumerator ProfileCheck()
	{
		// Everything below runs 0.1 seconds after Start, so it reads PersistentData and
		// PlayerPrefs as they stand after that delay, not as they were at Start.
		yield return new WaitForSeconds(0.1f);
		// PersistentData.city must be a valid index into countries, or this throws before any
		// other field is filled.
		nationality.text = countries[PersistentData.city];

		// GetString returns an empty string for a missing key, so a non-zero length means a name
		// was saved.
		if( PlayerPrefs.GetString("UserName").Length > 0 )
		{
			userName.text = PlayerPrefs.GetString("UserName");
		}
		if( PlayerPrefs.GetString("ParentName").Length > 0 )
		{
			parentName.text = PlayerPrefs.GetString("ParentName");
		}

		if(PlayerPrefs.GetString("FavoriteTips") != string.Empty)
		{
			// Each tip id is followed by an underscore, so "3_7_" splits into "3", "7" and an
			// empty string; the next line drops that trailing empty entry.
			favoriteTips = new List<string>( PlayerPrefs.GetString("FavoriteTips").Split(new char[] {'_'}) );
			favoriteTips.RemoveAt(favoriteTips.Count - 1);
		}
		if(PlayerPrefs.GetString("FavoriteGames") != string.Empty)
		{
			// Game entries are per-game flags with no trailing separator, so nothing is removed;
			// for example, "1_0_1_0_0" enables games 0 and 2.
			favoriteGames = new List<string>( PlayerPrefs.GetString("FavoriteGames").Split(new char[] {'_'}) );
		}
		if(PlayerPrefs.GetString("FavoriteExersices") != string.Empty)
		{
			// Exercise codes also end with an underscore, so the trailing empty entry is removed,
			// as with tips.
			favoriteExersices = new List<string>( PlayerPrefs.GetString("FavoriteExersices").Split(new char[] {'_'}) );
			favoriteExersices.RemoveAt(favoriteExersices.Count - 1);
		}
		if(PlayerPrefs.GetString("Achievements") != string.Empty)
		{
			// Achievement entries are per-slot flags like the game ones, with no trailing entry
			// removed.
			achievementes = new List<string>( PlayerPrefs.GetString("Achievements").Split(new char[] {'_'}) );
		}

		for(int i = 0; i < favoriteTips.Count; i++)
		{
			// The index is taken from the raw preference string, not from favoriteTips, and tip
			// ids are 1-based; for example, "3_" selects imagesSet.tips[2]. The button on child 0
			// of the slot's parent is then enabled.
			favoriteAvailableTips[i].GetComponent<Image>().sprite = imagesSet.tips[int.Parse(PlayerPrefs.GetString("FavoriteTips").Split(new char[] {'_'})[i])-1].tipImage;
			favoriteAvailableTips[i].GetComponent<Image>().SetNativeSize();
			favoriteAvailableTips[i].transform.parent.GetChild(0).GetComponent<Button>().interactable = true;
		}

		// Bounded by the UI slot count, so the saved FavoriteGames string needs at least one flag
		// per slot; a flag of 1 enables the slot and shows imagesSet.miniGames at the same index.
		for(int i = 0; i < favoriteAvailableGames.Count; i++)
		{
			if(int.Parse(favoriteGames[i]) == 1)
			{
				favoriteAvailableGames[i].GetComponent<Button>().interactable = true;
				favoriteAvailableGames[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = imagesSet.miniGames[i];
				favoriteAvailableGames[i].transform.parent.GetChild(1).GetComponent<Image>().SetNativeSize();
			}	
		}

		for(int i = 0; i < favoriteExersices.Count; i++)
		{
			// Every saved exercise enables its slot and shows the sibling image, even if the code
			// matches none of the cases below and the sprite is left unchanged.
			favoriteAvailableExersices[i].GetComponent<Button>().interactable = true;
			favoriteAvailableExersices[i].transform.parent.GetChild(1).gameObject.SetActive(true);

			if(favoriteExersices[i].Length > 3)
			{
				if(favoriteExersices[i][2] == 'I' && favoriteExersices[i][3] == 'I')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.individualInside[int.Parse( string.Empty + favoriteExersices[i][0] + favoriteExersices[i][1]) - 1];
				}
				else if(favoriteExersices[i][2] == 'I' && favoriteExersices[i][3] == 'O')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.individualOutside[int.Parse( string.Empty + favoriteExersices[i][0] + favoriteExersices[i][1]) - 1];
				}
				else if(favoriteExersices[i][2] == 'D' && favoriteExersices[i][3] == 'I')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.dualInside[int.Parse( string.Empty + favoriteExersices[i][0] + favoriteExersices[i][1]) - 1];
				}
				else if(favoriteExersices[i][2] == 'D' && favoriteExersices[i][3] == 'O')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.dualOutside[int.Parse( string.Empty + favoriteExersices[i][0] + favoriteExersices[i][1]) - 1];
				}
			}
			else
			{
				// In short codes, a number is followed by two letters for exercises; for example,
				// "3II" shows individualInside[2]. Codes with C or E are warm-ups and stretches,
				// so "4C" shows warmUps[3]. A C or E in the second position fails the first test
				// of each earlier check, so a two-character code never reads a third character.
				if(favoriteExersices[i][1] == 'I' && favoriteExersices[i][2] == 'I')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.individualInside[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
				else if(favoriteExersices[i][1] == 'I' && favoriteExersices[i][2] == 'O')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.individualOutside[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
				else if(favoriteExersices[i][1] == 'D' && favoriteExersices[i][2] == 'I')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.dualInside[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
				else if(favoriteExersices[i][1] == 'D' && favoriteExersices[i][2] == 'O')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.exerciseImageSet.dualOutside[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
				else if(favoriteExersices[i][1] == 'C')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.warmUps[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
				else if(favoriteExersices[i][1] == 'E')
				{
					favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().sprite = 
						imagesSet.stretches[int.Parse( string.Empty + favoriteExersices[i][0]) - 1];
				}
			}
			
			favoriteAvailableExersices[i].transform.parent.GetChild(1).GetComponent<Image>().SetNativeSize();
		}

		for(int i = 0; i < achievementes.Count; i++)
		{
			// Only entries equal to 1 unlock a slot; the button on the image's parent is enabled
			// and the image is replaced.
			if(int.Parse(achievementes[i]) == 1)
			{
				availableAchievements[i].transform.parent.GetComponent<Button>().interactable = true;
				// The i < 30 test comes first, so the 30-entry sponsored array is never read out
				// of range; later slots always use the default image from achievementsImageSet.
				if(i < 30 && PersistentData.sponsoredAchievementImage[i] != null)
				{
					availableAchievements[i].GetComponent<Image>().sprite = PersistentData.sponsoredAchievementImage[i];
				}
				else
				{
					availableAchievements[i].GetComponent<Image>().sprite = achievementsImageSet.achievementInfo[i].achievementImage;
				}
			}
		}
		// A volume of exactly 0 puts the knob at x = 18 with the on sprite, and any other value
		// puts it at x = -18 with the off sprite; the effects toggle below follows the same rule.
		if(PersistentData.musicVolume == 0)
		{
			musicButton.transform.localPosition = new Vector3( 18f, 0f, 0f);
			musicButton.GetComponent<Image>().sprite = onSoundFXButton;
		}
		else
		{
			musicButton.transform.localPosition = new Vector3( -18f, 0f, 0f);
			musicButton.GetComponent<Image>().sprite = offSoundFXButton;
		}
		if(PersistentData.soundFXVolume == 0)
		{
			soundFXButton.transform.localPosition = new Vector3( 18f, 0f, 0f);
			soundFXButton.GetComponent<Image>().sprite = onSoundFXButton;
		}
		else
		{
			soundFXButton.transform.localPosition = new Vector3( -18f, 0f, 0f);
			soundFXButton.GetComponent<Image>().sprite = offSoundFXButton;
		}
	}

	public void RefreshProfile()
	{

	}
}
