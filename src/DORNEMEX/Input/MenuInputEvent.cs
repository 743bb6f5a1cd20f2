/*
 * Stores one controller's input as a fixed number of button flags and analog values, set through
 * integer indices that the two derived classes get by casting their own control enums. The array
 * sizes come from the derived constructor, and later calls index into them directly. Merge, Copy
 * and IsEqual all loop over this instance's lengths and read the other state at the same indices,
 * so the other state must have at least as many slots. A matching derived type guarantees that.
 */
using DORNEMEX;

namespace DORNEMEX.Input
{
public abstract class BaseControllerState
{
    /// <summary>
    /// The counts are fixed here and never change. Any index passed to the accessors below must be
    /// less than the matching count, or the array access throws.
    /// </summary>
    protected BaseControllerState(int num_buttons,
                                  int num_analogs)
    {
        m_buttons = new bool[num_buttons];
        m_analogs = new float[num_analogs];
    }

    protected bool get_button(int c)
    {
        return m_buttons[c];
    }

    protected void set_button(int c, bool val)
    {
        m_buttons[c] = val;
    }

    protected float get_analog(int c)
    {
        return m_analogs[c];
    }

    protected void set_analog(int c, float val)
    {
        m_analogs[c] = val;
    }

    // Clear all buttons and analogs
    public void Clear()
    {
         for (int x = 0; x < m_buttons.Length; ++x)
         {
            m_buttons[x] = false;
         }

         for (int x = 0; x < m_analogs.Length; ++x)
         {
            m_analogs[x] = 0f;
         }
    }

    /// <summary>
    /// Combines another state into this one. A button ends up pressed if either side has it
    /// pressed. An analog takes the other value only when its magnitude is strictly larger: own
    /// -0.2 with other 0.5 gives 0.5, own -0.8 with other 0.5 keeps -0.8, and equal magnitudes keep
    /// the own value.
    /// </summary>
    public void Merge(BaseControllerState s)
    {
        for (int x = 0; x < m_buttons.Length; ++x)
        {
            m_buttons[x] = m_buttons[x] || s.m_buttons[x];
        }

        for (int x = 0; x < m_analogs.Length; ++x)
        {
           if (UnityEngine.Mathf.Abs(s.m_analogs[x]) > UnityEngine.Mathf.Abs(m_analogs[x]))
           {
              m_analogs[x] = s.m_analogs[x];
           }
        }
   }

    /// <summary>
    /// Overwrites every slot with the other state's values. The loops run over this instance's
    /// lengths, so a longer source is cut short and a shorter one throws.
    /// </summary>
    public void Copy(BaseControllerState s)
    {
        for (int x = 0; x < m_buttons.Length; ++x)
        {
            m_buttons[x] = s.m_buttons[x];
        }

        for (int x = 0; x < m_analogs.Length; ++x)
        {
            m_analogs[x] = s.m_analogs[x];
        }
    }

    public bool IsEqual(BaseControllerState s)
    {
        for (int x = 0; x < m_buttons.Length; ++x)
        {
            if (m_buttons[x] != s.m_buttons[x])
            {
                return false;
            }
        }

        for (int x = 0; x < m_analogs.Length; ++x)
        {
            // Analogs count as equal while they differ by no more than 0.00390625. For example,
            // 0.5 and 0.503 match, but 0.5 and 0.505 do not.
            if (global::DORNEMEXMath.Abs((m_analogs[x] - s.m_analogs[x])) > 0.00390625f)
            {
                return false;
            }
        }

        return true; 
    }

    private bool[] m_buttons;
    private float[] m_analogs;
}



public class VirtualControllerState: BaseControllerState
{
    /// <summary>
    /// 59 button slots and 23 analog slots. Every ControllerDigitalControlType and
    /// ControllerAnalogControlType value cast to int must fall below these counts.
    /// </summary>
    public VirtualControllerState() : base(59, 23)
    {
    }

    public void SetButton(ControllerDigitalControlType c, bool val)
    {
        set_button((int)c, val);
    }

    public void SetAnalog(ControllerAnalogControlType c, float val)
    {
        set_analog((int)c, val);
    }

    public bool GetButton(ControllerDigitalControlType c)
    {
        // INVALID returns false rather than being cast to an index. SetButton has no such guard.
        if (c == ControllerDigitalControlType.INVALID)
        {
            return false;
        }
      return get_button((int)c);
   }

   public float GetAnalog(ControllerAnalogControlType c)
   {
      return get_analog((int)c);
   }
}



public class GameControllerState: BaseControllerState, IGameControllerState
{
    /// <summary>
    /// 58 button slots and 20 analog slots, indexed by the cast GameDigitalControlType and
    /// GameAnalogControlType values.
    /// </summary>
    public GameControllerState() : base(58, 20)
    {
    }

    public void SetButton(GameDigitalControlType c, bool val)
    {
        set_button((int)c, val);
    }

    public void SetAnalog(GameAnalogControlType c, float val)
    {
        set_analog((int)c, val);
    }

    public bool GetButton(GameDigitalControlType c)
    {
        return get_button((int)c);
    }

    public float GetAnalog(GameAnalogControlType c)
    {
        return get_analog((int)c);
    }
}

}
