// Stand-in for Unity's audio mixer types (UnityEngine.Audio), written from the game's callers:
// a group is a name that a source is routed to; the mixer logs each exposed parameter set.
namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            StandIn.Player.Out.WriteLine("mixer: " + name + " = " + value);
            return true;
        }
    }

    public class AudioMixerGroup : Object
    {
        public AudioMixer audioMixer { get; set; }
    }
}
