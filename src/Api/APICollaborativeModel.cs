/*
 * Serializable shapes for the collaborative endpoint: the request carries only a city name, and
 * the reply gives its dates as objects with a date string and timezone fields.
 */
using System;

namespace Api
{
    [Serializable]
    public class APICollaborativeReq
    {
        public string cityName;
    }

    [Serializable]
    public class APICollaborativeModel
    {
        public int id;
        public DateCollModel startDate;
        public DateCollModel finalDate;
        public string cityName;
        public string gameName;
        public int totalScore;
        public int scoreObjective;
        public bool status;
    }

    [Serializable]
    public class DateCollModel
    {
        public string date;
        public int timezone_type;
        public string timezone;
    }
}
