// Stand-in for the engine's UI (UnityEngine.UI, UnityEngine.Events, UnityEngine.EventSystems,
// UnityEngine.SceneManagement), its immediate-mode GUILayout, and the TextMesh Pro text and input
// components (TMPro). The controls keep their state and fire their events as the engine's do.
using System;
using System.Collections.Generic;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    public class UnityEvent
    {
        private readonly List<UnityAction> _listeners = new List<UnityAction>();
        public void AddListener(UnityAction call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke() { foreach (UnityAction a in _listeners.ToArray()) a(); }
    }

    public class UnityEvent<T0>
    {
        private readonly List<UnityAction<T0>> _listeners = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> call) { _listeners.Add(call); }
        public void RemoveListener(UnityAction<T0> call) { _listeners.Remove(call); }
        public void RemoveAllListeners() { _listeners.Clear(); }
        public void Invoke(T0 arg0) { foreach (UnityAction<T0> a in _listeners.ToArray()) a(arg0); }
    }

    /// <summary>
    /// This stub has no members, so no listener can be added or invoked, unlike the engine's
    /// two-argument UnityEvent, which has AddListener, RemoveListener and Invoke.
    /// </summary>
    public class UnityEvent<T0, T1> { }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData { }
    public interface IEventSystemHandler { }
    public interface IPointerDownHandler : IEventSystemHandler { void OnPointerDown(PointerEventData eventData); }
    public interface IPointerUpHandler : IEventSystemHandler { void OnPointerUp(PointerEventData eventData); }
    public interface IPointerClickHandler : IEventSystemHandler { void OnPointerClick(PointerEventData eventData); }
}

namespace UnityEngine.SceneManagement
{
    public static class SceneManager
    {
        /// <summary>At the end of the frame, as the engine does.</summary>
        public static void LoadScene(string sceneName) { Engine.LoadScene(sceneName); }
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;
    using UnityEngine.EventSystems;

    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }

    public class Image : Graphic
    {
        public Sprite sprite;
        public float fillAmount = 1f;
        /// <summary>
        /// Does nothing here, whereas the engine resizes the RectTransform to the pixel size of the
        /// sprite.
        /// </summary>
        public void SetNativeSize() { }
    }

    public class Text : Graphic
    {
        public string text = string.Empty;
    }

    public class Selectable : Behaviour
    {
        public bool interactable = true;

        public Image image
        {
            // Returns an Image on the same object and adds one when there is none, whereas the
            // engine returns the target graphic as an Image and never adds a component.
            get { return GetComponent<Image>() ?? gameObject.AddComponent<Image>(); }
        }

        public bool IsInteractable() { return interactable && isActiveAndEnabled; }
    }

    public class Button : Selectable, IPointerClickHandler
    {
        public class ButtonClickedEvent : UnityEvent { }

        public ButtonClickedEvent onClick = new ButtonClickedEvent();

        /// <summary>A click counts only on an active, interactable button.</summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (IsInteractable()) onClick.Invoke();
        }
    }

    public class Slider : Selectable
    {
        public class SliderEvent : UnityEvent<float> { }

        [SerializeField] private float m_MinValue;
        [SerializeField] private float m_MaxValue = 1f;
        [SerializeField] private float m_Value;
        public SliderEvent onValueChanged = new SliderEvent();

        public float minValue { get { return m_MinValue; } set { m_MinValue = value; Set(m_Value); } }
        public float maxValue { get { return m_MaxValue; } set { m_MaxValue = value; Set(m_Value); } }
        public float value { get { return m_Value; } set { Set(value); } }

        private void Set(float input)
        {
            float clamped = Mathf.Clamp(input, m_MinValue, m_MaxValue);
            if (clamped == m_Value) return;
            m_Value = clamped;
            onValueChanged.Invoke(clamped);
        }
    }

    public class ScrollRect : Behaviour
    {
        public bool inertia = true;
        public Vector2 velocity;
        /// <summary>
        /// Plain fields here: setting verticalNormalizedPosition moves no content and leaves
        /// normalizedPosition.y unchanged, whereas in the engine both read and set the same scroll
        /// position.
        /// </summary>
        public float verticalNormalizedPosition;
        public Vector2 normalizedPosition;
    }
}

namespace TMPro
{
    using UnityEngine;
    using UnityEngine.Events;

    public class TMP_Text : Behaviour
    {
        public string text = string.Empty;
        public Color color = Color.white;
    }

    public class TextMeshPro : TMP_Text { }

    public class TextMeshProUGUI : TMP_Text { }

    public class TMP_InputField : UnityEngine.UI.Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        public class SubmitEvent : UnityEvent<string> { }

        [SerializeField] private string m_Text = string.Empty;
        public OnChangeEvent onValueChanged = new OnChangeEvent();
        public SubmitEvent onSubmit = new SubmitEvent();

        public string text
        {
            get { return m_Text; }
            set
            {
                value = value ?? string.Empty;
                if (value == m_Text) return;
                m_Text = value;
                onValueChanged.Invoke(value);
            }
        }

        /// <summary>Not in the engine's API: the player pressing Enter in the field.</summary>
        public void Submit() { onSubmit.Invoke(m_Text); }
    }
}

namespace UnityEngine
{
    /// <summary>
    /// Immediate-mode controls: what OnGUI draws is listed for the screen, and typed input reaches
    /// a control by its label (a text field takes the label drawn just before it).
    /// </summary>
    public static class GUILayout
    {
        public class Control
        {
            public string Kind, Label, Value;
        }

        private static List<Control> s_drawing = new List<Control>();
        private static string s_lastLabel = string.Empty;
        private static readonly Dictionary<string, string> s_typed = new Dictionary<string, string>();
        private static readonly HashSet<string> s_clicks = new HashSet<string>();

        /// <summary>The controls of the last frame.</summary>
        public static List<Control> Drawn { get; private set; } = new List<Control>();

        /// <summary>
        /// Type and Click are not in the engine's API. A typed text waits until a field under that
        /// label is drawn, but a queued click is cleared at the end of the frame if no button with
        /// that text was drawn in it.
        /// </summary>
        public static void Type(string label, string text) { s_typed[label] = text; }
        public static void Click(string label) { s_clicks.Add(label); }

        internal static void BeginFrame() { s_drawing = new List<Control>(); s_lastLabel = string.Empty; }
        internal static void EndFrame() { Drawn = s_drawing; s_clicks.Clear(); }

        public static void Label(string text)
        {
            s_lastLabel = text.Trim().TrimEnd(':').Trim();
            s_drawing.Add(new Control { Kind = "label", Label = text });
        }

        public static string TextField(string text)
        {
            if (s_typed.TryGetValue(s_lastLabel, out string typed))
            {
                s_typed.Remove(s_lastLabel);
                text = typed;
            }
            s_drawing.Add(new Control { Kind = "textfield", Label = s_lastLabel, Value = text });
            return text;
        }

        public static bool Button(string text)
        {
            s_drawing.Add(new Control { Kind = "button", Label = text });
            return s_clicks.Remove(text);
        }

        /// <summary>
        /// These three do nothing here and add nothing to Drawn, whereas the engine's layout
        /// inserts the space and places the controls between BeginHorizontal and EndHorizontal side
        /// by side.
        /// </summary>
        public static void Space(float pixels) { }
        public static void BeginHorizontal() { }
        public static void EndHorizontal() { }
    }
}
