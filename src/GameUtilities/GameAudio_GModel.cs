namespace GameUtilities
{
    /// <summary>
    /// The game's general audio set, held by AudioSet_Manager and AudioSet_Model.
    /// </summary>
    [System.Serializable]
    public class GameAudio_GModel
    {
    }
}
