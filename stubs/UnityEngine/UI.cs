// Stand-in for Unity's UI: graphics, images, texts, buttons, events and pointer handlers. Nothing is drawn.
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Graphic : MonoBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] bool m_RaycastTarget = true;

        public Color color
        {
            get { return m_Color; }
            set
            {
                ThrowIfDestroyed();
                m_Color = value;
            }
        }

        public bool raycastTarget
        {
            get { return m_RaycastTarget; }
            set { m_RaycastTarget = value; }
        }

        public RectTransform rectTransform
        {
            get { return (RectTransform)transform; }
        }
    }

    public class Image : Graphic
    {
        [SerializeField] Sprite m_Sprite;
        [SerializeField] float m_FillAmount = 1;

        public Sprite sprite
        {
            get { return m_Sprite; }
            set { m_Sprite = value; }
        }

        public float fillAmount
        {
            get { return m_FillAmount; }
            set { m_FillAmount = Math.Clamp(value, 0, 1); }
        }

        public void SetNativeSize()
        {
            if (m_Sprite != null)
                rectTransform.sizeDelta = m_Sprite.size;
        }
    }

    /// <summary>Preferred sizes come from the font's advances and the line count; a line is fontSize high.</summary>
    public class Text : Graphic
    {
        [SerializeField] string m_Text = "";
        [SerializeField] Font m_Font;
        [SerializeField] int m_FontSize = 14;

        public string text
        {
            get { return m_Text; }
            set { m_Text = value; }
        }

        public Font font
        {
            get { return m_Font; }
            set { m_Font = value; }
        }

        public int fontSize
        {
            get { return m_FontSize; }
            set { m_FontSize = value; }
        }

        public float preferredWidth
        {
            get
            {
                float widest = 0;
                foreach (string line in m_Text.Split('\n'))
                {
                    float width = 0;
                    foreach (char c in line)
                    {
                        CharacterInfo info;
                        m_Font.GetCharacterInfo(c, out info, m_FontSize);
                        width += info.advance;
                    }
                    widest = Math.Max(widest, width);
                }
                return widest;
            }
        }

        public float preferredHeight
        {
            get { return m_Text.Split('\n').Length * m_FontSize; }
        }
    }

    /// <summary>A click reaches onClick only while the button is active, enabled and interactable.</summary>
    public class Button : MonoBehaviour, IPointerClickHandler
    {
        [SerializeField] UnityEvent m_OnClick = new UnityEvent();
        [SerializeField] bool m_Interactable = true;

        public UnityEvent onClick
        {
            get { return m_OnClick; }
        }

        public bool interactable
        {
            get { return m_Interactable; }
            set { m_Interactable = value; }
        }

        public Image image
        {
            get { return GetComponent<Image>(); }
        }

        public void OnPointerClick(PointerEventData eventData)
        {
            // The event data is ignored, so in this stub a click from any pointer button counts,
            // while Unity's Button reacts only to the left button.
            if (isActiveAndEnabled && m_Interactable)
                m_OnClick.Invoke();
        }
    }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();

    public delegate void UnityAction<T0>(T0 arg0);

    /// <summary>
    /// Persistent calls are those the editor wires into a prefab: they are cloned with it and point at the
    /// clone's objects. Runtime listeners are not cloned.
    /// </summary>
    [Serializable]
    public class UnityEvent
    {
        [SerializeField] List<PersistentCall> m_PersistentCalls = new List<PersistentCall>();
        readonly List<UnityAction> listeners = new List<UnityAction>();

        public void AddListener(UnityAction call)
        {
            listeners.Add(call);
        }

        public void RemoveListener(UnityAction call)
        {
            listeners.Remove(call);
        }

        public void RemoveAllListeners()
        {
            listeners.Clear();
        }

        /// <summary>What the editor does when a method is picked for the event in the inspector.</summary>
        public void AddPersistentListener(UnityAction call)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method.Name });
        }

        public void AddPersistentListener(UnityAction<string> call, string argument)
        {
            m_PersistentCalls.Add(new PersistentCall { target = (Object)call.Target, method = call.Method.Name, argument = argument });
        }

        public void Invoke()
        {
            foreach (PersistentCall call in m_PersistentCalls.ToArray())
                call.Invoke();
            foreach (UnityAction listener in listeners.ToArray())
                listener();
        }
    }

    [Serializable]
    public class PersistentCall
    {
        public Object target;
        public string method;
        public string argument;

        internal void Invoke()
        {
            if (!target)
                return;
            MethodInfo m = target.GetType().GetMethod(method, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);
            m.Invoke(target, argument == null ? null : new object[] { argument });
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class PointerEventData
    {
        /// <summary>The object under the pointer.</summary>
        public GameObject pointerEnter;
        public Vector2 position;
    }

    public interface IPointerDownHandler
    {
        void OnPointerDown(PointerEventData eventData);
    }

    public interface IPointerUpHandler
    {
        void OnPointerUp(PointerEventData eventData);
    }

    public interface IPointerClickHandler
    {
        void OnPointerClick(PointerEventData eventData);
    }
}
