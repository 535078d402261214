// Part of the stand-in for the Unity engine: animation. Stands in for the Mecanim animator (clips with
// events, a controller of states and parameters, Animator, StateMachineBehaviour) and the legacy
// Animation component. Nothing moves: they keep on game time which clip plays, the triggers and floats
// the game sets and reads, call the state behaviours and send the clips' events.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class AnimationEvent
    {
        int m_Int;

        // The value SendMessage passes: the parameter the host set last (none: no value).
        internal object parameter;

        public float time { get; set; }

        public string functionName { get; set; }

        public int intParameter { get { return m_Int; } set { m_Int = value; parameter = value; } }
    }

    public class AnimationClip : Object
    {
        readonly List<AnimationEvent> events = new List<AnimationEvent>();

        public float length { get; set; }

        public void AddEvent(AnimationEvent evt)
        {
            int i = events.FindIndex(e => e.time > evt.time);
            events.Insert(i < 0 ? events.Count : i, evt);
        }

        // Sends each event whose time lies in (from, to] to the target; a looping clip repeats every length.
        internal void SendEvents(GameObject target, float from, float to, bool loop)
        {
            if (length <= 0f)
                loop = false;
            if (!loop)
                to = Math.Min(to, length);
            foreach (AnimationEvent e in events.ToArray())
                for (float t = loop ? e.time + (float)Math.Floor(from / length) * length : e.time; t <= to; t += length)
                {
                    if (t > from)
                        target.SendMessage(e.functionName, e.parameter, SendMessageOptions.DontRequireReceiver);
                    if (!loop)
                        break;
                }
        }
    }

    public enum AnimatorControllerParameterType { Float = 1, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; internal set; }

        public int nameHash { get { return Animator.StringToHash(name); } }

        public AnimatorControllerParameterType type { get; internal set; }
    }

    /// <summary>
    /// Empty in this stub, unlike Unity's, which carries the state's name hash, normalized time and
    /// length; behaviours here get a blank one on each call.
    /// </summary>
    public struct AnimatorStateInfo { }

    public struct AnimatorClipInfo
    {
        public AnimationClip clip { get; internal set; }
    }

    // Unity's is a ScriptableObject; each Animator works on its own copies (Instantiate) of the controller's ones.
    public abstract class StateMachineBehaviour : Object
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }

        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    // The controller asset, built by the host: parameters in the order added, states; the first state is the default.
    public class RuntimeAnimatorController : Object
    {
        internal sealed class State
        {
            public string name;
            public AnimationClip clip;
            public bool loop;
            public StateMachineBehaviour[] behaviours;
        }

        internal readonly List<State> states = new List<State>();
        internal readonly List<AnimatorControllerParameter> parameters = new List<AnimatorControllerParameter>();

        public AnimationClip[] animationClips
        {
            get
            {
                List<AnimationClip> clips = new List<AnimationClip>();
                foreach (State s in states)
                    if (s.clip != null && !clips.Contains(s.clip))
                        clips.Add(s.clip);
                return clips.ToArray();
            }
        }

        public void AddParameter(string name, AnimatorControllerParameterType type = AnimatorControllerParameterType.Trigger)
        {
            parameters.Add(new AnimatorControllerParameter { name = name, type = type });
        }

        public void AddState(string name, AnimationClip clip, bool loop = false, params StateMachineBehaviour[] behaviours)
        {
            states.Add(new State { name = name, clip = clip, loop = loop, behaviours = behaviours });
        }
    }

    // One layer. A set trigger (oldest first, but see TakeTrigger) moves to the state of its name on the next update, through a
    // transition of TransitionTime; a finished non-looping state goes back to the first state the same way.
    public class Animator : Behaviour
    {
        /// <summary>
        /// Every transition here takes this long, in game time times speed, and needs no exit time
        /// or condition; in Unity each transition of the controller sets its own duration, exit
        /// time and conditions.
        /// </summary>
        const float TransitionTime = 0.1f;

        sealed class Run
        {
            public int state;
            public float time;
            public bool fresh = true;
        }

        [SerializeField]
        RuntimeAnimatorController m_Controller;

        RuntimeAnimatorController built;
        StateMachineBehaviour[][] behaviours;
        Run current, next;
        float transition;
        bool entered;
        readonly List<int> triggers = new List<int>();
        readonly Dictionary<int, float> floats = new Dictionary<int, float>();

        public RuntimeAnimatorController runtimeAnimatorController { get { return m_Controller; } set { m_Controller = value; } }

        public float speed { get; set; } = 1f;

        public AnimatorControllerParameter[] parameters
        {
            get { return m_Controller == null ? new AnimatorControllerParameter[0] : m_Controller.parameters.ToArray(); }
        }

        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name)
                    h = (h ^ c) * 16777619;
                return (int)h;
            }
        }

        // Starts (again) on the controller's first state when the controller is new to this animator.
        bool Ready()
        {
            if (m_Controller == null || m_Controller.states.Count == 0)
                return false;
            if (built != m_Controller)
            {
                built = m_Controller;
                behaviours = built.states.ConvertAll(s => Array.ConvertAll(s.behaviours, b => Instantiate(b))).ToArray();
                current = new Run();
                next = null;
                entered = false;
                triggers.Clear();
            }
            return true;
        }

        RuntimeAnimatorController.State StateOf(Run run) { return built.states[run.state]; }

        public void SetTrigger(string name) { SetTrigger(StringToHash(name)); }

        public void SetTrigger(int id)
        {
            if (!Ready() || triggers.Contains(id))
                return;
            AnimatorControllerParameter p = built.parameters.Find(x => x.nameHash == id);
            // A trigger whose name is no parameter of the controller is still queued here, and
            // then reads true in GetBool, unlike Unity, which logs a warning and sets nothing.
            if (p == null || p.type == AnimatorControllerParameterType.Trigger)
                triggers.Add(id);
        }

        public void ResetTrigger(string name) { ResetTrigger(StringToHash(name)); }

        public void ResetTrigger(int id)
        {
            if (Ready())
                triggers.Remove(id);
        }

        public bool GetBool(string name) { return GetBool(StringToHash(name)); }

        public bool GetBool(int id) { return Ready() && triggers.Contains(id); }

        /// <summary>
        /// Kept with no controller and for any name, unlike Unity, which warns and ignores a name
        /// that is no parameter of the controller.
        /// </summary>
        public void SetFloat(string name, float value) { floats[StringToHash(name)] = value; }

        public float GetFloat(string name)
        {
            floats.TryGetValue(StringToHash(name), out float value);
            return value;
        }

        /// <summary>
        /// The layer argument is ignored, and the switch with its behaviours' exit and enter calls
        /// happens inside this call; Unity applies Play at the animator's next update and warns on
        /// an unknown state, which this stub skips silently.
        /// </summary>
        public void Play(string stateName, int layer, float normalizedTime)
        {
            if (!Ready())
                return;
            int index = built.states.FindIndex(s => s.name == stateName);
            if (index < 0)
                return;
            if (entered)
            {
                Exit(current);
                if (next != null)
                    Exit(next);
            }
            next = null;
            AnimationClip clip = built.states[index].clip;
            current = new Run { state = index, time = normalizedTime * (clip == null ? 0f : clip.length) };
            if (entered)
                Enter(current);
        }

        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) { return Ready() ? Info(current) : new AnimatorClipInfo[0]; }

        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) { return Ready() ? Info(next) : new AnimatorClipInfo[0]; }

        AnimatorClipInfo[] Info(Run run)
        {
            if (run == null || StateOf(run).clip == null)
                return new AnimatorClipInfo[0];
            return new[] { new AnimatorClipInfo { clip = StateOf(run).clip } };
        }

        void Enter(Run run)
        {
            foreach (StateMachineBehaviour b in behaviours[run.state])
                b.OnStateEnter(this, new AnimatorStateInfo(), 0);
        }

        void Exit(Run run)
        {
            foreach (StateMachineBehaviour b in behaviours[run.state])
                b.OnStateExit(this, new AnimatorStateInfo(), 0);
        }

        void Advance(Run run, float dt)
        {
            float from = run.fresh ? run.time - 1e-5f : run.time;
            run.fresh = false;
            run.time += dt;
            RuntimeAnimatorController.State s = StateOf(run);
            if (s.clip != null)
                s.clip.SendEvents(gameObject, from, run.time, s.loop);
        }

        // Out of an action, the first (idle) state's trigger goes first: the game sets it to fall back between actions.
        int TakeTrigger()
        {
            int idle = StringToHash(built.states[0].name);
            if (current.state != 0 && triggers.Remove(idle))
                return 0;
            for (int i = 0; i < triggers.Count; i++)
            {
                int state = built.states.FindIndex(s => StringToHash(s.name) == triggers[i]);
                if (state >= 0)
                {
                    triggers.RemoveAt(i);
                    return state;
                }
            }
            return -1;
        }

        internal override void EngineUpdate()
        {
            if (!Ready())
                return;
            if (!entered)
            {
                entered = true;
                Enter(current);
            }
            if (next == null)
            {
                int target = TakeTrigger();
                RuntimeAnimatorController.State s = StateOf(current);
                if (target < 0 && !s.loop && current.time >= (s.clip == null ? 0f : s.clip.length))
                    target = 0;
                if (target >= 0)
                {
                    next = new Run { state = target };
                    transition = 0f;
                    Enter(next);
                }
            }
            float dt = Time.deltaTime * speed;
            Advance(current, dt);
            if (next != null)
            {
                Advance(next, dt);
                transition += dt;
                if (transition >= TransitionTime - 1e-4f)
                {
                    Exit(current);
                    current = next;
                    next = null;
                }
            }
            foreach (Run run in next == null ? new[] { current } : new[] { current, next })
                foreach (StateMachineBehaviour b in behaviours[run.state])
                    b.OnStateUpdate(this, new AnimatorStateInfo(), 0);
        }
    }

    [Serializable]
    public class AnimationState
    {
        [SerializeField]
        AnimationClip m_Clip;
        [SerializeField]
        string m_Name;

        internal AnimationState(AnimationClip clip, string name)
        {
            m_Clip = clip;
            m_Name = name;
        }

        public string name { get { return m_Name; } }

        public float length { get { return m_Clip.length; } }
    }

    // The legacy animation component: plays one of its clips once, by name.
    public class Animation : Behaviour
    {
        [SerializeField]
        List<AnimationState> m_States = new List<AnimationState>();

        AnimationState playing;
        float time;

        public void AddClip(AnimationClip clip, string newName) { m_States.Add(new AnimationState(clip, newName)); }

        public AnimationState this[string name] { get { return m_States.Find(s => s.name == name); } }

        public bool isPlaying { get { return playing != null; } }

        public bool Play(string animation)
        {
            AnimationState state = this[animation];
            if (state == null)
                return false;
            playing = state;
            time = 0f;
            return true;
        }

        public void Stop() { playing = null; }

        /// <summary>
        /// Only the time is counted: the clip's events are not sent and play always stops at the
        /// clip's end, whereas Unity's legacy Animation sends clip events and follows the clip's
        /// wrap mode.
        /// </summary>
        internal override void EngineUpdate()
        {
            if (playing != null && (time += Time.deltaTime) >= playing.length)
                playing = null;
        }
    }
}
