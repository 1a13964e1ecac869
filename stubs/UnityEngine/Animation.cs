// Stand-in for UnityEngine.Animation (legacy animation, Unity engine): named states with speed and time; a played clip runs for its length in game time, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Animation : Behaviour
    {
        [SerializeField] AnimationClip clipValue;
        readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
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
        public bool isPlaying =>
            playing != null && playing.time + (Time.time - playStart) * Mathf.Abs(playing.speed) < playing.length;

        public bool IsPlaying(string name) => isPlaying && playing.name == name;
        public bool Play() => clipValue != null && Play(clipValue.name);

        public bool Play(string animation)
        {
            playing = this[animation];
            playStart = Time.time;
            return true;
        }

        public void Stop()
        {
            playing = null;
            foreach (AnimationState state in states.Values)
                state.time = 0f;
        }

        public void Sample()
        {
        }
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
    }
}
