// Stand-in for Unity's UnityEngine.UI (Button, Toggle, ToggleGroup, Image, Text) and CanvasGroup: state and events only, nothing drawn, written for this game's scripts.
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine
{
    public class CanvasGroup : Behaviour
    {
        [SerializeField] float m_Alpha = 1f;
        public float alpha { get => m_Alpha; set => m_Alpha = Mathf.Clamp01(value); }
        public bool interactable = true;
        public bool blocksRaycasts = true;
    }
}

namespace UnityEngine.UI
{
    public class Selectable : UIBehaviour
    {
        public bool interactable = true;

        // Interactable and reachable by a pointer: no enabled CanvasGroup above it turns that off.
        public bool IsInteractable()
        {
            if (!interactable) return false;
            for (Transform t = transform; t != null; t = t.parent)
                foreach (var g in t.GetComponents<CanvasGroup>())
                    if (g.enabled && (!g.interactable || !g.blocksRaycasts)) return false;
            return true;
        }
    }

    public class Button : Selectable
    {
        UnityEvent m_OnClick;
        public UnityEvent onClick => m_OnClick ??= new UnityEvent();

        // Host hook: a user's click; returns false when the button could not be clicked.
        public bool Click()
        {
            if (!IsActive() || !IsInteractable()) return false;
            onClick.Invoke();
            return true;
        }
    }

    public class Toggle : Selectable
    {
        [SerializeField] bool m_IsOn;
        [SerializeField] ToggleGroup m_Group;
        UnityEvent<bool> m_OnValueChanged;
        public UnityEvent<bool> onValueChanged => m_OnValueChanged ??= new UnityEvent<bool>();

        public bool isOn
        {
            get => m_IsOn;
            set
            {
                if (m_IsOn == value) return;
                bool grouped = m_Group != null && m_Group.Has(this) && m_Group.isActiveAndEnabled;
                if (!value && grouped && !m_Group.allowSwitchOff && !m_Group.ActiveToggles().Any(t => t != this)) return;
                m_IsOn = value;
                if (value && grouped) m_Group.NotifyToggleOn(this);
                onValueChanged.Invoke(value);
            }
        }

        public ToggleGroup group
        {
            get => m_Group;
            set { m_Group?.Unregister(this); m_Group = value; if (isActiveAndEnabled) m_Group?.Register(this); }
        }

        protected override void OnEnable() => m_Group?.Register(this);
        protected override void OnDisable() => m_Group?.Unregister(this);

        // Host hook: a user's click flips the toggle; returns false when it could not be clicked.
        public bool Click()
        {
            if (!IsActive() || !IsInteractable()) return false;
            isOn = !isOn;
            return true;
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] bool m_AllowSwitchOff;
        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }
        List<Toggle> toggles;
        List<Toggle> List => toggles ??= new List<Toggle>();

        internal bool Has(Toggle t) => List.Contains(t);
        internal void Register(Toggle t) { if (!List.Contains(t)) List.Add(t); }
        internal void Unregister(Toggle t) => List.Remove(t);
        internal void NotifyToggleOn(Toggle on) { foreach (var t in List.ToArray()) if (t != on) t.isOn = false; }

        public IEnumerable<Toggle> ActiveToggles() => List.Where(t => t.isOn);
        public bool AnyTogglesOn() => List.Any(t => t.isOn);

        // Keeps exactly one toggle on unless switching off is allowed.
        protected override void Start()
        {
            var on = ActiveToggles().ToList();
            if (!allowSwitchOff && on.Count == 0 && List.Count > 0) List[0].isOn = true;
            else for (int i = 1; i < on.Count; i++) on[i].isOn = false;
        }
    }

    public class Graphic : UIBehaviour
    {
        [SerializeField] Color m_Color = Color.white;
        [SerializeField] Material m_Material;
        public virtual Color color { get => m_Color; set => m_Color = value; }
        /// <summary>
        /// With no material set, this stub makes and keeps a new material for each graphic, while
        /// Unity's Graphic returns the shared default UI material.
        /// </summary>
        public virtual Material material { get => m_Material ??= new Material((Shader)null); set => m_Material = value; }
    }

    public class Image : Graphic
    {
        [SerializeField] float m_FillAmount = 1f;
        public Sprite sprite;
        public bool preserveAspect;
        public float fillAmount { get => m_FillAmount; set => m_FillAmount = Mathf.Clamp01(value); }
    }

    public class Text : Graphic
    {
        public string text = "";
    }
}
