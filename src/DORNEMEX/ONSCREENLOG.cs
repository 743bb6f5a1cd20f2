/*
 * Per-frame on-screen text overlay. Display appends formatted lines to a shared static buffer
 * during a frame. LateUpdate then pushes the buffer to the text component, shows the background
 * only when there is text, and clears the buffer, so each line stays visible for one frame.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;



namespace DORNEMEX
{
    public class OnScreenLog : Types.MonoPersistentSingleton<OnScreenLog>
    {
        //
        // Methods
        //
        
        protected override void Awake()
        {
            base.Awake();
            // start disabled. Can't start from start as it may be a race condition.
            gameObject.SetActive(false);
        }



        private void Start()
        {
            m_text = "";
        }



        private void Update()
        {
            m_text_ui.text = "";
        }


        
        private void LateUpdate()
        {
            m_text_ui.text = m_text;
            m_bg.enabled = (m_text!="");
            m_text = "";
        }



        [System.Diagnostics.Conditional("ENABLED")]
        static public void Display(string fmt, params object[] args)
        {
            // A newline is added to fmt before formatting, so each call adds exactly one line.
            m_text +=  string.Format(fmt + "\n", args);
        }



        //
        // Fields
        //
        
        [SerializeField]
        TextMeshProUGUI m_text_ui;
        
        
        [SerializeField]
        Image m_bg;


        static string m_text;
    }
}
