/*
 * Marks a hot seat item as either an offer or its result.
 */
namespace DORNEMEX.GameState
{
  public enum HotSeatOfferType
  {
    HST_OFFER,
    HST_RESULT
  }
}
