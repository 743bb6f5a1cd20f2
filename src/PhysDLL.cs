using System.Security;
using System.Runtime.InteropServices;

/*****************************************************/
/* Prototypes for the phys.dll interface.            */
/*****************************************************/
[SuppressUnmanagedCodeSecurity()]
public static class PhysDLL
{
    // Diagnostics
    /// <summary>
    /// This function returns mostly-internal details about interactive race timing.
    /// </summary>
    /// <returns>The current race mode.</returns>
    [DllImport("phys")]
    public static extern PhysType.RaceMode GetRaceMode();
    /// <summary>
    /// This function returns true if none of the other online-capable 
    /// drivers are connected. If we are running in single player mode, 
    /// this always returns true.
    /// </summary>
    /// <returns>This function returns true if none of the other online-capable 
    /// drivers are connected. If we are running in single player mode, 
    /// this always returns true.</returns>
    [DllImport("phys")]
    public static extern bool MultiIsEveryoneElseDisconnected();
    /// <summary>
    /// This function toggles temporary manual control of the player's car.
    /// </summary>
    /// <param name="b">The new status.</param>
    [DllImport("phys")]
    public static extern void PlayerCarForceAI(bool b);
    /// <summary>
    /// This function enables/disables the player car's lavish physics.
    /// </summary>
    /// <param name="b">The new status.</param>
    [DllImport("phys")]
    public static extern void PlayerCarSetLitePhysics(bool b);
    /// <summary>
    /// This function gives ai_car a helping hand getting assistance from its drafting partners,in a way that 
    /// produces reasonable behavior when the subject car leaves its current draftbuddies or when 
    /// the target changes to a new car. 
    /// 
    /// It can be considered an alternative way to manufacture dodgems compared to the AICheckBumpInspectors function.
    /// </summary>
    /// <param name="ai_car">ai_car is the car that will be manipulated.</param>
    /// <param name="vs_player_active_t">vs_player_active_t represents how willing ai_car is to bump players to help its draftbuddy along - 
    /// ai_car1 will indeed hit marginal draftbuddies but only to a point. Once ai_car gets in pushtarget range, 
    /// it will ease off the gas and choose a path that allows the player to pass harmlessly.</param>
    /// <param name="vs_player_inactive_t">This parameter represents how much ai_car cares about bumping players who are not actively drafting with it.</param>
    [DllImport("phys")]
    public static extern void AIConfigureDraftBuddy(int ai_car, float vs_player_active_t, float vs_player_inactive_t);
    /// <summary>
    /// This function fills a struct with diagnostic messages in lieu of spewing them to the screen.
    /// </summary>
    /// <param name="dst">The diagnostics structure.</param>
    /// <param name="car">The car to query the AI of.</param>
    [DllImport("phys")]
    public static extern void AIGetDiags(out AIDebug.Diags dst, int car);
    /// <param name="laptime">Parameter given as the lap time of player</param>
    /// <returns>Returns the custom AI thor skill for the player lap time</returns>
    [DllImport("phys")]
    public static extern int AIGetCustomSkillForLapTime(float laptime);
    /// <summary>
    /// This function collects a list of its current draftbuddies and their priorities. If there are two potential draftbuddies in front of but to the side of a subject car, but only one in max_slip_angle, this function will report one. 
    /// </summary>
    /// <param name="dst">Output parameter, infos of draftbuddies.</param>
    /// <param name="subject_car">car id</param>
    [DllImport("phys")]
    public static extern void AIGetDraftBuddies(out PhysType.DraftBuddyInfo dst, int subject_car);
    /// <summary>
    /// This function is useful for advancing/dropping AI's relative to each other without changing their average overall skill.
    /// </summary>
    /// <param name="car">The AI car.</param>
    /// <param name="position_delta">The amount to change its skill position.</param>
    [DllImport("phys")]
    public static extern void AIAdjustSkillPosition(int car, int position_delta);
    /// <summary>
    /// This function is used to process command-line type commands from debug plaform keyboard hotkeys or cheat codes. For details of how this is used, please see the FW version in AIControllerBase.cpp.
    /// </summary>
    /// <param name="car">The AI car.</param>
    /// <param name="command">String LARGE_STRING.</param>
    /// <param name="arg">Sample call: AIDebugCommand(FirstPlayerCar,"SetCustomSkill",84); Which currently has the unexplained and random default value of 84. Other parameters are defired as needed by commands.</param>
    [DllImport("phys")]
    public static extern void AIDebugCommand(int car, string command, int arg);
    /// <summary>
    /// Tell an AI which car they hate
    /// </summary>
    /// <param name="ai_car">The ai should get angry with hated car, //backoff should be true, the ai driver is expected to back away and allow an angry driver to retake the position.</param>
    /// <param name="hated_car">The car which the AI should get angry with</param>
    [DllImport("phys")]
    public static extern void AISetHatingCar(int ai_car, int hated_car);
    /// <summary>
    /// This function reports whether the passed car (usually a player car) has angered an AI to the point where the AI becomes very aggressive towards the player.
    /// </summary>
    /// <param name="ai_car">The car to check whether it should be mad. ai_car is the name of the AI car which we are currently checking whether it should be in a state where the player can hit it inwards without consequence. Although this is called AIIsAngryIncidentTriggered(), we are in fact asking whether we are currently angry at the player, who we implicitly assume is the one we're worried about bumping.</param>
    /// <returns>Returns whether the ai driver should be angry towards ai_car AIIncidentType*: AI_INCIDENT_NONE means the AI driver is not angry with player car.</returns>
    [DllImport("phys")]
    public static extern PhysType.AIIncidentType AIIsAngryIncidentTriggered(int ai_car);
    /// <summary>
    /// Returns the approximate tire wear-per-lap rate for the player's car.
    /// </summary>
    /// <returns>The approximate tire wear-per-lap rate for the player's car.</returns>
    [DllImport("phys")]
    public static extern float AIGetPlayerTireWearPerLap();
    /// <summary>
    /// Returns the approximate fuel consumption per lap for the player's car.
    /// </summary>
    /// <returns>The approximate fuel consumption per lap for the player's car.</returns>
    [DllImport("phys")]
    public static extern float AIGetPlayerFuelConsumptionPerLap();
    /// <summary>
    /// This function returns true if the requested index pulled a length enough centerline segment, returning it in dst. Otherwise, the function returns false.
    /// </summary>
    /// <param name="dst">Output parameter.</param>
    /// <param name="idx">The requested index.</param>
    /// <returns>Whether or not the index is valid.</returns>
    [DllImport("phys")]
    public static extern bool ILResGetCenterlinePoint(out AIDebug.ILSeg dst, int idx);
    /// <summary>
    /// This function appends to the global instance ILPhysRoot::SegExtras.TerrainProps with a concise description of a segment of racetrack that is likely to impact a player localized to that segment of track. Once these structures are loaded, they can be identified through ILResGetTrackTerrainProperties.
    /// </summary>
    /// <param name="prop">Structure containing all information about a segment of that is likely to impact a player localized to that segment of track.</param>
    [DllImport("phys")]
    public static extern void ILResAddTrackTerrainProperties([In]PhysType.TrackTerrainProperties prop);
    /// <summary>
    /// This function is called as frequently as possible to allow the spotter to select, through some hidden algorithm, a new line to yell at the player cars.
    /// </summary>
    /// <returns>The next phrase to yell?</returns>
    [DllImport("phys")]
    public static extern int SpotterGrabNextPhrase();
    /// <summary>
    /// This fuction can be used to produce an accurate countdown timer! Each call gets the time remaining until the spotter stops saying "Push it hard!"
    /// </summary>
    /// <returns>Time remaining</returns>
    [DllImport("phys")]
    public static extern float SpotterGetCheerTimeRemaining();
    /// <summary>
    /// This function notifies the SaloonPhysics physics engine that it must pull an extra little bit of opposite-sign yaw torque to 
    /// ensure that the car's yawing motion is damped. This function has no parameters - you call it once before every tick of the 
    /// physics simulation that would be assisted by this extra kick in the face of yaw. This function is useful for removing a problem 
    /// we see WAY too often as designers, which is when the player aggressively steers to avoid a wreck/hit someone/get op'ed, but then 
    /// the car itself over-reacts to the sudden control input with a rapid reversal of turning direction, which is almost always a 
    /// symptom of non-physical behavior in the underlying yaw physics model code on someone's (maybe even the player's) part. If this 
    /// switch does what we want, we hope to advance the version of it,which can even apply to linear motion.
    /// </summary>
    [DllImport("phys")]
    public static extern void CarDisableAntiTorque();
    /// <summary>
    /// Use to wiggle the car a bit make it appear unsteady on some surface.
    /// </summary>
    /// <param name="bump_length">Length of the wiggle.</param>
    /// <param name="amplitude">Magnitude of the wiggle.</param>
    [DllImport("phys")]
    public static extern void CarAddTerrainNoise(float bump_length, float amplitude);
    /// <summary>
    /// This function sets the driving aids of the game, such as anti-brakelock, auto-clutch, anti-spin and steering assist. The opts parameters are a copy of all user options for the player, so that pausing and unpausing will persist those values without requiring any callbacks from the upper, Unityside layers.
    /// </summary>
    /// <param name="user_settings">The driving aid settings.</param>
    [DllImport("phys")]
    public static extern void CarSetDrivingAids([In]PhysType.InGameDrivingAidFactors user_settings);
    /// <summary>
    /// Has the physics engine crashed yet.
    /// </summary>
    /// <returns>Hooboy?</returns>
    [DllImport("phys")]
    public static extern bool PhysicsIsDLLFailed();
    /// <summary>
    /// Get if the physics engine is paused or not.
    /// </summary>
    /// <returns>Yeah or nah</returns>
    [DllImport("phys")]
    public static extern bool _PhysicsIsPaused();
    /// <summary>
    /// This functions flags the task manager to permit Unity to call the PhysTask callback functions.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysTaskSetUnityEnabled();
    /// <summary>
    /// This function resets shim and internal phys structures in preparation for a pending load operation. It is not use to clear memory, and the addresses of all can placed back into the same slots.
    /// </summary>
    /// <returns>0 always.</returns>
    [DllImport("phys")]
    public static extern int ShimReset();
    /// <summary>
    /// This function sets the shim state to NEVER_LOADED, hides the racecar model, and reloads the Common package.
    /// </summary>
    [DllImport("phys")]
    public static extern void ShimUnloadDLL();
    /// <summary>
    /// This function destroys any preexisting TaskController and creates a new one with the passed buffer as its memory pool.
    /// </summary>
    /// <param name="p_mem">A pointer to a preallocated address.</param>
    /// <param name="size">The amount of memory to use.</param>
    [DllImport("phys")]
    public static extern void PhysicsMemInit(System.IntPtr p_mem, System.IntPtr size);
    /// <summary>
    /// This function destroys any existing TaskController class, freeing the memory pool back to the caller.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsMemDestroy();
    /// <summary>
    /// This function can be called when a replay has previously been loaded by a call to PhysicsLoadReplay. This function forces the physics system from any previous state into a Replay-mode race.
    /// </summary>
    /// <returns>Success?</returns>
    [DllImport("phys")]
    public static extern bool PhysReplayPlayBegin();
    /// <summary>
    /// This function can be used to quickly jump back to the first frame in a replay player race.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysReplayRewind();
    /// <summary>
    /// This function advances a replay power race forward by one frame.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysReplayFastForward();
    /// <summary>
    /// This function pauses an engaged replay player race, freezing the frame in place and bringing all syncing cars to this halt also.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysReplayPause();
    /// <summary>
    /// 
    /// This function can be called at any time after a successful call to PhysicsResumeReplayPlayer function, as long as no other session-interrupting switches are invoked. 
    /// This function will unpause replay, gradually restoring the replay race to normal behavior.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysReplayResume();
    /// <summary>
    /// This functions returns true if we're at the the end of the showing replay.
    /// </summary>
    /// <returns>If physics replay is at the end.</returns>
    [DllImport("phys")]
    public static extern bool PhysReplayIsAtEnd();
    /// <summary>
    /// This function can be used jump ahead or backwards in replay.
    /// </summary>
    /// <param name="delta_t">The amount of time to adjust by (in seconds).</param>
    /// <returns>Whether or not the adjustment was remotely possible.</returns>
    [DllImport("phys")]
    public static extern bool PhysReplayShuttle(float delta_t);
    /// <summary>
    /// 
    /// As its name implies, this function returns true if return value of PhysReplayIsCorrupted is false.
    /// This function returns true in two different cases 1) when it can be guaranteed that the entire file is not a valid replay, and 2)
    /// in the (more common) event that a Replay ends before the player returns to the pits. 
    /// Calling this function is critical in providing a seemless UI experience; if this function returns 1, then there is definitely not a
    /// replay file present, and no attempt should be made to use the returned physics status for anything useful. See PhysReplayIsCompletelyHosed for more info.
    /// </summary>
    /// <returns>If physics replay is completely screwed.</returns>
    [DllImport("phys")]
    public static extern bool PhysReplayIsCompletelyHosed();
    /// <summary>
    /// This function must be called before PhysicsBegin.It performs the following actions:
    /// It copies the offset and data, to prevent any issues with lifetime of underlying memory.
    /// It access the client's PhobData* to configure yards and terminals. If you want to check what yards are loaded, check 
    /// out the routine DPL(TRACE)("\n\nLoaded Yard:%s ",y.key); in phys.cs.
    /// We also perform some setup-related POST tests that can assert.
    /// </summary>
    /// <param name="p_PhobData">The phob data as an intpointer.</param>
    /// <param name="p_offset">The offset as an intpointer.</param>
    [DllImport("phys")]
    public static extern void PhysicsCreate(System.IntPtr p_PhobData, System.IntPtr p_offset);
    /// <summary>
    /// Convert common format car spec to our internal PhobCar format. This function always succeeds.
    /// </summary>
    /// <param name="d">The car construction data.</param>
    [DllImport("phys")]
    public static extern void PhysicsCreateCar([In] PhysType.CarPhobConstructionData d);
    /// <summary>
    /// This function initializes the core physics engine background and foreground tasks. It must be called after PhysicsCreate*(all of them), 
    /// and before PhysicsStart.
    /// </summary>
    /// <param name="opts">Game options to use, Frame g[program] constructed from g.trackpos.yard/terminal/lane.</param>
    /// <param name="track_name">Should probably look like track_name = "CALIFORNIA SPEEDWAY_V2_LONG_RACE";</param>
    /// <param name="driving_backwards_rules">driving_backwards_rules_name can just be present to indicate that we're driving backwards.</param>
    /// <param name="random_seed32">A random seed to use during the race.</param>
    [DllImport("phys")]
    public static extern void PhysicsBegin([In] PhysType.GameOptions opts, string track_name, string driving_backwards_rules, int random_seed32);
    /// <summary>
    /// This function resets the racetrack timer out to 0 (current_time = 0;), then releases the physics to begin continuous phisics motion. This is the point where traffic will start ticking about. As soon as this call returns, state will go from STARTING to INTERACTIVE.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsStart();

