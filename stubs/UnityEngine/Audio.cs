// Stand-in for the Unity engine (UnityEngine): audio. Nothing is heard: a sound played is printed.
using System;
using System.Text;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        public float length;

        /// <summary>
        /// The length comes from the WAV header: the data chunk's size over the bytes a second.
        /// </summary>
        internal AudioClip(string name, byte[] wav)
        {
            this.name = name;
            int data = Encoding.ASCII.GetString(wav).IndexOf("data", 12, StringComparison.Ordinal);
            length = (float)BitConverter.ToInt32(wav, data + 4) / BitConverter.ToInt32(wav, 28);
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip;
        public float volume = 1;
        int play_frame = -1;

        public bool isPlaying
        {
            get { return clip != null && play_frame >= 0 && (Engine.frame - play_frame) * Time.unscaledDeltaTime < clip.length; }
        }

        public void Play()
        {
            play_frame = Engine.frame;
            Engine.Print("sound " + (clip == null ? gameObject.name : clip.name) + " " + Engine.F(volume));
        }
    }

    public static class AudioListener
    {
        public static float volume = 1;
    }
}
