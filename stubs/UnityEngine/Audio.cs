// Stand-in for the Unity engine (UnityEngine): audio clips and sources (playing prints a line).
using System;

namespace UnityEngine
{
    public class AudioClip : Object
    {
        private float clipLength;

        internal AudioClip()
        {
        }

        public float length { get { return clipLength; } }

        public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool stream)
        {
            AudioClip clip = new AudioClip();
            clip.name = name;
            clip.clipLength = frequency > 0 ? (float)lengthSamples / frequency : 0f;
            return clip;
        }
    }

    public class AudioSource : Behaviour
    {
        public AudioClip clip { get; set; }
        public float volume { get; set; } = 1f;
        public bool loop { get; set; }
        private bool playing;
        private float playedTime;

        public void Play()
        {
            if (IsNull(clip))
            {
                return;
            }
            // Playing writes the clip's name to standard output and makes no sound; Unity's
            // AudioSource.Play prints nothing.
            Console.Out.WriteLine("play " + clip.name);
            playing = true;
            playedTime = 0f;
        }

        public void Stop() { playing = false; }

        internal override void ResetCopy()
        {
            playing = false;
        }

        // Frame loop: a non-looping clip ends once its length has passed.
        internal void Advance(float deltaTime)
        {
            if (!playing || loop || IsNull(clip))
            {
                return;
            }
            playedTime += deltaTime;
            if (playedTime >= clip.length)
            {
                playing = false;
            }
        }
    }
}