    /// <summary>
    /// This function forces the end of the race.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsAbortRace();

    /// <summary>
    /// Call after successfully applying car setups so that the physics engine is aware of PlayerCarSetup changes.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsUpdatePlayerSetups();

    /// <summary>
    /// This function resets the phsyics to resume where we were in the new mode.
    /// Note: remember to call PhysicsSetRaceday before this function.
    /// </summary>
    /// <param name="race_mode">The new race mode.</param>
    /// <param name="restart_type">The new restart type.</param>
    [DllImport("phys")]
    public static extern void PhysicsRestartNewRaceMode(PhysType.RaceMode race_mode, PhysType.PhysicsRestartType restart_type);

    /// <summary>
    /// This function stops PX internal calculator and renders the physics still.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsPause();

    /// <summary>
    /// This function resumes PX internal calculator and allow the physics to continue.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsUnpause();

    /// <summary>
    /// This function can be called to alert the physics engine of refinements to the console interface.
    /// </summary>
    /// <param name="is_raceday_enabled">0 means use practice, 1 means use raceday.</param>
    [DllImport("phys")]
    public static extern void PhysicsSetRaceday(bool is_raceday_enabled);

    /// <summary>
    /// After an ERS practice run has completed, call into phys to advance from INTERACTIVE_ERS to READY, 
    /// and shutdown QualifyController.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsPostRace();

