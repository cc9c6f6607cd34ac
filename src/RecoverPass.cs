/*
 * Shows the recovery panel with the saved password masked: the first two characters stay visible
 * and every later one becomes an asterisk, so "abcdef" shows as "ab****".
 */
using UnityEngine;
using UnityEngine.UI;

public class RecoverPass : MonoBehaviour
{

	public void RecoverPassButton(Text passText)
	{
		// The text is cleared first because the loop appends to it one character at a time.
		passText.text = string.Empty;
		gameObject.SetActive(true);

		if(PlayerPrefs.GetString("Pass").Length != 0)
		{
			string str = PlayerPrefs.GetString("Pass");
			
			for(int i = 0; i < str.Length; i++)
			{
				if(i <= 1)
				{
					passText.text = passText.text + str[i];
				}
				else
				{
					passText.text = passText.text  + "*";
				}

			}	
		}
		else
		{
			// Language 0 gets the Spanish message and any other value gets the Portuguese one.
			if(PersistentData.languange == 0)
			{
				passText.text = "NO HAY USUARIO REGISTRADO";
			}
			else
			{
				passText.text = "NENHUM USUÁRIO REGISTRADO";
			}
		}
	}

	public void CloserRecoverScreen()
	{
		gameObject.SetActive(false);
	}
}
