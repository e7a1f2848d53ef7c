// Stand-in for Unity's Toggle and ToggleGroup: isOn with onValueChanged, and a group keeping at most one toggle on.
using System;
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public class Toggle : Selectable
    {
        [Serializable] public class ToggleEvent : UnityEvent<bool> { }

        [SerializeField] private bool m_IsOn;
        [SerializeField, HideInInspector] private ToggleGroup m_Group; // a scene's toggle is in no group unless one is set: the placeholder filler leaves it empty
        public ToggleEvent onValueChanged = new ToggleEvent();

        public bool isOn { get => m_IsOn; set => Set(value, true); }
        public void SetIsOnWithoutNotify(bool value) => Set(value, false);
        public ToggleGroup group { get => m_Group; set => SetGroup(value, true); }

        protected override void OnEnable() => SetGroup(m_Group, false);
        protected override void OnDisable() => SetGroup(null, false);

        private void SetGroup(ToggleGroup newGroup, bool assign)
        {
            if (m_Group != null) m_Group.Unregister(this);
            if (assign) m_Group = newGroup;
            if (newGroup != null && IsActive())
            {
                newGroup.Register(this);
                if (m_IsOn) newGroup.NotifyToggleOn(this);
            }
        }

        private void Set(bool value, bool sendCallback)
        {
            if (m_IsOn == value) return;
            m_IsOn = value;
            if (m_Group != null && m_Group.IsActive() && IsActive() && (m_IsOn || (!m_Group.AnyTogglesOn() && !m_Group.allowSwitchOff)))
            {
                m_IsOn = true;
                m_Group.NotifyToggleOn(this, sendCallback);
            }
            if (sendCallback) onValueChanged.Invoke(m_IsOn);
        }
    }

    public class ToggleGroup : UIBehaviour
    {
        [SerializeField] private bool m_AllowSwitchOff;
        [NonSerialized] private List<Toggle> toggles;
        private List<Toggle> Toggles => toggles ??= new List<Toggle>();

        public bool allowSwitchOff { get => m_AllowSwitchOff; set => m_AllowSwitchOff = value; }

        internal void Register(Toggle t) { if (!Toggles.Contains(t)) Toggles.Add(t); }
        internal void Unregister(Toggle t) => Toggles.Remove(t);

        public void NotifyToggleOn(Toggle toggle, bool sendCallback = true)
        {
            if (toggle == null || !Toggles.Contains(toggle)) throw new ArgumentException("Toggle " + toggle + " is not part of ToggleGroup " + this);
            foreach (var t in Toggles.ToArray())
                if (t != toggle) { if (sendCallback) t.isOn = false; else t.SetIsOnWithoutNotify(false); }
        }

        public bool AnyTogglesOn() => Toggles.Exists(t => t.isOn);
    }
}