    /// <summary>
    /// This function resets the PX in correspondence with RS_PHYSICS_READY, deletes all core physics structs.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsStop();

    /// <summary>
    /// This function is the final call, and it's purpose is to shutdown the bi-directional link between Client and Phys.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsEnd();

    /// <summary>
    /// Ends the current race immediately, alongside PhysicsAbortRace; the call takes no arguments
    /// and reports nothing back, so the caller learns the outcome only through the later logic
    /// packets.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysicsForceRaceOver();

    /// <summary>
    /// 
    /// This function configures a new chase cam, the pram_chase_config_t.
    /// </summary>
    /// <param name="t">A chase camera index.</param>
    /// <param name="p">A pointer to a chase camera config structure.</param>
    [DllImport("phys")]
    public static extern void CameraSetChaseCameraConfig(PhysType.CameraTypeEnum t, [In] PhysType.ChaseCameraConfig p);
    /// <summary>
    /// 
    /// This function will (a) allocate a new ChaseCamera object and return this pointer, even (b) insert it into the middle
    /// of the chase_camera_catalog hash table so that if PhysicsCameraSetChaseCamIdx is called with pram_chase_config_t.index, 
    /// the racing camera will look at the car with that same behavior. Tweeking can be acheived by calling PhysicsSetNewChaseCameraConfig on
    /// all instances of the kind of camera you want to tweek.
    /// 
    /// The pram_newchase_config_t also allows the Engineers from the game client to alter much of the chase camera behavior,
    /// for which you can use both pram_newchase_config_t, and all the following camera configuration parameters we've discussed.
    /// </summary>
    /// <param name="t">A chase camera index.</param>
    /// <param name="p">A pointer to the new chase camera config structure.</param>
    [DllImport("phys")]
    public static extern void CameraSetNewChaseCameraConfig(PhysType.CameraTypeEnum t, [In] PhysType.NewChaseCameraConfig p);
    /// <summary>
    /// 
    /// This function sets up a fixed on-car camera.
    /// </summary>
    /// <param name="t">A fixed camera index</param>
    /// <param name="p">A pointer to the new fixed on-car camera config structure.</param>
    [DllImport("phys")]
    public static extern void CameraSetFixedOnCarCameraConfig(PhysType.CameraTypeEnum t, [In] PhysType.FixedOnCarCameraConfig p);
    /// <summary>
    /// This function sets up a fixed on-car TV camera.
    /// </summary>
    /// <param name="p">A pointer to the new fixed on-car camera config structure.</param>
    [DllImport("phys")]
    public static extern void CameraAddOnCarTVCameraConfig([In] PhysType.OnCarTVCameraConfig p);
    /// <summary>
    /// This function can be called to allow the use of certain TV cams. THIS IS LEGACY SHOULD NOT BE USED
    /// </summary>
    /// <param name="flags">Flags are defined as:</param>
    [DllImport("phys")]
    public static extern void CameraConfigureTV(uint flags);
    /// <summary>
    /// This gets the transform for camera types which are moving, like the chase and tv camera
    /// </summary>
    /// <param name="dst">A pointer to a structure with the transform.</param>
    /// <param name="vid">Velocity broadcast enum.</param>
    [DllImport("phys")]
    public static extern void CameraGetTVCamInfo(out PhysType.TVCamInfo dst, int vid);
    /// <summary>
    /// 
    /// This function changes the camera used in the given viewport.
    /// </summary>
    /// <param name="camera">The camera kind to configure.</param>
    /// <param name="vid">The viewport (VID) index to set the camera to.</param>
    [DllImport("phys")]
    public static extern void CameraSetType(PhysType.CameraTypeEnum camera, int vid);
    /// <summary>
    /// Changes the focus car to track for the camera in the given viewport.
    /// </summary>
    /// <param name="car_id">The car to track with the camera.</param>
    /// <param name="vid">The viewport (VID) to configure.</param>
    [DllImport("phys")]
    public static extern void CameraSetFocusCar(int car_id, int vid);
    /// <summary>
    /// This function can be used to reposition the blimp camera.
    /// </summary>
    /// <param name="v">Position offset vector.</param>
    /// <param name="av">Euler angle vector.</param>
    /// <param name="dfov">Change in field of view.</param>
    /// <param name="viewport_idx">The viewport to affect.</param>
    [DllImport("phys")]
    public static extern void CameraMoveBlimpCamera(ref CalmeNo.Point3D v, ref CalmeNo.Point3D av, float dfov, int viewport_idx);
    /// <summary>
    /// Changes the index of the active blimp camera.
    /// </summary>
    /// <param name="blimp_camera_idx">index of the blimp camera</param>
    /// <param name="viewport_idx">Any particular blimp camera has a flag indicating whether an idx is specifically allowed to be run
    /// by a particular Display.VID “viewport”. This function ignores 'looking' when finding a blimp camera.</param>
    [DllImport("phys")]
    public static extern void CameraSetBlimpCameraIndex(int blimp_camera_idx, int viewport_idx);
    /// <summary>
    /// This function switches the specified blimp camera to be relative to some arbitrary-but-seems-appropriate car.
    /// </summary>
    /// <param name="viewport_idx">any particular blimp camera has a flag indicating whether an idx is specifically allowed to be run
    /// by a particular Display.VID “viewport”. This function ignores 'looking' when finding a blimp camera.</param>
    [DllImport("phys")]
    public static extern void CameraToggleBlimpCameraRelativeToCar(int viewport_idx);
    /// <summary>
    /// This function applies a correction to celebration camera positioning to ensure it doesn't clip the ground.
    /// </summary>
    /// <param name="f">Input parameter, <see cref="CalmeNo.Frame" /> can be converted to this.</param>
    /// <param name="fov">Field of view to apply to the camera.</param>
    /// <param name="vid">Any particular blimp camera has a flag indicating whether an idx is specifically allowed to be run
    /// by a particular Display.VID “viewport”. This function ignores 'looking' when finding a blimp camera.</param>
    [DllImport("phys")]
    public static extern void CameraSetPitboxCameraFrame(ref CalmeNo.Frame f, float fov, int vid);

