/*
 * Serializable records for one collaborative game, each with start and final dates carrying
 * timezone data, a city, status and total score.
 */
using UnityEngine;

[System.Serializable]
public class CollaborativeGameData
{
	public string gameName;
	public DateInfo startDate = new DateInfo();
	public DateInfo finalDate = new DateInfo();
	public string cityName;
	public bool status;
	public int totalScore;
}

[System.Serializable]
public class DateInfo
{
	public string date;
	public int timezone_type;
	public string timezone;
}
