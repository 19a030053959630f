// Stands in for the Unity engine: UnityEngine.Events (UnityAction, UnityEvent and UnityEvent<T0> with their run-time listeners).
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Keeps the listeners in the order they were added. An Invoke calls the listeners that were
    /// there when it began; a listener's exception stops it and goes to the caller, as in Unity.
    /// </summary>
    [Serializable]
    public abstract class UnityEventBase
    {
        private List<Delegate> m_Calls = new List<Delegate>();

        internal void AddCall(Delegate call)
        {
            m_Calls.Add(call);
        }

        internal Delegate[] PrepareInvoke()
        {
            return m_Calls.ToArray();
        }

        /// <summary>
        /// For Instantiate: a copy of this event whose listeners call the object that remapTarget
        /// gives for their target (a listener on an original component calls its clone).
        /// </summary>
        internal UnityEventBase CloneRemapped(Func<object, object> remapTarget)
        {
            UnityEventBase copy = (UnityEventBase)MemberwiseClone();
            copy.m_Calls = new List<Delegate>();
            foreach (Delegate call in m_Calls)
            {
                object target = call.Target;
                object mapped = target == null ? null : remapTarget(target);
                copy.m_Calls.Add(ReferenceEquals(mapped, target) ? call : Delegate.CreateDelegate(call.GetType(), mapped, call.Method));
            }
            return copy;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction call)
        {
            AddCall(call);
        }

        public void Invoke()
        {
            foreach (Delegate call in PrepareInvoke())
            {
                ((UnityAction)call)();
            }
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        public UnityEvent()
        {
        }

        public void AddListener(UnityAction<T0> call)
        {
            AddCall(call);
        }

        public void Invoke(T0 arg0)
        {
            foreach (Delegate call in PrepareInvoke())
            {
                ((UnityAction<T0>)call)(arg0);
            }
        }
    }
}
