namespace DORNEMEX.UI.Elements {
    using System;
    using UnityEngine;

    using Utility;

    using DORNEMEX.Input;
    using DORNEMEX.UI.Elements.MachElements;
    using DORNEMEX.AudioSystem;

    using TMPro;

    using UnityEngine.UI;

    using UnityEngine.EventSystems;

    public abstract class ABaseElement : MonoBehaviour, IElement
    {
        protected abstract void Start();
        protected abstract void Awake();

        //virtual to allow for this implementation to be optional in subclasses
        protected virtual void OnValidate()
        {

#if UNITY_EDITOR
            if ( !Application.isPlaying ) {
                Start();
            }
#endif
        }

        protected virtual void Element_Start() { }
        protected virtual void Element_Awake() { }
        public virtual void DoPostScreenRegister() { }
        public virtual void DoPreScreenTransitionOff() { }
        public virtual void DoPostScreenTransitionOff() { }
        public virtual void SetInputDisabled(bool in_background) { }

        public Transform GetTransform()
        {
            return this.transform;
        }
    }

    public abstract class AValuelessElement : ABaseElement
    {
        protected sealed override void Start()
        {
            Element_Start();
        }
        protected sealed override void Awake()
        {
            Element_Awake();
        }
    }

    public abstract class AElement<T> : ABaseElement, IScreenHistorySelectable
    {
        private T m_value;
        private IScreenHistorySelectionTracker m_selection_tracker;
        private CanvasGroup m_parent_canvas_group;

        private bool m_value_set { get; set; }
        protected virtual bool m_disabled { get { return false; } }
        private void check_for_unset_value(string caller)
        {
        }
        public bool element_value_has_been_set()
        {
            return m_value_set;
        }

        public event Action<T> e_onInteraction;
        public event Action<T> e_onSelected;
        public event Action<T> e_onDeselected;
        protected virtual void SetSelectionID() { }
        public virtual string GetSelectionID() { return null; }
        protected sealed override void Awake()
        {
            if ( m_value_set )
                SetSelectionID();
            Element_Awake();
        }
        protected sealed override void Start()
        {
            m_parent_canvas_group = GetComponentInParent<CanvasGroup>();
            Element_Start();
        }
        public T GetElementValue()
        {
            check_for_unset_value("GetElementValue");
            return m_value;
        }
        protected void SetElementValue(T val)
        {
            m_value = val;
            m_value_set = true;
        }
        protected void SetElementValueExplicitly(T val)
        {
            m_value = val;
            m_value_set = true;
            SetSelectionID();
        }

        protected void OnInteractionEvent()
        {
            if ( m_parent_canvas_group == null )
                m_parent_canvas_group = GetComponentInParent<CanvasGroup>();

            if(!m_parent_canvas_group.interactable)
                return;

            check_for_unset_value("TriggerInteractionEvent");

            if ( e_onInteraction != null )
                e_onInteraction.Invoke(m_value);
        }

        public virtual void SetSelectionTracker(IScreenHistorySelectionTracker sel)
        {
            m_selection_tracker = sel;
        }
        public virtual bool IsDisabled()
        {
            return m_disabled;
        }

        public virtual void OnSelect(BaseEventData d)
        {
            if ( m_selection_tracker != null)
                m_selection_tracker.SetCurrentSelection(this);

            if ( e_onSelected != null )
                e_onSelected.Invoke(m_value);
        }
        public virtual void OnDeselect(BaseEventData d)
        {
            if ( m_selection_tracker != null )
                m_selection_tracker.NotifyOfDeselection(this);

            if ( e_onDeselected != null )
                e_onDeselected.Invoke(m_value);
        }
    }

    public abstract class BaseButtonElement<T> : AElement<T>
    {
        private string m_selection_id;

        protected sealed override void SetSelectionID()
        {
            m_selection_id = GetElementValue().ToString();
        }

        public sealed override string GetSelectionID()
        {
            return m_selection_id;
        }

    }

    public abstract class AIntElement : AElement<int>
    {
    }

    public abstract class AFloatElement : AElement<float>
    {
    }

    public abstract class AStringElement : AElement<string>
    {
    }

    public abstract class ABoolElement : AElement<bool>
    {
    }

    public abstract class AButtonElement : BaseButtonElement<string>
    {
    }

    public abstract class AIntButtonElement : BaseButtonElement<int>
    {
    }
}
