// Stand-in for Unity's UI (UnityEngine.UI.dll) and UnityEvent: Text, Button and Scrollbar, only as the
// project's files call them. Each change of a Text prints "<object name>: <text>", so a headless run
// shows the loading screen. Not Unity's code.
using System;
using System.Collections.Generic;
using UnityEngine.Events;

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public class UnityEvent
    {
        private readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call) => listeners.Add(call);

        public void RemoveAllListeners() => listeners.Clear();

        public void Invoke()
        {
            foreach (UnityAction call in listeners.ToArray())
                call();
        }
    }
}

namespace UnityEngine.UI
{
    public class Text : MonoBehaviour
    {
        private string value;

        public string text
        {
            get => value;
            set
            {
                this.value = value;
                Console.WriteLine(name + ": " + value);
            }
        }
    }

    public class Button : MonoBehaviour
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick { get; } = new ButtonClickedEvent();
    }

    public class Scrollbar : MonoBehaviour
    {
        public float size { get; set; }
    }
}