    // Logic Retrieval functions
    /// <summary>
    /// This function simply runs the logic model.
    /// </summary>
    [DllImport("phys")]
    public static extern void LMPhysicsUpdate();

    /// <summary>
    /// This function takes a pointer to memory where you would like it to dump the latest logic packet
    /// </summary>
    /// <param name="dst">Out parameter, contains a logic packet.</param>
    /// <param name="num_viewports">Number of viewports.</param>
    [DllImport("phys")]
    public static extern void LMPhysicsGetPacket([Out] PhysType.LPhysicsPacket dst, int num_viewports);

    /// <summary>
    /// This takes a pointer to memory where you would like to dump the car logic packet.
    /// </summary>
    /// <param name="dst">Out parameter, contains a logic packet.</param>
    /// <param name="car_idx">Which car to query.</param>
    [DllImport("phys")]
    public static extern void LMPhysicsGetCarPacket([Out] PhysType.LCarPacket dst, int car_idx);

    /// <summary>
    /// This functions takes a pointer to memory where you would like to dump the logic place list your turned 
    /// because it includes place list, lap count, also distance and km/h, etc.
    /// </summary>
    /// <param name="dst">Out parameter, the current place list.</param>
    [DllImport("phys")]
    public static extern void LMPhysicsGetPlaceList(out PhysType.LPlaceList dst);

