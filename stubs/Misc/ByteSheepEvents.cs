// Stand-in for ByteSheep.Events' QuickEvent and AdvancedEvent (the ByteSheep events library is not here):
// plain C#, headless. Only listeners added in code exist (no inspector-wired calls).
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace ByteSheep.Events
{
    [Serializable]
    public class QuickEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            this.listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            this.listeners.Remove(call);
        }

        public void Invoke()
        {
            foreach (UnityAction call in this.listeners.ToArray())
            {
                call();
            }
        }
    }

    [Serializable]
    public class AdvancedEvent : QuickEvent
    {
    }
}
