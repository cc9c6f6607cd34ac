/*
 * Scores collisions between a character and falling objects. GoodFood adds 10 points; any other
 * tag subtracts 10 and blinks the character. The touched object is destroyed either way.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AthleteHitInfo : MonoBehaviour 
{
	public AthleteGameInfo_manager AGI;
	public AudioSource hitAudio;
	public AudioClip goodHit, badHit;

	void OnTriggerEnter2D(Collider2D other) 
	{
		if (other.tag == "GoodFood") 
		{
			hitAudio.clip = goodHit;
			hitAudio.Play();
			AGI.points += 10;
			AGI.pointsText.text = AGI.points + AGI.pointsString;
			Destroy(other.gameObject);
		}else 
		{
			StartCoroutine(BlinkingChar());
			hitAudio.clip = badHit;
			hitAudio.Play();
			AGI.points -= 10;
			AGI.pointsText.text = AGI.points + AGI.pointsString;

			// Points are clamped at zero: at 0, a bad hit briefly gives −10, then both the value
			// and the text reset to 0.
			if (AGI.points < 0) {
				AGI.points = 0;
				AGI.pointsText.text = 0 + AGI.pointsString;
			}

			Destroy(other.gameObject);
		}
	}

	/// <summary>
	/// Toggles the sprite's alpha every 0.25 s, going invisible four times and ending fully visible
	/// after 2 s.
	/// </summary>
	IEnumerator BlinkingChar() 
	{			
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 0);
		yield return new WaitForSeconds(0.25f);
		GetComponent<SpriteRenderer>().color = new Color(1, 1, 1, 1);
	}
}
