// Stand-in for UnityEngine.Animation, AnimationState, AnimationClip and AnimationEvent (Unity 4, legacy): states advance with time and stop at their ends (WrapMode.Once), clip events are sent as messages; curves are not sampled.
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        public float time;
        public string functionName;
    }

    public sealed class AnimationClip : Object
    {
        internal float _length;
        internal readonly List<AnimationEvent> _events = new List<AnimationEvent>();

        public float length { get { return _length; } }

        public void AddEvent(AnimationEvent evt)
        {
            _events.Add(evt);
            _events.Sort((a, b) => a.time.CompareTo(b.time));
        }
    }

    public sealed class AnimationState
    {
        internal bool _fromStart;

        public AnimationClip clip { get; internal set; }
        public string name { get; internal set; }
        public bool enabled { get; set; }
        public float weight { get; set; }
        public float time { get; set; }
        public float speed { get; set; } = 1f;
        public float length { get { return clip.length; } }
    }

    public sealed class Animation : Behaviour
    {
        readonly List<AnimationState> _states = new List<AnimationState>();
        AnimationClip _clip;

        public AnimationClip clip
        {
            get { return _clip; }
            set
            {
                _clip = value;
                if (value != null && this[value.name] == null)
                {
                    AddClip(value, value.name);
                }
            }
        }

        public AnimationState this[string name]
        {
            get { return _states.Find(s => s.name == name); }
        }

        public bool isPlaying
        {
            get { return _states.Exists(s => s.enabled); }
        }

        public bool IsPlaying(string name)
        {
            AnimationState state = this[name];
            return state != null && state.enabled;
        }

        public void AddClip(AnimationClip clip, string newName)
        {
            _states.RemoveAll(s => s.name == newName);
            _states.Add(new AnimationState { clip = clip, name = newName });
        }

        public bool Play()
        {
            return _clip != null && Play(_clip.name);
        }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
            {
                Debug.LogError("The animation state " + animation + " could not be played because it couldn't be found!");
                return false;
            }
            foreach (AnimationState other in _states)
            {
                if (other != state && other.enabled)
                {
                    other.enabled = false;
                    other.time = 0f;
                }
            }
            state.enabled = true;
            state.weight = 1f;
            state._fromStart = true;
            return true;
        }

        void Update()
        {
            foreach (AnimationState state in _states.ToArray())
            {
                if (!state.enabled)
                {
                    continue;
                }
                float from = state.time;
                float to = from + state.speed * Time.deltaTime;
                // Every state here stops once its time runs past either end, with time reset to 0,
                // as under WrapMode.Once; Unity also offers loop, ping-pong and clamp-forever wrap
                // modes, which this stub has no setting for and never applies.
                bool ended = to > state.length || to < 0f;
                state.time = Mathf.Clamp(to, 0f, state.length);
                SendEvents(state, from, state.time);
                state._fromStart = false;
                if (ended && state.enabled)
                {
                    state.enabled = false;
                    state.time = 0f;
                }
            }
        }

        void SendEvents(AnimationState state, float from, float to)
        {
            bool forward = to >= from;
            List<AnimationEvent> events = new List<AnimationEvent>(state.clip._events);
            if (!forward)
            {
                events.Reverse();
            }
            foreach (AnimationEvent evt in events)
            {
                bool passed = forward ? evt.time > from : evt.time < from;
                bool reached = forward ? evt.time <= to : evt.time >= to;
                if ((passed || (state._fromStart && evt.time == from)) && reached)
                {
                    // The receiver is called with no argument here, whereas Unity passes the
                    // event's parameter, or the AnimationEvent itself to a method that takes one.
                    gameObject.SendMessage(evt.functionName, null, SendMessageOptions.RequireReceiver);
                }
            }
        }
    }

    public partial class Component
    {
        public Animation animation { get { return GetComponent<Animation>(); } }
    }

    public static partial class Host
    {
        public static void SetLength(AnimationClip clip, float length)   // what the editor's curves give the clip
        {
            clip._length = length;
        }
    }
}
