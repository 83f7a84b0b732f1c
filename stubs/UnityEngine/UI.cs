// Stands in for the Unity engine's UI: UnityEvents, the EventSystem, Canvas, CanvasGroup, Graphic/Image/Text, Button, Toggle, ScrollRect.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.EventSystems;

namespace UnityEngine.Events
{
    public delegate void UnityAction();
    public delegate void UnityAction<T0>(T0 arg0);

    [Serializable]
    public abstract class UnityEventBase
    {
        // Inspector wiring (target component, method name); copied and remapped by Instantiate.
        internal List<(Object target, string method)> persistent = new List<(Object, string)>();
        internal void AddPersistent(Object target, string method) => persistent.Add((target, method));
        protected void InvokePersistent(object arg)
        {
            foreach (var (t, m) in persistent.ToArray())
                if (t) Engine.Send(t, m, arg);
        }
        internal UnityEventBase Clone(Dictionary<Object, Object> map)
        {
            var c = (UnityEventBase)Activator.CreateInstance(GetType(), true);
            foreach (var (t, m) in persistent) c.persistent.Add((t != null && map.TryGetValue(t, out var n) ? n : t, m));
            return c;
        }
    }

    [Serializable]
    public class UnityEvent : UnityEventBase
    {
        [NonSerialized] List<UnityAction> calls = new List<UnityAction>();
        public void AddListener(UnityAction a) => calls.Add(a);
        public void Invoke()
        {
            InvokePersistent(null);
            foreach (var a in calls.ToArray()) a();
        }
    }

    [Serializable]
    public class UnityEvent<T0> : UnityEventBase
    {
        [NonSerialized] List<UnityAction<T0>> calls = new List<UnityAction<T0>>();
        public void AddListener(UnityAction<T0> a) => calls.Add(a);
        public void Invoke(T0 arg)
        {
            InvokePersistent(arg);
            foreach (var a in calls.ToArray()) a(arg);
        }
    }
}

namespace UnityEngine.EventSystems
{
    public class UIBehaviour : MonoBehaviour
    {
        protected virtual void Awake() { }
        protected virtual void OnEnable() { }
        protected virtual void OnDisable() { }
        public virtual bool IsActive() => isActiveAndEnabled;
    }

    public class EventSystem : UIBehaviour
    {
        static EventSystem _current, fallback;
        /// <summary>
        /// With no enabled EventSystem, this stub hands back a spare instance, while Unity's
        /// current is then null.
        /// </summary>
        public static EventSystem current => _current ? _current : fallback ?? (fallback = new EventSystem());
        // A pointer is over the UI only during the frame of a host tap on a Button or Toggle.
        public bool IsPointerOverGameObject() => Engine.inTap || Engine.frame == Engine.tapFrame;
        /// <summary>
        /// The pointer id is ignored.
        /// </summary>
        public bool IsPointerOverGameObject(int pointerId) => IsPointerOverGameObject();
        protected override void OnEnable() { _current = this; }
        protected override void OnDisable() { if (_current == this) _current = null; }
        internal static void Reset() { _current = null; }
    }
}

namespace UnityEngine
{
    public sealed class Canvas : Behaviour { }

    public sealed class CanvasGroup : Behaviour
    {
        public float alpha = 1;
        public bool interactable = true, blocksRaycasts = true, ignoreParentGroups;
    }
}

namespace UnityEngine.UI
{
    using UnityEngine.Events;

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        public virtual Material material { get => m_Material; set => m_Material = value; }
        public RectTransform rectTransform => transform as RectTransform;
        public virtual void SetNativeSize() { }
    }

    public class MaskableGraphic : Graphic { }

    public class Image : MaskableGraphic
    {
        [SerializeField] Sprite m_Sprite;
        /// <summary>
        /// Any value is stored as given, while Unity clamps fillAmount to 0–1.
        /// </summary>
        public float fillAmount = 1;
        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
        // Sprites carry no pixels here: each one's native size is 100x100.
        public override void SetNativeSize()
        {
            if (m_Sprite != null && rectTransform != null) rectTransform.sizeDelta = new Vector2(100, 100);
        }
    }

    public class Text : MaskableGraphic
    {
        [SerializeField] string m_Text = "";
        public virtual string text { get => m_Text; set => m_Text = value ?? ""; }
    }

    public class Selectable : UIBehaviour
    {
        [SerializeField] bool m_Interactable = true;
        public bool interactable { get => m_Interactable; set => m_Interactable = value; }
        // Interactable itself and under every CanvasGroup above it, as a tap would find it.
        public virtual bool IsInteractable()
        {
            if (!m_Interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
            {
                // A disabled CanvasGroup still blocks here, while Unity's Selectable skips groups
                // that are not enabled.
                var g = t.gameObject.GetComponent<CanvasGroup>();
                if (g != null)
                {
                    if (!g.interactable) return false;
                    if (g.ignoreParentGroups) break;
                }
            }
            return true;
        }
    }

    public class Button : Selectable
    {
        [Serializable] public class ButtonClickedEvent : UnityEvent { }
        [SerializeField] ButtonClickedEvent m_OnClick = new ButtonClickedEvent();
        public ButtonClickedEvent onClick => m_OnClick;
        internal void Press() { if (IsActive() && IsInteractable()) m_OnClick.Invoke(); }
    }

    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value); }
        void Set(bool value)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.isActiveAndEnabled && IsActive())
            {
                if (m_IsOn || !m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)
                {
                    m_IsOn = true;
                    m_Group.NotifyToggleOn(this);
                }
            }
            onValueChanged.Invoke(m_IsOn);
        }
        internal void Press() { if (IsActive() && IsInteractable()) isOn = !isOn; }
        protected override void OnEnable() { if (m_Group != null) { m_Group.Register(this); if (m_IsOn) m_Group.NotifyToggleOn(this); } }
        protected override void OnDisable() { if (m_Group != null) m_Group.Unregister(this); }
    }

    public class ToggleGroup : UIBehaviour
    {
        public bool allowSwitchOff;
        [NonSerialized] readonly List<Toggle> toggles = new List<Toggle>();
        internal void Register(Toggle t) { if (!toggles.Contains(t)) toggles.Add(t); }
        internal void Unregister(Toggle t) => toggles.Remove(t);
        public void NotifyToggleOn(Toggle t)
        {
            // A toggle that is not in the group is not rejected here, while Unity throws an
            // ArgumentException.
            foreach (var o in toggles.ToArray()) if (o != t) o.isOn = false;
        }
        public bool AnyTogglesOn() => toggles.Any(t => t.isOn);
    }

    public class ScrollRect : UIBehaviour
    {
        /// <summary>
        /// This is a plain field, so setting it moves no content, unlike Unity's ScrollRect.
        /// </summary>
        public float horizontalNormalizedPosition;
    }
}
