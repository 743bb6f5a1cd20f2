/*
 * Switches that turn race-flow features on or off, such as intro movie and narration, saving
 * results, stage qualifying, the default loading screen and a custom name plate, plus a PQR
 * setting.
 */
namespace DORNEMEX.GameState
{
  public struct GameStatePolicy
  {
    public bool shouldAdjustSpeedRatingBasedOnUpgrades;
    public bool canRecordFirstTrackRating;
    public bool shouldPlayRaceIntroMovie;
    public bool shouldSaveRaceResults;
    public bool shouldUseDefaultLoadingScreen;
    public bool shouldAllowStageQualifying;
    public bool shouldPlayRaceIntro;
    public bool allowRaceStories;
    public bool shouldPlayRaceNarrationIntro;
    public bool useCustomNamePlate;
    public Settings.PQRSetting pqrSetting;
  }
}
