/*
 * Pairs a digital and an analog controller control type into one value whose equality and hash
 * depend on both fields together. The three constructors let either half, or both, arrive as a raw
 * int, which is cast to the enum without any range check.
 */
using UnityEngine;

using DORNEMEX.UI.MachUI;
using DORNEMEX;
using Input = DORNEMEX.Input;

namespace DORNEMEX.UI.Screens.Options_ControllerMapping
{
  public struct ControlType
  {
    public Input.ControllerDigitalControlType dig;
    public Input.ControllerAnalogControlType ana;

    private bool eq(ControlType t2)
    {
      return (dig == t2.dig && ana == t2.ana);
    }

    public ControlType(int _dig, Input.ControllerAnalogControlType _ana)
    {
      dig = (Input.ControllerDigitalControlType)_dig;
      ana = _ana;
    }

    public ControlType(Input.ControllerDigitalControlType _dig, int _ana)
    {
      dig = _dig;
      ana = (Input.ControllerAnalogControlType)_ana;
    }

    public ControlType(int _dig, int _ana)
    {
      dig = (Input.ControllerDigitalControlType)_dig;
      ana = (Input.ControllerAnalogControlType)_ana;
    }

    public static bool operator ==(ControlType t1, ControlType t2)
    {
      return t1.eq(t2);
    }
    public static bool operator !=(ControlType t1, ControlType t2)
    {
      return !t1.eq(t2);
    }

    public override bool Equals(System.Object t2)
    {
      if (!(t2 is ControlType))
      {
        return false;
      }

      return (this == (ControlType)t2);
    }

    /// <summary>
    /// XOR of the two field hashes keeps the hash consistent with eq, since equal pairs always hash
    /// alike; distinct pairs can still collide, which only slows hashed lookups.
    /// </summary>
    public override int GetHashCode()
    {
      return dig.GetHashCode() ^ ana.GetHashCode();
    }
  }
}
