/*
 * Holds one untyped payload per UI data element. SetPayload stores any value in m_payload as an
 * object, and GetPayload casts it back. A read must therefore use the type that was stored, or the
 * cast throws.
 */
using System;
using UnityEngine;

using DORNEMEX.GameState;

namespace DORNEMEX.UI.Elements.MachElements
{
    public abstract class AMachDataElement
    {
        // #####
        // member data
        // #####
        protected System.Object m_payload;

        // #####
        // public methods
        // #####
        // #####            
        // terminal setters methods
        // #####

        public virtual void SetPayload<T>(T payload)
        {
            m_payload = payload;
        }

        // #####            
        // terminal getters methods
        // #####

        public virtual T GetPayload<T>()
        {
            return (T)m_payload;
        }
    }
}
