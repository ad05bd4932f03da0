// Stand-ins for UnityEngine.Animator, StateMachineBehaviour and AnimatorStateInfo (Unity engine, not available
// here). There is no controller asset: the Animator keeps the parameters that scripts set, and Play(state) calls
// the StateMachineBehaviours that the host attached to the state left and the state entered
// (EngineHost.AttachStateBehaviour); the first state attached is the default one, entered afresh each time the
// Animator becomes active. Nothing is animated.
using System.Collections.Generic;

namespace UnityEngine
{
    public struct AnimatorStateInfo { }

    public class ScriptableObject : Object { }

    public abstract class StateMachineBehaviour : ScriptableObject
    {
        public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
        public virtual void OnStateExit(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
    }

    public class Animator : Behaviour
    {
        private readonly Dictionary<string, bool> m_Bools = new Dictionary<string, bool>();
        internal readonly List<KeyValuePair<string, StateMachineBehaviour>> m_StateBehaviours = new List<KeyValuePair<string, StateMachineBehaviour>>();
        private string m_State;

        public bool isInitialized => isActiveAndEnabled;

        /// <summary>Returns the parameters to their defaults.</summary>
        public void Rebind() => m_Bools.Clear();

        public void SetBool(string name, bool value) => m_Bools[name] = value;

        public bool GetBool(string name) => m_Bools.TryGetValue(name, out var value) && value;

        /// <summary>Enters the default (first) state afresh, as the engine does when the Animator becomes active.</summary>
        internal void EnterDefaultState()
        {
            m_State = null;
            if (enabled && m_StateBehaviours.Count > 0) Play(m_StateBehaviours[0].Key);
        }

        public void Play(string stateName)
        {
            foreach (var pair in m_StateBehaviours.ToArray())
                if (pair.Key == m_State) pair.Value.OnStateExit(this, default, 0);
            m_State = stateName;
            foreach (var pair in m_StateBehaviours.ToArray())
                if (pair.Key == m_State) pair.Value.OnStateEnter(this, default, 0);
        }
    }
}
