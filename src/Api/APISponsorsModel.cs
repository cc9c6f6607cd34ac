/*
 * Sponsor data for a city: the reply lists campaigns, each naming a sponsor and its achievements
 * with a title, description, url and id.
 */
using System;

namespace Api
{
    [Serializable]
    public class APISponsorsReq
    {
        public string cityName;
    }

    [Serializable]
    public class APISponsorsModel
    {
        public Campaign[] campaign;
    }

    [Serializable]
    public class Campaign
    {
        public string sponsor;
        public Achievement[] achievement;
    }

    [Serializable]
    public class Achievement
    {
        public string title;
        public string description;
        public string url;
        public int achievementId;
    }
}
