/*
 * Counts down to the race start for the selected city and switches the display when the race
 * starts and after it ends. Start sends a web request only to test connectivity, and SetDate
 * computes seconds to a fixed start time for each of five city indices. Update subtracts frame
 * time from the remaining seconds and shows days, hours, minutes and seconds. At zero it shows the
 * race-day view once, and at a day past the start it shows the ended state. SetNewTime reselects
 * the precomputed time when the city changes.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using UnityEngine.UI;
using System;

public class TimeCountdown : MonoBehaviour
{

	public double timeBeforeRace;
	public Text daysText, hoursText, minutesText, secondsText;
	public Text city;
	public Text noInternetWarning;
	public Text raceDay;
	public Text raceEnd;
	public GameObject beforeRace;
	public GameObject duringRace;
	public DateTime currentDate;
	public DateTime finalDate;
	public string url = "https://www.google.com.co/";
	public string[] cities;
	public string[] citiesPT;
	public double[] cityTimes;
	public bool isRunningDay;

	void Start ()
	{
		// The response body is never read; only a request error matters, and it hides the timer
		// and shows the no-internet warning.
		var www = new WWW (url);
		StartCoroutine(WaitForRequest(www));
		SetDate() ;
	}

	private void SetDate()
	{
		PersistentData.city = PlayerPrefs.GetInt("Nationality");
	
		// Times are computed from the device's local clock, so changing the device time shifts the
		// countdown.
		currentDate = DateTime.Now;
		finalDate = new DateTime(2016, 10, 30, 8, 30, 0);
		TimeSpan dateInterval = finalDate - currentDate;
		// The cityTimes array must hold at least five entries, one per city index.
		cityTimes[0] = dateInterval.TotalSeconds;

		finalDate = new DateTime(2016, 9, 9, 8, 30, 0);
		dateInterval = finalDate - currentDate;
		cityTimes[1] = dateInterval.TotalSeconds;

		finalDate = new DateTime(2016, 11, 20, 8, 30, 0);
		dateInterval = finalDate - currentDate;
		cityTimes[2] = dateInterval.TotalSeconds;

		finalDate = new DateTime(2016, 10, 30, 8, 30, 0);
		dateInterval = finalDate - currentDate;
		cityTimes[3] = dateInterval.TotalSeconds;

		finalDate = new DateTime(2016, 9, 25, 8, 30, 0);
		dateInterval = finalDate - currentDate;
		cityTimes[4] = dateInterval.TotalSeconds;

		timeBeforeRace = cityTimes[PersistentData.city];

		// The label may be absent in this method, though SetNewTime writes to it without a null
		// check.
		if(city != null)
		{
			if(PersistentData.languange == 0)
			{
				city.text = cities[PersistentData.city];
			}else
			{
				city.text = citiesPT[PersistentData.city];
			}
		}
	}

	IEnumerator WaitForRequest(WWW www)
	{
		// wait until the download is done
		yield return www;
		
		// check for errors
		if(www.error == null)
		{
		}
		else {
			TurnOnOffTimer(false);
			noInternetWarning.gameObject.SetActive(true);
		}
	}

	private void TurnOnOffTimer(bool state)
	{
		daysText.gameObject.SetActive(state);
		hoursText.gameObject.SetActive(state);
		minutesText.gameObject.SetActive(state);
		secondsText.gameObject.SetActive(state);
	}

	public void SetNewTime()
	{
		timeBeforeRace = cityTimes[PersistentData.city];
		if(PersistentData.languange == 0)
		{
			city.text = cities[PersistentData.city];
		}
		else
		{
			city.text = citiesPT[PersistentData.city];
		}
		
	}
	
	void Update ()
	{
		double totalSeconds = timeBeforeRace;
		// Splits the remaining seconds into parts, for example 90061 seconds gives 1 day, 1 hour,
		// 1 minute and 1 second. The casts truncate toward zero, so negative times show zero or
		// negative parts.
		int seconds = (int)(totalSeconds % 60);
		int minutes = (int)((totalSeconds / 60) % 60);
		int hours = (int)((totalSeconds / 3600) % 24);
		int days = (int)(totalSeconds / 86400);

		daysText.text = days + "";
		hoursText.text = hours + "";
		minutesText.text = minutes + "";
		secondsText.text = seconds + "";

		// The isRunningDay guard makes the switch run once. After it, the countdown stops
		// decreasing, so the ended branch below is reached only if the starting remaining time was
		// already a day or more past the start.
		if(timeBeforeRace <= 0 && isRunningDay == false)
		{
			isRunningDay = true;
			PersistentData.isRunningDay = true;
			beforeRace.transform.localScale = Vector3.zero;
			iTween.ScaleTo(duringRace,iTween.Hash("scale",new Vector3(1,1,1),"time",1, "easetype", "easeOutElastic"));
			raceDay.gameObject.SetActive(true);
			TurnOnOffTimer(false);
		}
		else if(!isRunningDay)
		{
			timeBeforeRace -= Time.deltaTime;
		}

		if(timeBeforeRace <= -86400 )
		{
			Debug.Log("Ended");
			// Running tweens are stopped before the scales are set directly, so they cannot
			// overwrite those values.
			if(duringRace.GetComponent<iTween>()){iTween.Stop(duringRace);}
			if(beforeRace.GetComponent<iTween>()){iTween.Stop(beforeRace);}
			raceEnd.gameObject.SetActive(true);
			raceDay.gameObject.SetActive(false);
			beforeRace.transform.localScale = new Vector3(1,1,1);
			duringRace.transform.localScale = Vector3.zero;

			// Only Portuguese replaces the label text; other languages keep whatever text the
			// label already has.
			if(PersistentData.languange == 1)
			{
				raceEnd.text = "A CORRIDA TERMINOU";
			}
			noInternetWarning.gameObject.SetActive(false);
			TurnOnOffTimer(false);
		}
	}
}
