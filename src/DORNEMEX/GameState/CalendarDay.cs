/*
 * One schedule day: weekday, its event and league with logo, and hot-seat and showcase flags with
 * the showcase display.
 */
using UnityEngine;

namespace DORNEMEX.GameState
{
  public struct CalendarDay
  {
    public DayOfWeek dayOfWeek;
    public IEventInfo todaysEvent;
    public LeagueId eventsLeague;
    public Sprite leagueLogo;
    public bool isHotSeat;
    public bool isShowcase;
    public ShowcaseDisplay showcaseDisplay;
  }
}
