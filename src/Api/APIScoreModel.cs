/*
 * A score update request with a user score and city; the reply holds a status flag.
 */
using System;

namespace Api
{
    [Serializable]
    public class APIScoreReq
    {
        public int scoreUser;
        public string cityName;
    }

    [Serializable]
    public class APIScoreModel
    {
        public bool status;
    }
}