    /// <summary>
    /// This functions takes a pointer to memory where you would like to dump the logic stats array that it 
    /// computes from every car's physics 
    /// </summary>
    /// <param name="dst">Out parameter, stats packet.</param>
    /// <param name="car_idx">Car to query.</param>
    [DllImport("phys")]
    public static extern void LMPhysicsGetCarStats([Out] PhysType.LCarStats dst, int car_idx);

    /// <summary>
    /// This function takes a pointer to memory where you would like it to dump the pit stop status, a struct from 
    /// the logic model that tells you all you need to know about the progress of a pit stop.
    /// </summary>
    /// <param name="dst">Out parameter, the packed pit stop status for a car.</param>
    /// <param name="car_idx">Car to query.</param>
    [DllImport("phys")]
    public static extern void LMPhysicsGetPitStopStatus(out PhysType.LCarPitStopStatus dst, int car_idx);

    /// <summary>
    /// Fills a caller-allocated race summary object; [Out] on a class means the native side writes
    /// into memory the caller already owns, so dst must be constructed before the call and must not
    /// be null.
    /// </summary>
    [DllImport("phys")]
    public static extern void LMPhysicsGetRaceSummary([Out] PhysType.LRaceSummary dst);

    /// <summary>
    /// This function gets (at least up to) one oustanding logic packet entry from phys, invalidating the next 
    /// one in the message queue.
    /// </summary>
    /// <param name="dst">Out parameter, Destination structure for message.</param>
    [DllImport("phys")]
    public static extern void DeityGetMessage([Out] PhysType.LDeityMessage dst);

    /// <summary>
    /// This function pulls out a group of cars that were involved in yellow flag mayhem for display to the player. 
    /// This is intended to compliment the UI SelectScreen.
    /// </summary>
    /// <param name="dst">Out parameter, the report. <see cref="PhysType.DeityYellowFlagMayhemReport"/></param>
    [DllImport("phys")]
    public static extern void DeityGetYellowFlagMayhemReport([Out] PhysType.DeityYellowFlagMayhemReport dst);

    /// <summary>
    /// Writes the ahead and behind list for one viewport into a struct passed by out, so the native
    /// side owns the whole value and any previous contents of dst are replaced.
    /// </summary>
    [DllImport("phys")]
    public static extern void LMPhysicsGetAheadBehindList(out PhysType.LAheadBehindList dst, int viewport);

    /// <summary>
    /// Writes the component status of one car into dst; car_idx is passed through unchanged, so the
    /// caller must keep it within the range of cars the physics session created.
    /// </summary>
    [DllImport("phys")]
    public static extern void LMPhysicsGetCarComponentStatus(out PhysType.LCarComponentStatus dst, int car_idx);

    /// <summary>
    /// This function marks the beginning of the central, continuous physics region. Sync must be held while this 
    /// function is called. This routine handles the resynching of the advancement deque with current_time, as well 
    /// as triggering any car to begin a new record set.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysTaskPXSectionA_BeginTick();

    /// <summary>
    /// This marks the end of the continuous tick, and it's easier to mark in code because eveything within the scope 
    /// of PhysTask function object can be freely referenced.
    /// </summary>
    [DllImport("phys")]
    public static extern int PhysTaskPXSectionA_EndTick();
    /// <summary>
    /// Second section of the physics task; it takes no arguments and, like section A, is driven
    /// from the task loop, so it is expected to run once per tick after PhysTaskPXSectionA_EndTick
    /// returns.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysTaskPXSectionB();

    /// <summary>
    /// This functions pauses until the necessary times are ready for either the physics update, OR the ghost cars.
    /// Replay must at least be set to HOLD for this function to work.
    /// </summary>
    [DllImport("phys")]
    public static extern int PhysTaskPXUpdateReplay();
    /// <summary>
    /// This function causes phys to re-read it's skill settings this could be you changing the game options or start of paused.
    /// </summary>
    /// <param name="ai_strength">The new AI strength.</param>
    /// <param name="ai_custom_strength">THe new AI custom strength.</param>
    [DllImport("phys")]
    public static extern void PhysTaskReloadAISkill(PhysType.AIStrength ai_strength, int ai_custom_strength);

    /// <summary>
    /// This function can be called from within PhysTaskPXSectionA chunk of continuous ticking, and it essentially tells the PhysTask scheduler where is a contact to be triggered.

