using UnityEngine;

// general data structure used to hold references to gameobjects the Physics DLL will use
public class PhysDLLGameDataObjects
{
    public DORNEMEXPitStalls pit_stalls;

    public DORNEMEXCenterline centerline;

    public DORNEMEXCenterline pitline1;

    public DORNEMEXCenterline pitline2;
        
    public MGISFLine sfline;

    public HangoutZones hangout_zones;

    public pitwall_pair pitwall_1;

    public pitwall_pair pitwall_2;

    public GameObject flag_offset; // if one is present

    public GameObject ai_exceptions; // optional, if one is present

    public DORNEMEXGhostDataAsset ghostdata_asset;

    // the Compatibility Init is called when a track wants to be used with the old-style
    // physics dll interface. In such cases, this game data object needs to do some
    // work making sure it has all of the game objects it needs for the delegates
    // to pass to the native code.
    public void CompatibilityInit(HangoutZones hz, DORNEMEXGhostDataAsset gd)
    {
        // Every lookup is QUIET because a track may lack any of these objects. Code that reads
        // these fields has to cope with a missing one.
        centerline = DORNEMEXUtil.FindObjectComponent<DORNEMEXCenterline>("Centerline",
            DORNEMEXUtil.FindObjectComponentVerbosity.QUIET);

        pitline1 = DORNEMEXUtil.FindObjectComponent<DORNEMEXCenterline>("PitLine1",
            DORNEMEXUtil.FindObjectComponentVerbosity.QUIET);

        pitline2 = DORNEMEXUtil.FindObjectComponent<DORNEMEXCenterline>("PitLine2",
            DORNEMEXUtil.FindObjectComponentVerbosity.QUIET);

        pit_stalls = DORNEMEXUtil.FindObjectComponent<DORNEMEXPitStalls>("PitStalls",
            DORNEMEXUtil.FindObjectComponentVerbosity.QUIET);

        sfline = DORNEMEXUtil.FindObjectComponent<MGISFLine>("SFLine",
            DORNEMEXUtil.FindObjectComponentVerbosity.QUIET);

        // The pair object is always created, even when a wall collider is not found. Check entry
        // and exit, not the pair.
        pitwall_1 = new pitwall_pair(
            DORNEMEXUtil.FindObjectComponent<BoxCollider>("WallEntry1",
             DORNEMEXUtil.FindObjectComponentVerbosity.QUIET),
            DORNEMEXUtil.FindObjectComponent<BoxCollider>("WallExit1",
                      DORNEMEXUtil.FindObjectComponentVerbosity.QUIET) );

        pitwall_2 = new pitwall_pair(
            DORNEMEXUtil.FindObjectComponent<BoxCollider>("WallEntry2",
                              DORNEMEXUtil.FindObjectComponentVerbosity.QUIET),
            DORNEMEXUtil.FindObjectComponent<BoxCollider>("WallExit2",
                              DORNEMEXUtil.FindObjectComponentVerbosity.QUIET));

        // GameObject.Find returns null when the path is absent or the object is inactive. Tracks
        // without these optional objects leave the fields null.
        flag_offset = GameObject.Find("PhysDLLData/FlagOffset");
        ai_exceptions = GameObject.Find("PhysDLLData/AIExceptions");

        // Ghost data and hangout zones come from the caller, not from a scene lookup.
        ghostdata_asset = gd;

        hangout_zones = hz;
    }

    // ----------------[ inner class for pitwall pair ]---------------
    public class pitwall_pair
    {
        public pitwall_pair(BoxCollider _entry, BoxCollider _exit)
        {
            entry = _entry;
            exit = _exit;
        }

        public BoxCollider entry;

        public BoxCollider exit;
    } // end pitwall pair

} // end class Physics DLL Game Data Objects
