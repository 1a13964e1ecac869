// Stand-in for UnityEngine.Animation (legacy animation, Unity engine): named states with speed and time; a played clip runs for its length in game time, a queued one after it, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip clipValue;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
        readonly Queue<string> queued = new Queue<string>();
        AnimationState playing;
        float playStart;

        public AnimationClip clip { get => clipValue; set => clipValue = value; }

        public AnimationState this[string name]
        {
            get
            {
                if (!states.TryGetValue(name, out AnimationState state))
                {
                    state = new AnimationState(name, clipValue != null && clipValue.name == name ? clipValue.length : 0f);
                    states[name] = state;
                }
                return state;
            }
        }

        // Playing while the played state's time, counted from its start at its speed, is short of its length.
        public bool isPlaying
        {
            get
            {
                StartQueued();
                return IsRunning();
            }
        }

        bool IsRunning() => playing != null && playing.time + (Time.time - playStart) * Mathf.Abs(playing.speed) < playing.length;
        public AnimationClip GetClip(string name) => clipValue != null && clipValue.name == name ? clipValue : null;
        public bool Play() => clipValue != null && Play(clipValue.name);

        public bool Play(string animation)
        {
            queued.Clear();
            playing = this[animation];
            playStart = Time.time;
            return true;
        }

        // Plays the state once the playing ones have ended (at once if none plays, or if asked to play now).
        public AnimationState PlayQueued(string animation, QueueMode queue = QueueMode.CompleteOthers)
        {
            if (queue == QueueMode.CompleteOthers && isPlaying)
                queued.Enqueue(animation);
            else
                Play(animation);
            return this[animation];
        }

        // The queued states whose turn has come, each from the moment the one before it ended.
        void StartQueued()
        {
            while (queued.Count > 0 && playing != null && !IsRunning())
            {
                float end = playStart + (playing.length - playing.time) / Mathf.Abs(playing.speed);
                playing = this[queued.Dequeue()];
                playing.time = 0f;
                playStart = end;
            }
        }

        public void Stop()
        {
            playing = null;
            queued.Clear();
            foreach (AnimationState state in states.Values)
                state.time = 0f;
        }

        public void Stop(string name)
        {
            if (playing != null && playing.name == name)
                playing = null;
            this[name].time = 0f;
        }

        public void Sample()
        {
        }
    }

    public enum QueueMode
    {
        CompleteOthers = 0,
        PlayNow = 2
    }

    public class AnimationState
    {
        internal AnimationState(string name, float length)
        {
            this.name = name;
            this.length = length;
        }

        public string name { get; }
        public float length { get; }
        public float speed { get; set; } = 1f;
        public float time { get; set; }
        public bool enabled { get; set; }
    }
}
