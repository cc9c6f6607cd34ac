/*
 * Pairs an AudioSet_scrObj asset with an index into its audioList.
 */
namespace GameUtilities
{
    [System.Serializable]
    public class AudioRef_smodel
    {
        public AudioSet_scrObj audioSet;
        public int audioID;
    }
}