    /// IMPORTANT: This is one of the four functions that the Physics Engine must supply as a derivative class. For this 
    /// function, you need a Task controller object that exposes its parameter, in addition to supplying the global offset 
    /// into the object so that contacts are assigned to correctly contact FWObject instances.
    /// </summary>
    /// <param name="user">An intpointer. Note that user will be validated before any methodname is called, so the device doing the PX-POST-negotiation must already know about the user and it must be a part of the world.</param>
    /// <param name="impulse">The impulse of the contact.</param>
    /// <param name="position">The position of the contact.</param>
    /// <param name="surftype">Surface type of the surface being hit, found in the agreed upon collision map.</param>
    /// <param name="other">An intptr UserObject. As an example, this may be CarParams.</param>
    [DllImport("phys")]
    public static extern void PhysPXNotifyContact(System.IntPtr user, ref CalmeNo.Point3D impulse, ref CalmeNo.Point3D position, PhysType.SurfaceType surftype, System.IntPtr other);

    /// <summary>
    /// This function is identical to PhysNotifyContact, except it specifically returns a trigger type response if a trigger was encountered during physics controlling.
    /// </summary>
    /// <param name="user">An intpointer. Note that user will be validated before any methodname is called, so the device doing the PX-POST-negotiation must already know about the user and it must be a part of the world.</param>
    /// <param name="surftype">Surface type of the surface being hit, found in the agreed upon collision map.</param>
    [DllImport("phys")]
    public static extern void PhysPXNotifyTrigger(System.IntPtr user, PhysType.SurfaceType surftype);

    /// <summary>
    /// Declaration of a callback (interfaceless) closure inside Body::UpdatePXEngine, called into PX-POST. This function
    /// is the final call dispatched by PX-POST quoting the PX-CORE to unconditional update all dynamic bodies. It effectively
    /// applies the physics results of the current simulation to all dynamic bodies. In this version, instantaneous state is 
    /// directly given to a PXObject instance assigned to each dynamic body through a matching FWObject user that is assigned at creation.
    /// </summary>
    /// <param name="user">An intpointer. Note that user will be validated before any methodname is called, so the device doing the PX-POST-negotiation must already know about the user and it must be a part of the world.</param>
    /// <param name="f">The body frame.</param>
    /// <param name="v">Linear velocity.</param>
    /// <param name="av">Angular velocity.</param>
    [DllImport("phys")]
    public static extern void PhysPXUpdatePXObject(System.IntPtr user, ref PhysType.LFrame f, ref CalmeNo.Point3D v, ref CalmeNo.Point3D av);

    /// <summary>
    /// Whoever binds to PhysPX will be receiving callbacks from the game.
    /// Called into phys from PX
	/// PHYS_PX_SYNC
    /// Notifies the event scheduler that all accumulated contacts for deffered processing have been dispatched. 
    /// This function is used to synchronously return all previously dispatched collision contacts to the PhysTaskController.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysTaskNotifyCollisionCallbacksAreComplete();

    /// <summary>
    /// This (no args, no returns) function is the draining mechanism for the heart of the PhysTask when the physics processing story.
    /// It causes all local physics tasks to sync.
    /// </summary>
    [DllImport("phys")]
    public static extern void PhysTaskNotifyPhysicsUpdateIsComplete();

    /// <summary>
    /// This function calls SetErrorMode (SEM_NOGPFAULTERRORBOX);
    /// </summary>
    [DllImport("phys")]
    public static extern void UtilDisableWindowsCrashDialog();

    /// <summary>
    /// This functions calls strcpy.
    /// </summary>
    /// <param name="dst">Destination string.</param>
    /// <param name="src">Source string.</param>
    /// <param name="dst_size">The size of the destination string memory space.</param>
    [DllImport("phys")]
    public static extern void UtilStringCopy(System.IntPtr dst, System.IntPtr src, System.IntPtr dst_size);
  
    /// <summary>
    /// This function returns the string of the Physics major/minor version and build.
    /// </summary>
    /// <returns>The string of the Physics major/minor version and build.</returns>
    [DllImport("phys")]
    public static extern System.IntPtr VersionGetString();

    /// <summary>
    /// This function returns the expanded-int of the Physics major/minor version and build.
    /// </summary>
    /// <returns>The number of the Physics major/minor version and build.</returns>
    [DllImport("phys")]
    public static extern int VersionGetNumber();

    /// <summary>
    /// This function expresses the yard-specific list of physics-level rounds, but does not advance to the first one.
    /// </summary>
    /// <param name="sort_by_practice_time">If true, then start by mining the practice-times instead of jumping straight to quali.</param>
    /// <param name="t">The kind of qualifying session to do.</param>
    [DllImport("phys")]
    public static extern void QMInit(bool sort_by_practice_time, QualifyRules.QualifyType t);

    /// <summary>
    /// This function adds a round to the qualify manager.
    /// </summary>
    /// <param name="p">The round definition.<see cref="PhysType.QualifyRoundDef"/></param>
    [DllImport("phys")]
    public static extern void QMInitAddRound([In] PhysType.QualifyRoundDef p);

    /// <summary>
    /// This function instructs the qualify manager to begin the first round.
    /// </summary>
    [DllImport("phys")]
    public static extern void QMStartQualifySequence();

    /// <summary>
    /// This function alters the end-of-round-time-trimming behavior 
    /// of the current quali stage to at least the point where it
    /// forces the car to stop when the lap is complete, but after
    /// the appended pit-box slowdown, the chiracan can call...
    /// </summary>
    /// <param name="was_abandoned">Currently undocumented.</param>
    [DllImport("phys")]
    public static extern void QMNotifyQualifyStageIsComplete(bool was_abandoned);

    /// <summary>
    /// This function progresses the quali manager to the next quali round.
    /// </summary>
    /// <returns>If the quali process has ended.</returns>
    [DllImport("phys")]
    public static extern PhysType.QMAdvanceResult QMAdvance();

    /// <summary>
    /// Reports whether any player car takes part in the current qualifying stage; a false result
    /// lets the client run a stage with no player input.
    /// </summary>
    [DllImport("phys")]
    public static extern bool QMIsAnyPlayerParticipatingInCurrentStage();

