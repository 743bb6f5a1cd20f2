namespace DORNEMEX.AudioSystem
{
  /// <summary>
  /// These are our in-game UI sounds, those called on UI clicks.
  /// 
  /// NB:
  /// Always set the first sound ID, the value must be zero to account
  /// for default value assignments. Set the rest "manually".
  /// </summary>
  public enum UISound
  {
    /// <summary>
    /// Action must stay zero, because a UISound field that was never assigned defaults to 0 and
    /// should then play Action.
    /// </summary>
    Action = 0,

    /// <summary>
    /// Values are set explicitly so that reordering entries never changes the IDs stored in assets.
    /// </summary>
    AltAction = 1,
    Back = 2,
    Bonk = 3,
    Count = 4,

    GoalPassed = 5,
    PageFlip = 6,
    Pause = 7,
    PopupPresent = 8,
    PopupUnpresent = 9,
    PositionIncrease = 10,
    PresentBig = 11,
    PresentLong = 12,
    Present = 13,
    Purchase = 14,
    Select = 15,
    Tadah = 16,
    Unpause = 17,
    Unpresent = 18,
    Warning = 19,

    AdvanceBlock = 20,
    BlockAdvance = 21,
    BlockAppear = 22,
    BlockDisappear = 23,
    EventAppear = 24,
    OfferReceived = 25,
    PageFlipLeft = 26,
    PageFlipRight = 27,
    PhoneRing = 28,
    ScreenTransitionIn = 29,
    ScreenTransitionOut = 30,
    Tick = 31,

    Chirp = 32,
    NewsTicker = 33,

    CountFast = 34,
    InRaceUI = 35,

    Blop = 36,
    BlopLast = 37,
    MENU_DOWN = 38,
    MENU_SWITCH = 39,
    MENU_BAD_FAIL = 40,
    OPTIONS_MENU_SELECT = 41,
    Scroll01 = 42,
    ScrollBlocked = 43,
    GoodLap = 44,
    BadLap = 45,

    /// <summary>
    /// MAX is one past the last sound and can size arrays indexed by UISound. Add new sounds before
    /// it and then raise it.
    /// </summary>
    MAX = 46
  }
}
