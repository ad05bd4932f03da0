// Stand-ins for UnityEngine.Events (Unity engine, not available here): UnityEvent and UnityEvent<T0> with their
// runtime listeners, and the UnityAction delegates. Invoke calls the listeners in the order they were added; the
// host part "clicks" a control by invoking its event.
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> m_Calls = new List<UnityAction>();

        public void AddListener(UnityAction call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke()
        {
            foreach (var call in m_Calls.ToArray()) call();
        }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> m_Calls = new List<UnityAction<T0>>();

        public void AddListener(UnityAction<T0> call) => m_Calls.Add(call);
        public void RemoveAllListeners() => m_Calls.Clear();

        public void Invoke(T0 arg0)
        {
            foreach (var call in m_Calls.ToArray()) call(arg0);
        }
    }
}