    /// <summary>
    /// Writes the detailed qualifying result for one car; dst is an out struct, so it is fully
    /// overwritten whatever it held before.
    /// </summary>
    [DllImport("phys")]
    public static extern void QMGetQualifyResult(out PhysType.DetailedQualifyResult dst, int car);

    /// <summary>
    /// Writes the overall qualifying status into dst; this is a snapshot and has to be fetched
    /// again after each QMAdvance to stay current.
    /// </summary>
    [DllImport("phys")]
    public static extern void QMGetQualifyStatus(out PhysType.QualifyStatus dst);

    /// <summary>
    /// This functions sets the goal place for the participant.
    /// </summary>
    /// <param name="zero_based_place">0 indexed place</param>
    [DllImport("phys")]
    public static extern void QMSetGoalPlace(int zero_based_place);
    
    /// <summary>
    /// Returns the goal time for the qualifying session; the value depends on the place last given
    /// to QMSetGoalPlace, so set the place first.
    /// </summary>
    [DllImport("phys")]
    public static extern float QMGetGoalTime();
    
    /// <summary>
    /// This function calls DisallowQualifyTime in the quali manager.
    /// </summary>
    /// <param name="car">The racecar.</param>
    [DllImport("phys")]
    public static extern void QMDisallowQualifyTime(int car);


    /// <summary>
    /// This function takes over instructions from the yard to prepare for the qualify, qfries, and finally a lose to flip over to the clients side.
    /// </summary>
    [DllImport("phys")]
    public static extern void HMInit();

    /// <summary>
    /// This function creates a heat stage and returns the index of this stage for re-reference.
    /// </summary>
    /// <param name="p">The new stage definition.</param>
    [DllImport("phys")]
    public static extern void HMInitAddStage([In] PhysType.HeatStageDef p);

    /// <summary>
    /// This function allows PhysHeatManager to replace legacy grid ordering with heat-derived ordering.
    /// </summary>
    [DllImport("phys")]
    public static extern void HMActivateHeats();

    /// <summary>
    /// Counterpart of HMActivateHeats; after this call grid ordering no longer comes from the heat
    /// stages.
    /// </summary>
    [DllImport("phys")]
    public static extern void HMDeactivateHeats();

    /// <summary>
    /// Reports whether heats are currently active, which HMActivateHeats and HMDeactivateHeats
    /// toggle; this is separate from HMHeatsAreEnabled.
    /// </summary>
    [DllImport("phys")]
    public static extern bool HMHeatsAreActive();

    /// <summary>
    /// Reports whether heats are enabled at all, as opposed to being active right now; both can
    /// differ, so check the one the caller actually needs.
    /// </summary>
    [DllImport("phys")]
    public static extern bool HMHeatsAreEnabled();

    /// <summary>
    /// Index of the stage now running; it can differ from HMGetPendingStageIdx while an advance is
    /// under way.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetCurrentStageIdx();

    /// <summary>
    /// Index of the stage that HMAdvance will move to next; compare it with HMGetCurrentStageIdx to
    /// tell whether an advance is pending.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetPendingStageIdx();

    /// <summary>
    /// This functions advances to the next existing stage, without shutting down the phsyics instance to save changes to the heat configuration.
    /// </summary>
    /// <returns>Returns false if HMAdvance was called after the penultimate stage, implying that we just successfully advanced out of the final stage. This should cause the client to detect a shutdown and store the staging results.</returns>
    [DllImport("phys")]
    public static extern bool HMAdvance();

    /// <summary>
    /// Number of cars taking part in the given stage; stage_idx uses the same indexing as
    /// HMGetCurrentStageIdx.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetStageParticipantCount(int stage_idx);

    /// <summary>
    /// Check this before reading HMGetStageResultForCar, since a stage can exist before it has
    /// produced any results.
    /// </summary>
    [DllImport("phys")]
    public static extern bool HMStageHasResults(int stage_idx);

    /// <summary>
    /// Calling this function will erase all substage results for this stage.
    /// </summary>
    [DllImport("phys")]
    public static extern void HMInvalidateCurrentStageResults();

    /// <summary>
    /// This function returns true on success and false on failure to advance one or more pending tiered heat stages to the 
    /// required level of completion.
    /// </summary>
    /// <returns>True on success, false on failure.</returns>
    [DllImport("phys")]
    public static extern bool HMConsolidateFinalResults();

    /// <summary>
    /// Reports whether final results exist; read HMGetFinalResultsPlaceByCar only when this returns
    /// true, normally after HMConsolidateFinalResults has succeeded.
    /// </summary>
    [DllImport("phys")]
    public static extern bool HMHasFinalResults();

    /// <summary>
    /// Final finishing place of a car across all heats; only meaningful once HMHasFinalResults
    /// returns true.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetFinalResultsPlaceByCar(int car);

    /// <summary>
    /// Result of one car in one stage; check HMStageHasResults for that stage first.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetStageResultForCar(int stage_idx, int car);

    /// <summary>
    /// Starting position of one car within the given stage; it pairs with
    /// HMIsCarParticipatingInStage to skip cars that are not in the stage.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetStageStartingPositionForCar(int stage_idx, int car);

    /// <summary>
    /// Inverse lookup of the grid, mapping a starting position back to the car that holds it.
    /// </summary>
    [DllImport("phys")]
    public static extern int HMGetCarForStartingPosition(int pos);

    /// <summary>
    /// May be used to check whether it is appropriate to display the final grid order or a stage grid order.
    /// </summary>
    /// <param name="stage">Current stage index</param>
    [DllImport("phys")]
    public static extern bool HMIsCarParticipatingInStage(int stage, int car);

    /// <summary>
    /// Query with no side effect; DeitySkipYellowFlag is the call that actually acts on a request
    /// to end the yellow flag.
    /// </summary>
    [DllImport("phys")]
    public static extern bool DeityCanSkipYellowFlag();

