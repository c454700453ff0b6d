// Stand-in for Unity's UnityEngine.Events, UnityEngine.UI and UnityEngine.EventSystems, which
// can't be had here: only the members that the scripts and the example call.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public abstract class UnityEventBase<TAction> where TAction : Delegate
    {
        protected readonly List<TAction> listeners = new List<TAction>();

        public void AddListener(TAction call) => listeners.Add(call);
        public void RemoveListener(TAction call) => listeners.Remove(call);
    }

    public class UnityEvent : UnityEventBase<UnityAction>
    {
        public void Invoke()
        {
            foreach (var listener in listeners.ToArray()) { listener(); }
        }
    }

    public class UnityEvent<T0> : UnityEventBase<UnityAction<T0>>
    {
        public void Invoke(T0 arg0)
        {
            foreach (var listener in listeners.ToArray()) { listener(arg0); }
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IPointerEnterHandler { void OnPointerEnter(PointerEventData eventData); }
    public interface IPointerExitHandler { void OnPointerExit(PointerEventData eventData); }
}

namespace UnityEngine.UI
{
    public class Button : MonoBehaviour
    {
        public UnityEvent onClick { get; } = new UnityEvent();

        /// <summary>A click on an active button invokes onClick.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            // Unity's Button also ignores non-left clicks and disabled or non-interactable
            // buttons; this stub checks only activeInHierarchy.
            if (gameObject.activeInHierarchy) { onClick.Invoke(); }
        }
    }

    public class Image : MonoBehaviour
    {
        public Sprite sprite { get; set; }
    }
}
