// Stand-in for the Unity engine (UnityEngine): the Animator, playing timed clips whose events are sent as messages.
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public class AnimationEvent
    {
        public float time;
        public string functionName;

        public AnimationEvent()
        {
        }
    }

    public class Animator : Behaviour
    {
        private sealed class Clip
        {
            public float length;
            public AnimationEvent[] events;
        }

        private Dictionary<string, Clip> clips = new Dictionary<string, Clip>();
        private Clip playing;
        private float playTime;
        private int nextEvent;
        private int playCount;

        // Stand-in only: the clip that SetTrigger(trigger) plays.
        public void SetClip(string trigger, float length, params AnimationEvent[] events)
        {
            Clip clip = new Clip();
            clip.length = length;
            // OrderBy is stable: events at the same time keep their given order.
            clip.events = (events ?? new AnimationEvent[0]).OrderBy(e => e.time).ToArray();
            clips[trigger] = clip;
        }

        public void SetTrigger(string name)
        {
            Clip clip;
            if (!clips.TryGetValue(name, out clip))
            {
                return;
            }
            playing = clip;
            playTime = 0f;
            nextEvent = 0;
            playCount++;
        }

        internal override void ResetCopy()
        {
            clips = new Dictionary<string, Clip>(clips);
            playing = null;
        }

        // Frame loop: moves the playing clip on and sends the events whose time has come.
        internal void Advance(float deltaTime)
        {
            if (playing == null)
            {
                return;
            }
            playTime += deltaTime;
            int play = playCount;
            while (playing != null && nextEvent < playing.events.Length && playing.events[nextEvent].time <= playTime
                && playing.events[nextEvent].time <= playing.length)
            {
                AnimationEvent e = playing.events[nextEvent];
                nextEvent++;
                gameObject.SendMessage(e.functionName);
                if (play != playCount || destroyed)
                {
                    return;
                }
            }
            if (playing != null && playTime >= playing.length)
            {
                playing = null;
            }
        }
    }
}
