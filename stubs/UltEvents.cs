// Replacement for UltEvents, which can't be had here: an event whose calls are added by the scene,
// as its inspector would hold them, and made by Invoke.
using System;
using System.Collections.Generic;

namespace UltEvents
{
    [Serializable]
    public class UltEvent
    {
        readonly List<Action> persistentCalls = new List<Action>();

        public void AddPersistentCall(Action call) => persistentCalls.Add(call);

        public void Invoke()
        {
            foreach (var call in persistentCalls.ToArray()) { call(); }
        }
    }
}
