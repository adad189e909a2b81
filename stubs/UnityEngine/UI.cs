// Stand-in for the Unity engine's UI and events, not the engine: the members the scripts use; the host
// invokes a Button as the event system would.
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Text : Component
    {
        public string text = "";
    }

    public class Button : Component
    {
        public UnityEvent onClick = new UnityEvent();
    }

    public class ScrollRect : Component
    {
        public float verticalNormalizedPosition = 1;
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke() => listeners.ToList().ForEach(l => Engine.Guard(() => l()));
    }
}