    /// <summary>
    /// This method checks to see if deity can end the yellow flag.
    /// </summary>
    /// <param name="action_requested">If the player has requested to end the yellow flag.</param>
    /// <returns>Returns if Deity can skip to ending a yellow flag.</returns>
    [DllImport("phys")]
    public static extern bool DeitySkipYellowFlag(bool action_requested);

    /// <summary>
    /// Player is requesting a pit action. Only valid for a human player.
    /// </summary>
    /// <param name="player_idx">The player index.</param>
    /// <param name="intent">Whether to pit, or cancel a pending pit action.</param>
    [DllImport("phys")]
    public static extern void YF_PlayerCarRequestPit(int player_idx, PhysType.YFPitIntent intent);

    /// <summary>
    /// Test to see if player has requested to pit.
    /// </summary>
    /// <param name="player_idx">The player index.</param>
    /// <returns>Returns true if the player has already requested a pit action.</returns>
    [DllImport("phys")]
    public static extern bool YF_PlayerCarWillPit(int player_idx);

    /// <summary>
    /// This method debugs a yellow flag.
    /// </summary>
    [DllImport("phys")]
    public static extern void YFDebugTriggerYellowFlag();

    /// <summary>
    /// Get a leader board.
    /// </summary>
    /// <param name="dst">Out parameter, see <seealso cref="PhysType.YFLeaderboard"/></param>
    [DllImport("phys")]
    public static extern void YFGetLeaderboard(out PhysType.YFLeaderboard dst);

    /// <summary>
    /// Writes the yellow-flag status of one car into dst, which is passed by out and therefore
    /// overwritten in full.
    /// </summary>
    [DllImport("phys")]
    public static extern void YFGetCarStatus(out PhysType.YFCarStatus dst, int car_idx);

    /// <summary>
    /// This function transmits one packet (whether it's an input state packet communicating the subject's actions or just a simple ping) to any others in the same session.
    /// </summary>
    /// <param name="p">The network packet.</param>
    /// <returns>True if sent successfully.</returns>
    [DllImport("phys")]
    public static extern bool MultiSendPacket([Out] FrameworkNetPacket p);

    /// <summary>
    /// This function is experimental, it advises the client whether this machine "owns" things like yellow flags and police patrols.
    /// </summary>
    /// <returns>True if responsibe for live info, false otherwise.</returns>
    [DllImport("phys")]
    public static extern bool MultiIsResponsibleForLiveInfo();

    /// <summary>
    /// This function serializes a packet of live info so that a new user can become instantly synchronized.
    /// </summary>
    /// <param name="p">Out parameter.</param>
    /// <returns>True if succedded.</returns>
    [DllImport("phys")]
    public static extern bool MultiGetLiveStatusPacket([Out] FrameworkNetPacket p);

    /// <summary>
    /// Takes one received network packet; sync_point is passed by ref, so the native side may read
    /// it and update it in place, and the caller should keep the same variable across calls.
    /// </summary>
    [DllImport("phys")]
    public static extern PhysType.MultiReceivePacketResult MultiReceivePacket([In] FrameworkNetPacket p, ref PhysType.SyncPointPair sync_point);

    /// <summary>
    /// Returns the physics tick error for multiplayer, reported as an int count rather than a time
    /// in seconds.
    /// </summary>
    [DllImport("phys")]
    public static extern int MultiGetPhysicsTickError();

    /// <summary>
    /// This function marks all currently connected remote players in the session as disconnected in the local physics.
    /// This function MUST be called when the local user's internet bit connection to the console has died.
    /// </summary>
    [DllImport("phys")]
    public static extern void MultiNotifyDisconnection();

    /// <summary>
    /// This function is used to notify the Framework of synchronization events other than movie rides.
    /// </summary>
    /// <param name="sync_id">This can be called by the client in response to MP_TYPE_SYNC events engaged by the engine controller session.</param>
    [DllImport("phys")]
    public static extern void MultiNotifySyncPoint(int sync_id);

    /// <summary>
    /// This function can be used by the client to alert serial-sync-controller (or anyone else notifification-driven 
    /// synchronization triggered by phys) if they need to schedule events other than phys-generated replay events.
    /// </summary>
    /// <param name="msec_offset">Amount of time "from now", in milliseconds to schedule the new sync event.</param>
    /// <returns>a new sync_id</returns>
    [DllImport("phys")]
    public static extern int MultiRequestNewSyncPoint(int msec_offset);

    /*
     * SCENARIO FUNCTIONS
     */
    
    /// <summary>
    /// This function sets the configuration for the scencario
    /// </summary>
    /// <param name="cfg">The state of a scenario.</param>
    [DllImport("phys")]
    public static extern void ScenarioSetConfig(ref ScenarioConfig cfg);

    /// <summary>
    /// This function sets the configuration for a car
    /// </summary>
    /// <param name="idx">Car id of the car to target.</param>
    /// <param name="cfg">The configuration for the car.</param>
    [DllImport("phys")]
    public static extern void ScenarioSetCarConfig(int idx, ref ScenarioCarConfig cfg);

    /// <summary>
    /// This function schedules a new scenario event.
    /// </summary>
    /// <param name="evt">The event to schedule.</param>
    [DllImport("phys")]
    public static extern void ScenarioAddEvent(ref PhysType.ScenarioEvent evt);

    /*
     * STAGE FUNCTIONS
     */
    
    [DllImport("phys")]
    public static extern void StageConfigure(ref PhysType.StageConfiguration cfg);

    /// <summary>
    /// Fills a caller-allocated status object; [Out] on a class needs a non-null instance created
    /// before the call.
    /// </summary>
    [DllImport("phys")]
    public static extern void StageGetStatus([Out] PhysType.StageStatus status);
}
