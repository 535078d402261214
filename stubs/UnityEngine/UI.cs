// Part of the stand-in for the Unity engine: the UI. Stands in for the UI components (UnityEngine.UI),
// the event system (UnityEngine.EventSystems) and UnityEvent (UnityEngine.Events). Nothing is laid out
// or drawn: the components keep what the game sets, so no pointer is ever over the UI; the host presses
// buttons by calling the game's methods and invokes the persistent calls it wired.
using System;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.ExceptionServices;
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        [SerializeField]
        Color m_Color = Color.white;

        public Color color { get { return m_Color; } set { m_Color = value; } }

        // A UI object is made with new GameObject(name, typeof(RectTransform)).
        public RectTransform rectTransform { get { return transform as RectTransform; } }
    }

    public class Image : Graphic
    {
        public enum Type { Simple, Sliced, Tiled, Filled }

        public enum FillMethod { Horizontal, Vertical, Radial90, Radial180, Radial360 }

        [SerializeField]
        Sprite m_Sprite;
        [SerializeField]
        Type m_Type;
        [SerializeField]
        FillMethod m_FillMethod = FillMethod.Radial360;
        [SerializeField]
        int m_FillOrigin;
        [SerializeField]
        float m_FillAmount = 1f;

        public Sprite sprite { get { return m_Sprite; } set { m_Sprite = value; } }

        public Type type { get { return m_Type; } set { m_Type = value; } }

        public FillMethod fillMethod { get { return m_FillMethod; } set { m_FillMethod = value; } }

        public int fillOrigin { get { return m_FillOrigin; } set { m_FillOrigin = value; } }

        public float fillAmount { get { return m_FillAmount; } set { m_FillAmount = Mathf.Clamp01(value); } }
    }

    public class Text : Graphic
    {
        [SerializeField]
        string m_Text = string.Empty;

        public string text { get { return m_Text; } set { m_Text = value; } }
    }

    public class Selectable : Behaviour
    {
        [SerializeField]
        bool m_Interactable = true;

        public bool interactable { get { return m_Interactable; } set { m_Interactable = value; } }
    }

    public class Button : Selectable { }

    public class Slider : Selectable
    {
        [Serializable]
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField]
        float m_Value;
        [SerializeField]
        SliderEvent m_OnValueChanged = new SliderEvent();

        public float value { get { return m_Value; } set { m_Value = value; } }

        // What the scene wires to a change of the slider by the player.
        public SliderEvent onValueChanged { get { return m_OnValueChanged; } }
    }

    public class GraphicRaycaster : Behaviour { }
}

namespace UnityEngine.EventSystems
{
    public class EventSystem : MonoBehaviour
    {
        static readonly List<EventSystem> enabledSystems = new List<EventSystem>();

        // The first enabled event system, in the order they were enabled.
        public static EventSystem current
        {
            get { return enabledSystems.Find(e => e != null); }
        }

        void OnEnable() { enabledSystems.Add(this); }

        void OnDisable() { enabledSystems.Remove(this); }

        public bool IsPointerOverGameObject(int pointerId) { return false; }
    }

    public class BaseEventData
    {
        public BaseEventData(EventSystem eventSystem) { }
    }

    public class EventTrigger : MonoBehaviour
    {
        [Serializable]
        public class TriggerEvent : UnityEvent<BaseEventData> { }
    }
}

namespace UnityEngine.Events
{
    // Persistent calls only (what the inspector wires): a target object and the name of one of its public
    // methods, called with the event's argument when it takes one parameter, else without.
    [Serializable]
    public abstract class UnityEvent<T0>
    {
        [Serializable]
        class PersistentCall
        {
            [SerializeField]
            internal Object target;
            [SerializeField]
            internal string method;
        }

        [SerializeField]
        List<PersistentCall> m_Calls = new List<PersistentCall>();

        public void AddPersistentListener(Object target, string methodName)
        {
            m_Calls.Add(new PersistentCall { target = target, method = methodName });
        }

        public int GetPersistentEventCount() { return m_Calls.Count; }

        public void Invoke(T0 arg0)
        {
            foreach (PersistentCall call in m_Calls.ToArray())
            {
                if (call.target == null)
                    continue;
                Type type = call.target.GetType();
                MethodInfo m = type.GetMethod(call.method, new[] { typeof(T0) }) ?? type.GetMethod(call.method, Type.EmptyTypes);
                if (m == null)
                    throw new MissingMethodException(type.Name, call.method);
                try
                {
                    m.Invoke(call.target, m.GetParameters().Length == 0 ? null : new object[] { arg0 });
                }
                catch (TargetInvocationException e)
                {
                    ExceptionDispatchInfo.Capture(e.InnerException).Throw();
                }
            }
        }
    }
}
