/*
 * Pairs a persona with a second persona, ProxyPersona, used in its place.
 */
namespace DORNEMEX.Game
{
  public struct PersonaProxy
  {
    public IPersona persona;
    public IPersona ProxyPersona;
  }
}
