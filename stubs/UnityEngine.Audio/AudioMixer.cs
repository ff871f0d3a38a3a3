// Stand-in for UnityEngine.Audio.AudioMixer: a set volume writes one log line.
using System.Globalization;

namespace UnityEngine.Audio
{
    public class AudioMixer : Object
    {
        public bool SetFloat(string name, float value)
        {
            Debug.Log("AudioMixer.SetFloat " + name + " " + value.ToString("0.##", CultureInfo.InvariantCulture));
            return true;
        }
    }
}
