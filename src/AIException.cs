/*
 * Holds per-object AI override settings: two lon values for activation and deactivation, plus nine
 * optional floats that each carry a valid flag so an unset field can be told apart from any
 * number. Unity serializes the data, and maybe_init creates it when it is null; both Awake and
 * StartEditing call it. GetBGAIExceptionObject flattens everything into a plain object of floats,
 * and each unset field becomes the -1000 sentinel.
 */
using System;
using UnityEngine;

// Used for AI
public class AIException : MonoBehaviour {
    /// <summary>
    /// A float paired with a valid flag. UnsetValue only clears the flag, so the old number stays
    /// stored, but GetValue asserts on it until SetValue is called again.
    /// </summary>
    [Serializable]
    public class OptionalFloatValue {
        [SerializeField]
        bool valid;
        [SerializeField]
        float f;
        public bool IsValid() { return valid; }
        public float GetValue() {
            DORNEMEXDebug.Assert( valid );
            return f;
        }
        public void SetValue(float f) {
            this.f = f;
            valid = true;
        }
        public void UnsetValue() {
            valid = false;
        }
    }

    [Serializable]
    public class SerializableException {
        [SerializeField] public OptionalFloatValue on_t;
        [SerializeField] public OptionalFloatValue moveout;
        [SerializeField] public OptionalFloatValue passout;
        [SerializeField] public OptionalFloatValue width;
        [SerializeField] public OptionalFloatValue push_sensitivity;
        [SerializeField] public OptionalFloatValue rightwall;
        [SerializeField] public OptionalFloatValue lookahead_f;
        [SerializeField] public OptionalFloatValue checks;
        [SerializeField] public OptionalFloatValue leftwall;

        /// <summary>
        /// The constructor gives each field a fresh, unset instance, so none of the nine is null
        /// when read.
        /// </summary>
        public SerializableException() {
            on_t                = new OptionalFloatValue();
            moveout             = new OptionalFloatValue();
            passout             = new OptionalFloatValue();
            width               = new OptionalFloatValue();
            push_sensitivity    = new OptionalFloatValue();
            rightwall           = new OptionalFloatValue();
            lookahead_f         = new OptionalFloatValue();
            checks              = new OptionalFloatValue();
            leftwall            = new OptionalFloatValue();
        }
    }

    [SerializeField] float m_on_lon = 0;
    [SerializeField] float m_off_lon = 0;
    [SerializeField] SerializableException m_exc;

    /// <summary>
    /// This only acts when the data is missing, and in that case it also zeroes both lon values.
    /// Repeated calls therefore leave existing serialized settings alone.
    /// </summary>
    void maybe_init() {
        if ( m_exc == null ) {
            m_exc = new SerializableException();
            m_off_lon = m_on_lon = 0;
        }
    }

    public void SetActivationLon( float f ) { m_on_lon = f; }
    public float GetActivationLon() { return m_on_lon; }

    public void SetDeactivationLon( float f ) { m_off_lon = f; }
    public float GetDeactivationLon() { return m_off_lon; }

    private const float SENTINEL_DEFAULT_EXCEPTION_VALUE = -1000f;
    /// <summary>
    /// Returns the live instance, so edits made through it change this component. It is null until
    /// maybe_init has run.
    /// </summary>
    public SerializableException GetExceptionData() { return m_exc; }


    void Awake() {
        maybe_init();
    }
    public void StartEditing() {
        maybe_init();
    }
    /// <summary>
    /// Example: an unset field yields -1000, and a field set to 2.5 yields 2.5.
    /// </summary>
    static float get_field( OptionalFloatValue f ) {
        if ( !f.IsValid() ) return SENTINEL_DEFAULT_EXCEPTION_VALUE;
        return f.GetValue();
    }
    /// <summary>
    /// Needs m_exc to exist, so Awake or StartEditing must have run first. The result is typed as
    /// object because BGAIExceptionObject is private to this class.
    /// </summary>
    public object GetBGAIExceptionObject() {
        var output = new BGAIExceptionObject() {
            on_lon              = m_on_lon,
            off_lon             = m_off_lon,

            on_t                = get_field( m_exc.on_t ),
            moveout             = get_field( m_exc.moveout ),
            passout             = get_field( m_exc.passout ),
            width               = get_field( m_exc.width ),
            push_sensitivity    = get_field( m_exc.push_sensitivity ),
            rightwall           = get_field( m_exc.rightwall ),
            lookahead_f         = get_field( m_exc.lookahead_f ),
            checks              = get_field( m_exc.checks ),
            leftwall            = get_field( m_exc.leftwall )
        };
        return output;
    }

    class BGAIExceptionObject {
        public float on_lon;
        public float off_lon;
        public float on_t;
        public float moveout;
        public float passout;
        public float width;
        public float push_sensitivity;
        public float rightwall;
        public float lookahead_f;
        public float checks;
        public float leftwall;
    }
}
