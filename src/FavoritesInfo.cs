/*
 * Records favorites in PlayerPrefs when a favorite button is pressed. Games are kept as five
 * "_"-joined flags, and tips and exercises as lists whose entries each end in "_". Each handler
 * plays favoriteSound, rewrites the stored string and disables a button. The tip and exercise
 * handlers also raise the shared achievement counters 12 and 18, but only the tip handler asks the
 * menu to re-check achievements.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

public class FavoritesInfo : MonoBehaviour
{
    public Menu menu;

    public AudioSource favoriteSound;

	// Use this for initialization
	void Start ()
	{
	    if (PersistentData.loadedFromProfile)
	    {
	        gameObject.SetActive(false);
	    }
	}

    public void FavoriteGames(string gameNumber)
    {
        favoriteSound.Play();

        if (PlayerPrefs.GetString("FavoriteGames") == string.Empty)
        {
            //No hay favoritos
            PlayerPrefs.SetString("FavoriteGames", "0_0_0_0_0");
        }


        int[] gamesArray = new int[5];
        string gamesArrayInString = string.Empty; 

        // Each part of the stored string becomes one flag. Fewer than five parts, or a part that
        // is not a number, throws here.
        for (int i = 0; i < 5; i++)
        {
            //Convierte los valores del string en el array de int
            gamesArray[i] = int.Parse(PlayerPrefs.GetString("FavoriteGames").Split('_')[i]);
        }

        //Activa que el juego es favorito
        gamesArray[int.Parse(gameNumber)] = 1;


        //Convierte el int[] a string
        for (int i = 0; i < 5; i++)
        {
            // Joins the flags back with "_" only between them. For example, gameNumber "2" on
            // "0_0_0_0_0" gives "0_0_1_0_0". A gameNumber outside 0..4 throws before this point.
            if (i < 4)
            {
                gamesArrayInString += gamesArray[i] + "_";
            }
            else
            {
                gamesArrayInString += gamesArray[i];
            }
            
        }

        //Guarda la informacion
        PlayerPrefs.SetString("FavoriteGames", gamesArrayInString);

        //Desactiva el boton porque ya es favorito
        GetComponent<Button>().interactable = false;

    }

    public void FavoriteTip(string tipNumber)
    {
        string favoritesString = string.Empty;

        //Logro 12 y 18 (Facilito y Facilote)
        PersistentData.achievementsRequirements[12]++;
        PersistentData.achievementsRequirements[18]++;
        menu.AchievementsValidations();

        favoriteSound.Play();

        // The argument is replaced by the number on this object's TipInfo, so the button's string
        // parameter does not choose the tip.
        tipNumber = GetComponent<TipInfo>().tipNumber + string.Empty;
        //Pasa los elementos alamacenados en el string a una lista

        favoritesString = PlayerPrefs.GetString("FavoriteTips");

        List<string> list = new List<string>(favoritesString.Split('_'));

        if (!list.Contains(tipNumber))
        {
            tipNumber = tipNumber + "_";
            // With n tips stored, Split yields n+1 parts because of the trailing "_". Appending is
            // allowed only while n is 18 or less, which caps the list at 19 tips. Past the cap the
            // string is saved unchanged.
            if (favoritesString.Split('_').Length < 20)
            {
                favoritesString = favoritesString + tipNumber;
            }

            //Guarda el nuevo string
            PlayerPrefs.SetString("FavoriteTips", favoritesString);
        }

        print(PlayerPrefs.GetString("FavoriteTips"));

        //Desactiva el boton
        transform.GetChild(transform.childCount - 1).GetComponent<Button>().interactable = false;

        
            
    }

    public void FavoriteExersice()
    {
        string favoritesString = string.Empty;

        string exerciseRef;

        List<string> list;
                
        //Logro 12 y 18 (Facilito y Facilote)
        PersistentData.achievementsRequirements[12]++;
        PersistentData.achievementsRequirements[18]++;
        
        favoriteSound.Play();
        favoritesString = PlayerPrefs.GetString("FavoriteExersices");

        exerciseRef = (PersistentData.exerciseNum+1) + string.Empty;

        if(PersistentData.isIndividual)
        {
            exerciseRef += "I";
        }
        else
        {
            exerciseRef += "D";
        }

        if(PersistentData.isOutside)
        {
            exerciseRef += "O";
        }
        else
        {
            exerciseRef += "I";
        }

        // A non-empty warmStretch replaces the reference with the 0-based exerciseNum followed by
        // warmStretch.
        if(PersistentData.warmStretch != string.Empty)
        {
            exerciseRef = PersistentData.exerciseNum +PersistentData.warmStretch;
        }

        list = new List<string>(favoritesString.Split('_'));

        if(!list.Contains(exerciseRef))
        {
            exerciseRef = exerciseRef + "_";
            // This uses the same n+1 count as the tips, so at most 47 exercises are kept.
            if (list.Count < 48)
            {
                favoritesString = favoritesString + exerciseRef;
            }
            //Guarda la informacion
            PlayerPrefs.SetString("FavoriteExersices", favoritesString);
        }
        
        //Desactiva el boton porque ya es favorito
        GetComponent<Button>().interactable = false;

        PersistentData.warmStretch = string.Empty;
    }
	
}
