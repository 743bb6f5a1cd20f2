/* Stand-in for the game's native physics library phys, the car physics, AI and race simulation
   that PhysDLL.cs, DLLBridge.cs and NSExport.cs import. It simulates nothing: it loads, reports
   the version the game checks for, keeps the callbacks the game installs and the settings the
   game reads back (race mode, pause, stages, heats and the option that disables them, qualifying
   rounds, camera focus, pit requests), and answers every other query with zero, false or an
   empty structure. As the library does, it calls the game's installed create-car function for
   each car it is asked to create, so that the game makes the car's objects. */

#include <string.h>

#define VERSION_NUMBER 136	/* DLLBridge.CMemSys.EXPECTED_DLL_VERSION_NUMBER */
#define MAX_VIEWPORTS 4
#define MAX_CARS 64
#define MAX_STAGES 9
#define MAX_PLAYERS 8

/* Structures as the game lays them out. The ones this library only clears are kept as blocks of
   their size. */

typedef struct { float x, y, z; } Point3D;
typedef struct { float x, y, z, w; } Quat;
typedef struct { Point3D pos; Quat q; } LFrame;

typedef struct { Point3D pos, forward, up, v; float fov; } LCameraPage;
typedef struct { int focus_car; unsigned camera_flags; LCameraPage camera; int ahead_car0; } LViewportInfo;
typedef struct { int tick; float approximate_time_to_green; float time_to_syf; } LGameInfo;
typedef struct { LGameInfo gameinfo; LViewportInfo viewport[MAX_VIEWPORTS]; } LPhysicsPacket;

typedef struct { int stage_cnt; int end_lap[MAX_STAGES]; } StageConfiguration;
typedef struct { StageConfiguration cfg; int state; int cur_stage; int cur_stage_start_lap; int cur_stage_end_lap; } StageStatus;

typedef struct { int state; int current_round; int round_cnt; int place_required_to_advance; float time_required_to_advance; int is_time_limited; } QualifyStatus;
typedef struct { int top_n; int lap_count; int timelimit_minutes; } QualifyRoundDef;
typedef struct { int stage_type; } HeatStageDef;

typedef struct { int car_idx; int car_type; int is_player; int player_idx; } CarPhobConstructionData;

typedef struct
{
	int damage_mode, rules, field_type, heat_laps, b_main_laps, race_laps, ghost_type;
	int ai_strength, ai_custom_strength, ai_pack_spread, ai_tire_wear, ai_fuel_consumption;
	int player_tire_wear, player_tire_wear_grip_falloff, draft_influence_factor;
	float physics_wear_factor;
	int flags;
	int start_race_in_carlist_order;
} GameOptions;

#define GAME_OPTION_DANGER_DISABLE_HEATS (1 << 11)

typedef struct { int car_idx; int place; float time_from_focus_car; } LAheadBehindElement;
typedef struct { LAheadBehindElement elem[5]; } LAheadBehindList;
typedef struct { int buddies[2]; } DraftBuddyInfo;
typedef struct { int sync_id; unsigned global_time; } SyncPointPair;

typedef struct { unsigned char b[1856]; } Diags;
typedef struct { unsigned char b[24]; } ILSeg;
typedef struct { unsigned char b[4]; } TVCamInfo;
typedef struct { unsigned char b[488]; } LCarPacket;
typedef struct { unsigned char b[260]; } LPlaceList;
typedef struct { unsigned char b[40]; } LCarStats;
typedef struct { unsigned char b[12]; } LCarPitStopStatus;
typedef struct { unsigned char b[20]; } LDeityMessage;
typedef struct { unsigned char b[116]; } LCarComponentStatus;
typedef struct { unsigned char b[20]; } DetailedQualifyResult;
typedef struct { unsigned char b[1540]; } YFLeaderboard;
typedef struct { unsigned char b[28]; } YFCarStatus;
typedef struct { unsigned char b[1404]; } FrameworkNetPacket;

typedef struct TrackTerrainProperties TrackTerrainProperties;
typedef struct InGameDrivingAidFactors InGameDrivingAidFactors;
typedef struct ChaseCameraConfig ChaseCameraConfig;
typedef struct NewChaseCameraConfig NewChaseCameraConfig;
typedef struct FixedOnCarCameraConfig FixedOnCarCameraConfig;
typedef struct OnCarTVCameraConfig OnCarTVCameraConfig;
typedef struct ScenarioConfig ScenarioConfig;
typedef struct ScenarioCarConfig ScenarioCarConfig;
typedef struct ScenarioEvent ScenarioEvent;
typedef struct FrameworkDWBConfig FrameworkDWBConfig;
typedef struct ChassisInfo ChassisInfo;

/* The game's callbacks (bool is a 4-byte int, strings are char pointers). */

typedef void (*LogString_t)(const char *s);
typedef void (*AbnormallyTerminate_t)(void);
typedef int (*GhostGetLineData_t)(void *gci_dst, void *frame_dst, int max);
typedef float (*GhostGetLineTime_t)(void);
typedef void (*PitTasksNotifyInit_t)(void *src, int id);
typedef void (*PitTasksNotifyFinished_t)(int id);
typedef void (*PitTasksGet_t)(void *dst, int id);
typedef void (*PitPhobEnterPitLane_t)(int car_idx);
typedef void (*PitPhobLeavePitLane_t)(int car_idx);
typedef void (*PitPhobNearStall_t)(int car_idx);
typedef void (*PitPhobStart_t)(int car_idx, int type, float pit_time);
typedef void (*NotifyDamageRepaired_t)(int car_idx);
typedef int (*CLCountNodes_t)(int pit_idx);
typedef void (*CLGetNodes_t)(void *dst, int pit_idx, int max);
typedef void (*CLGetSFLine_t)(void *p1, void *p2);
typedef void (*CLGetPacecarInfo_t)(void *loc, void *orient, int *pit);
typedef void (*CLGetPitWall_t)(void *a, void *b, int pit, int pitwall_type);
typedef float (*PitInfoCalcRollingStartTime_t)(int is_long_intro);
typedef int (*PitInfoGetStallForCar_t)(int car_num);
typedef float (*PitInfoGetRestartIntercar_t)(void);
typedef float (*PitInfoGetPitSpeed_t)(void);
typedef float (*PitInfoGetPitSide_t)(int pit_number);
typedef float (*PitInfoCalcRollingStartLon0_t)(int is_long_intro, float t);
typedef float (*PitInfoGetFlagOffset_t)(void);
typedef int (*PitInfoDoesPacecarStartOnTrack_t)(int is_long_intro);
typedef void (*PitInfoGetPitFrameForCar_t)(void *dst, int car_num);
typedef void (*PitInfoGetStallLocOr_t)(void *loc, void *orient, int stall_idx);
typedef int (*PitInfoGetStallCount_t)(void);
typedef void *(*ValueFileTry_t)(const char *name);
typedef void (*ValueFileForget_t)(void *pfile);
typedef void *(*ValueFileTryTable_t)(void *pfile, const char *name);
typedef void *(*ValueFileTryTableByIndex_t)(void *pfile, int idx);
typedef void (*ValueTableGetName_t)(char *dst, size_t size, void *ptable);
typedef int (*ValueTableHasValue_t)(void *ptable, const char *key);
typedef float (*ValueTableGetReal_t)(void *ptable, const char *key);
typedef float (*ValueTableGetScale_t)(void *ptable, const char *key, float t);
typedef int (*ValueTableGetInt_t)(void *ptable, const char *key);
typedef void (*ValueTableGetVector3D_t)(Point3D *dst, void *ptable, const char *key);
typedef int (*ValueTableGetBool_t)(void *ptable, const char *key);
typedef void (*ValueTableGetString_t)(char *dst, size_t dst_size, void *ptable, const char *key);
typedef void *(*ValueTableTryTrackInfoTable_t)(const char *table_name);
typedef void (*ValueTableDump_t)(void *ptable);
typedef float (*OptionsGetControllerReal_t)(int controller_idx, const char *item, float current_value);
typedef int (*OptionsGetControllerBool_t)(int controller_idx, const char *item, int current_value);
typedef int (*OptionsGetPlayerBool_t)(int player_idx, const char *item, int current_value);
typedef int (*OptionsGetGameBool_t)(const char *item, int current_value);
typedef void *(*ControlGet_t)(int control_type, int controller_idx);
typedef float (*ControlReadAnalog_t)(void *ctrl);
typedef int (*ControlIsDigital_t)(void *ctrl);
typedef int (*ControlReadDigital_t)(void *ctrl);
typedef int (*ControlExists_t)(void *ctrl);
typedef void (*ControlSetRumbleForce_t)(int controller_idx, float berm, float impact, float skid, float offroad, float draft_gauge, float car_speed);
typedef void (*ControlSetForceFeedback_t)(int controller_idx, float force, float rumble, float car_speed);
typedef void (*ControlClearForces_t)(int controller_idx);
typedef void (*WorldGetSetupByCarNumber_t)(void *setup, int car_number);
typedef void (*WorldGetUpgradesByCarNumber_t)(void *up, int car_number);
typedef void (*RecordReset_t)(void);
typedef void (*RecordNewLap_t)(int car, int lap, float time, int pos);
typedef void (*RecordRaceOver_t)(int car, int laps_down, int laps_led, float racetime, int current_place);
typedef void (*RecordSetDamageReport_t)(void *src, int player_id);
typedef float (*RecordGetRecordLapTime_t)(int car);
typedef int (*TerrainQuery_t)(void *result, void *q);
typedef void (*TerrainInvalidateCookie_t)(int *cookie);
typedef int (*TerrainGetSphereIntersection_t)(void *result, void *q);
typedef int (*CreateCar_t)(LFrame *f, float mass, Point3D *inertia_tensor, Point3D *model_offset, void *user);
typedef void (*CreateGhostCar_t)(LFrame *f, Point3D *model_offset);
typedef void (*SetFrame_t)(int obj_h, LFrame *f);
typedef void (*SetModelOffset_t)(int obj_h, Point3D *model_offset);
typedef void (*SetVelocity_t)(int obj_h, Point3D *v);
typedef void (*SetAV_t)(int obj_h, Point3D *av);
typedef void (*SetMass_t)(int obj_h, float mass);
typedef void (*SetCollisionEnabled_t)(int obj_h, unsigned mask);
typedef void (*ApplyForce_t)(int obj_h, Point3D *force, Point3D *world_pos);
typedef void (*ApplyImpulse_t)(int obj_h, Point3D *impulse, Point3D *world_pos);
typedef void (*ApplyTorque_t)(int obj_h, Point3D *torque);
typedef void (*AddTriangle_t)(int argb_color, Point3D *a, Point3D *b, Point3D *c);
typedef void (*AddSphere_t)(int argb_color, Point3D *center, float rad);
typedef void (*Clear_t)(void);
typedef int (*GetOrigin_t)(void *dst, int idx);
typedef int (*GetData_t)(void *dst, int idx);
typedef void (*ConsoleRegister_t)(const char *keyspace, const char *name, void *pval, int vt);
typedef void (*NotifyGlobalEvent_t)(int e);
typedef void (*NotifyViewportEvent_t)(int vp, int e);

/* What the game has set. */

static int g_race_mode;
static int g_paused;
static StageConfiguration g_stages;
static int g_heat_count;
static int g_heat_stage;
static int g_heats_active;
static int g_heats_disabled;
static int g_qualify_rounds;
static int g_qualify_started;
static int g_focus_car[MAX_VIEWPORTS];
static int g_pit_intent[MAX_PLAYERS];

/* One slot a car: the user pointer handed to the game with the car, and the handle it returns. */
static int g_car_handle[MAX_CARS];

/* The installers are named BG<group>Install<name>Fn. */
#define INSTALL(group, type, name) \
	static type g_##name; \
	void BG##group##Install##name##Fn(type f) { g_##name = f; }

INSTALL(LOG, LogString_t, LogString)
INSTALL(LOG, AbnormallyTerminate_t, AbnormallyTerminate)
INSTALL(GHOST, GhostGetLineData_t, GhostGetLineData)
INSTALL(GHOST, GhostGetLineTime_t, GhostGetLineTime)
INSTALL(PITTASKS, PitTasksNotifyInit_t, PitTasksNotifyInit)
INSTALL(PITTASKS, PitTasksNotifyFinished_t, PitTasksNotifyFinished)
INSTALL(PITTASKS, PitTasksGet_t, PitTasksGet)
INSTALL(PITTASKS, PitPhobEnterPitLane_t, PitPhobEnterPitLane)
INSTALL(PITTASKS, PitPhobLeavePitLane_t, PitPhobLeavePitLane)
INSTALL(PITTASKS, PitPhobNearStall_t, PitPhobNearStall)
INSTALL(PITTASKS, PitPhobStart_t, PitPhobStart)
INSTALL(PITTASKS, NotifyDamageRepaired_t, NotifyDamageRepaired)
INSTALL(CL, CLCountNodes_t, CLCountNodes)
INSTALL(CL, CLGetNodes_t, CLGetNodes)
INSTALL(CL, CLGetSFLine_t, CLGetSFLine)
INSTALL(CL, CLGetPacecarInfo_t, CLGetPacecarInfo)
INSTALL(CL, CLGetPitWall_t, CLGetPitWall)
INSTALL(PITINFO, PitInfoCalcRollingStartTime_t, PitInfoCalcRollingStartTime)
INSTALL(PITINFO, PitInfoGetStallForCar_t, PitInfoGetStallForCar)
INSTALL(PITINFO, PitInfoGetRestartIntercar_t, PitInfoGetRestartIntercar)
INSTALL(PITINFO, PitInfoGetPitSpeed_t, PitInfoGetPitSpeed)
INSTALL(PITINFO, PitInfoGetPitSide_t, PitInfoGetPitSide)
INSTALL(PITINFO, PitInfoCalcRollingStartLon0_t, PitInfoCalcRollingStartLon0)
INSTALL(PITINFO, PitInfoGetFlagOffset_t, PitInfoGetFlagOffset)
INSTALL(PITINFO, PitInfoDoesPacecarStartOnTrack_t, PitInfoDoesPacecarStartOnTrack)
INSTALL(PITINFO, PitInfoGetPitFrameForCar_t, PitInfoGetPitFrameForCar)
INSTALL(PITINFO, PitInfoGetStallLocOr_t, PitInfoGetStallLocOr)
INSTALL(PITINFO, PitInfoGetStallCount_t, PitInfoGetStallCount)
INSTALL(VF, ValueFileTry_t, ValueFileTry)
INSTALL(VF, ValueFileForget_t, ValueFileForget)
INSTALL(VF, ValueFileTryTable_t, ValueFileTryTable)
INSTALL(VF, ValueFileTryTableByIndex_t, ValueFileTryTableByIndex)
INSTALL(VF, ValueTableGetName_t, ValueTableGetName)
INSTALL(VF, ValueTableHasValue_t, ValueTableHasValue)
INSTALL(VF, ValueTableGetReal_t, ValueTableGetReal)
INSTALL(VF, ValueTableGetScale_t, ValueTableGetScale)
INSTALL(VF, ValueTableGetInt_t, ValueTableGetInt)
INSTALL(VF, ValueTableGetVector3D_t, ValueTableGetVector3D)
INSTALL(VF, ValueTableGetBool_t, ValueTableGetBool)
INSTALL(VF, ValueTableGetString_t, ValueTableGetString)
INSTALL(VF, ValueTableTryTrackInfoTable_t, ValueTableTryTrackInfoTable)
INSTALL(VF, ValueTableDump_t, ValueTableDump)
INSTALL(OPT, OptionsGetControllerReal_t, OptionsGetControllerReal)
INSTALL(OPT, OptionsGetControllerBool_t, OptionsGetControllerBool)
INSTALL(OPT, OptionsGetPlayerBool_t, OptionsGetPlayerBool)
INSTALL(OPT, OptionsGetGameBool_t, OptionsGetGameBool)
INSTALL(CONTROL, ControlGet_t, ControlGet)
INSTALL(CONTROL, ControlReadAnalog_t, ControlReadAnalog)
INSTALL(CONTROL, ControlIsDigital_t, ControlIsDigital)
INSTALL(CONTROL, ControlReadDigital_t, ControlReadDigital)
INSTALL(CONTROL, ControlExists_t, ControlExists)
INSTALL(CONTROL, ControlSetRumbleForce_t, ControlSetRumbleForce)
INSTALL(CONTROL, ControlSetForceFeedback_t, ControlSetForceFeedback)
INSTALL(CONTROL, ControlClearForces_t, ControlClearForces)
INSTALL(CARDATA, WorldGetSetupByCarNumber_t, WorldGetSetupByCarNumber)
INSTALL(CARDATA, WorldGetUpgradesByCarNumber_t, WorldGetUpgradesByCarNumber)
INSTALL(RECORD, RecordReset_t, RecordReset)
INSTALL(RECORD, RecordNewLap_t, RecordNewLap)
INSTALL(RECORD, RecordRaceOver_t, RecordRaceOver)
INSTALL(RECORD, RecordSetDamageReport_t, RecordSetDamageReport)
INSTALL(RECORD, RecordGetRecordLapTime_t, RecordGetBestLapTime)
INSTALL(TERRAIN, TerrainQuery_t, TerrainQuery)
INSTALL(TERRAIN, TerrainInvalidateCookie_t, TerrainInvalidateCookie)
INSTALL(TERRAIN, TerrainGetSphereIntersection_t, TerrainGetSphereIntersection)
INSTALL(PX, CreateCar_t, CreateCar)
INSTALL(PX, CreateGhostCar_t, CreateGhostCar)
INSTALL(PX, SetFrame_t, SetFrame)
INSTALL(PX, SetModelOffset_t, SetModelOffset)
INSTALL(PX, SetVelocity_t, SetVelocity)
INSTALL(PX, SetAV_t, SetAV)
INSTALL(PX, SetMass_t, SetMass)
INSTALL(PX, SetCollisionEnabled_t, SetCollisionEnabled)
INSTALL(PX, ApplyForce_t, ApplyForce)
INSTALL(PX, ApplyImpulse_t, ApplyImpulse)
INSTALL(PX, ApplyTorque_t, ApplyTorque)
INSTALL(GFX, AddTriangle_t, AddTriangle)
INSTALL(GFX, AddSphere_t, AddSphere)
INSTALL(GFX, Clear_t, Clear)
INSTALL(TVCAM, GetOrigin_t, GetOrigin)
INSTALL(TVCAM, GetData_t, GetData)
INSTALL(CONSOLE, ConsoleRegister_t, ConsoleRegister)
INSTALL(EVENT, NotifyGlobalEvent_t, EventSend)
INSTALL(EVENT, NotifyViewportEvent_t, EventSendViewport)

/* Loading and memory */

int ShimReset(void)
{
	return 0;
}

void ShimUnloadDLL(void)
{
}

int PhysicsIsDLLFailed(void)
{
	return 0;
}

int VersionGetNumber(void)
{
	return VERSION_NUMBER;
}

const char *VersionGetString(void)
{
	return "phys stand-in 136";
}

void PhysTaskSetUnityEnabled(void)
{
}

void PhysicsMemInit(void *p_mem, size_t size)
{
	(void)p_mem;
	(void)size;
}

void PhysicsMemDestroy(void)
{
}

void UtilStringCopy(char *dst, const char *src, size_t dst_size)
{
	if (dst_size == 0)
		return;
	strncpy(dst, src, dst_size - 1);
	dst[dst_size - 1] = 0;
}

/* Race set-up */

void NS_SetChassisInfo(const ChassisInfo *p)
{
	(void)p;
}

void NS_SetDWBConfiguration(int wheel_type, const FrameworkDWBConfig *p)
{
	(void)wheel_type;
	(void)p;
}

void ILResAddTrackTerrainProperties(const TrackTerrainProperties *prop)
{
	(void)prop;
}

void CarAddTerrainNoise(float bump_length, float amplitude)
{
	(void)bump_length;
	(void)amplitude;
}

void CarSetDrivingAids(const InGameDrivingAidFactors *user_settings)
{
	(void)user_settings;
}

void StageConfigure(const StageConfiguration *cfg)
{
	g_stages = *cfg;
}

void StageGetStatus(StageStatus *status)
{
	memset(status, 0, sizeof *status);
	status->cfg = g_stages;
}

void HMInit(void)
{
	g_heat_count = 0;
	g_heat_stage = 0;
	g_heats_active = 0;
}

void HMInitAddStage(const HeatStageDef *p)
{
	(void)p;
	++g_heat_count;
}

void HMActivateHeats(void)
{
	g_heats_active = 1;
}

int HMHeatsAreEnabled(void)
{
	return g_heat_count > 0 && !g_heats_disabled;
}

int HMHeatsAreActive(void)
{
	return g_heats_active;
}

int HMGetCurrentStageIdx(void)
{
	return g_heat_stage;
}

int HMGetPendingStageIdx(void)
{
	return g_heat_stage;
}

/* Moves on one stage; false once past the last. */
int HMAdvance(void)
{
	if (g_heat_stage < g_heat_count)
		++g_heat_stage;
	return g_heat_stage < g_heat_count;
}

int HMGetStageParticipantCount(int stage_idx)
{
	(void)stage_idx;
	return 0;
}

int HMStageHasResults(int stage_idx)
{
	(void)stage_idx;
	return 0;
}

void HMInvalidateCurrentStageResults(void)
{
}

int HMConsolidateFinalResults(void)
{
	return 0;
}

int HMGetFinalResultsPlaceByCar(int car)
{
	(void)car;
	return 0;
}

int HMGetStageResultForCar(int stage_idx, int car)
{
	(void)stage_idx;
	(void)car;
	return 0;
}

int HMGetStageStartingPositionForCar(int stage_idx, int car)
{
	(void)stage_idx;
	(void)car;
	return 0;
}

int HMGetCarForStartingPosition(int pos)
{
	(void)pos;
	return 0;
}

int HMIsCarParticipatingInStage(int stage, int car)
{
	(void)stage;
	(void)car;
	return 0;
}

void QMInit(int sort_by_practice_time, int t)
{
	(void)sort_by_practice_time;
	(void)t;
	g_qualify_rounds = 0;
	g_qualify_started = 0;
}

void QMInitAddRound(const QualifyRoundDef *p)
{
	(void)p;
	++g_qualify_rounds;
}

void QMStartQualifySequence(void)
{
	g_qualify_started = 1;
}

void QMNotifyQualifyStageIsComplete(int was_abandoned)
{
	(void)was_abandoned;
}

/* QMAdvanceResult.IS_COMPLETE */
int QMAdvance(void)
{
	return 0;
}

int QMIsAnyPlayerParticipatingInCurrentStage(void)
{
	return 0;
}

void QMGetQualifyResult(DetailedQualifyResult *dst, int car)
{
	(void)car;
	memset(dst, 0, sizeof *dst);
}

/* QMState: Uninitialized, then InProgress once the sequence starts. */
void QMGetQualifyStatus(QualifyStatus *dst)
{
	memset(dst, 0, sizeof *dst);
	dst->state = g_qualify_started;
	dst->round_cnt = g_qualify_rounds;
}

void QMSetGoalPlace(int zero_based_place)
{
	(void)zero_based_place;
}

float QMGetGoalTime(void)
{
	return 0.0f;
}

void QMDisallowQualifyTime(int car)
{
	(void)car;
}

/* Race control */

void PhysicsCreateCar(const CarPhobConstructionData *d)
{
	LFrame f;
	Point3D zero;
	int car = d->car_idx;

	memset(&f, 0, sizeof f);
	f.q.w = 1.0f;
	memset(&zero, 0, sizeof zero);
	if (g_CreateCar && car >= 0 && car < MAX_CARS)
		g_car_handle[car] = g_CreateCar(&f, 0.0f, &zero, &zero, &g_car_handle[car]);
}

void PhysicsBegin(const GameOptions *opts, const char *track_name, const char *driving_backwards_rules, int random_seed32)
{
	(void)track_name;
	(void)driving_backwards_rules;
	(void)random_seed32;
	g_race_mode = 0;
	g_paused = 0;
	g_heats_disabled = (opts->flags & GAME_OPTION_DANGER_DISABLE_HEATS) != 0;
}

void PhysicsStart(void)
{
}

void PhysicsUpdatePlayerSetups(void)
{
}

void PhysicsRestartNewRaceMode(int race_mode, int restart_type)
{
	(void)restart_type;
	g_race_mode = race_mode;
}

int GetRaceMode(void)
{
	return g_race_mode;
}

void PhysicsPause(void)
{
	g_paused = 1;
}

void PhysicsUnpause(void)
{
	g_paused = 0;
}

int _PhysicsIsPaused(void)
{
	return g_paused;
}

void PhysicsSetRaceday(int is_raceday_enabled)
{
	(void)is_raceday_enabled;
}

void PhysicsPostRace(void)
{
}

void PhysicsForceRaceOver(void)
{
}

void PhysicsStop(void)
{
	memset(g_car_handle, 0, sizeof g_car_handle);
}

void PhysicsEnd(void)
{
}

void PlayerCarForceAI(int b)
{
	(void)b;
}

void PlayerCarSetLitePhysics(int b)
{
	(void)b;
}

void PhysTaskReloadAISkill(int ai_strength, int ai_custom_strength)
{
	(void)ai_strength;
	(void)ai_custom_strength;
}

/* The physics tick */

void LMPhysicsUpdate(void)
{
}

void PhysTaskPXSectionA_BeginTick(void)
{
}

int PhysTaskPXSectionA_EndTick(void)
{
	return 0;
}

void PhysTaskPXSectionB(void)
{
}

int PhysTaskPXUpdateReplay(void)
{
	return 0;
}

void PhysTaskNotifyCollisionCallbacksAreComplete(void)
{
}

void PhysTaskNotifyPhysicsUpdateIsComplete(void)
{
}

void PhysPXNotifyContact(void *user, Point3D *impulse, Point3D *position, int surftype, void *other)
{
	(void)user;
	(void)impulse;
	(void)position;
	(void)surftype;
	(void)other;
}

void PhysPXNotifyTrigger(void *user, int surftype)
{
	(void)user;
	(void)surftype;
}

void PhysPXUpdatePXObject(void *user, LFrame *f, Point3D *v, Point3D *av)
{
	(void)user;
	(void)f;
	(void)v;
	(void)av;
}

/* Logic packets */

void LMPhysicsGetPacket(LPhysicsPacket *dst, int num_viewports)
{
	int i;

	(void)num_viewports;
	memset(dst, 0, sizeof *dst);
	for (i = 0; i < MAX_VIEWPORTS; ++i)
		dst->viewport[i].focus_car = g_focus_car[i];
}

void LMPhysicsGetCarPacket(LCarPacket *dst, int car_idx)
{
	(void)car_idx;
	memset(dst, 0, sizeof *dst);
}

void LMPhysicsGetPlaceList(LPlaceList *dst)
{
	memset(dst, 0, sizeof *dst);
}

void LMPhysicsGetCarStats(LCarStats *dst, int car_idx)
{
	(void)car_idx;
	memset(dst, 0, sizeof *dst);
}

void LMPhysicsGetPitStopStatus(LCarPitStopStatus *dst, int car_idx)
{
	(void)car_idx;
	memset(dst, 0, sizeof *dst);
}

/* Every slot empty (car -1). */
void LMPhysicsGetAheadBehindList(LAheadBehindList *dst, int viewport)
{
	int i;

	(void)viewport;
	memset(dst, 0, sizeof *dst);
	for (i = 0; i < 5; ++i)
		dst->elem[i].car_idx = -1;
}

void LMPhysicsGetCarComponentStatus(LCarComponentStatus *dst, int car_idx)
{
	(void)car_idx;
	memset(dst, 0, sizeof *dst);
}

void DeityGetMessage(LDeityMessage *dst)
{
	memset(dst, 0, sizeof *dst);
}

int DeityCanSkipYellowFlag(void)
{
	return 0;
}

int DeitySkipYellowFlag(int action_requested)
{
	(void)action_requested;
	return 0;
}

/* Yellow flag */

void YF_PlayerCarRequestPit(int player_idx, int intent)
{
	if (player_idx >= 0 && player_idx < MAX_PLAYERS)
		g_pit_intent[player_idx] = intent;
}

/* YFPitIntent.PITTING */
int YF_PlayerCarWillPit(int player_idx)
{
	return player_idx >= 0 && player_idx < MAX_PLAYERS && g_pit_intent[player_idx] == 2;
}

void YFGetLeaderboard(YFLeaderboard *dst)
{
	memset(dst, 0, sizeof *dst);
}

void YFGetCarStatus(YFCarStatus *dst, int car_idx)
{
	(void)car_idx;
	memset(dst, 0, sizeof *dst);
}

/* AI and spotter */

void AIConfigureDraftBuddy(int ai_car, float vs_player_active_t, float vs_player_inactive_t)
{
	(void)ai_car;
	(void)vs_player_active_t;
	(void)vs_player_inactive_t;
}

void AIGetDiags(Diags *dst, int car)
{
	(void)car;
	memset(dst, 0, sizeof *dst);
}

int AIGetCustomSkillForLapTime(float laptime)
{
	(void)laptime;
	return 0;
}

/* No buddies (car -1). */
void AIGetDraftBuddies(DraftBuddyInfo *dst, int subject_car)
{
	(void)subject_car;
	dst->buddies[0] = -1;
	dst->buddies[1] = -1;
}

void AIAdjustSkillPosition(int car, int position_delta)
{
	(void)car;
	(void)position_delta;
}

void AIDebugCommand(int car, const char *command, int arg)
{
	(void)car;
	(void)command;
	(void)arg;
}

void AISetHatingCar(int ai_car, int hated_car)
{
	(void)ai_car;
	(void)hated_car;
}

/* AIIncidentType.None */
int AIIsAngryIncidentTriggered(int ai_car)
{
	(void)ai_car;
	return 0;
}

int ILResGetCenterlinePoint(ILSeg *dst, int idx)
{
	(void)idx;
	memset(dst, 0, sizeof *dst);
	return 0;
}

/* SpotterPhraseID.SP_NONE */
int SpotterGrabNextPhrase(void)
{
	return 0;
}

float SpotterGetCheerTimeRemaining(void)
{
	return 0.0f;
}

/* Cameras */

void CameraSetChaseCameraConfig(int t, const ChaseCameraConfig *p)
{
	(void)t;
	(void)p;
}

void CameraSetNewChaseCameraConfig(int t, const NewChaseCameraConfig *p)
{
	(void)t;
	(void)p;
}

void CameraSetFixedOnCarCameraConfig(int t, const FixedOnCarCameraConfig *p)
{
	(void)t;
	(void)p;
}

void CameraAddOnCarTVCameraConfig(const OnCarTVCameraConfig *p)
{
	(void)p;
}

void CameraConfigureTV(unsigned flags)
{
	(void)flags;
}

void CameraGetTVCamInfo(TVCamInfo *dst, int vid)
{
	(void)vid;
	memset(dst, 0, sizeof *dst);
}

void CameraSetType(int camera, int vid)
{
	(void)camera;
	(void)vid;
}

void CameraSetFocusCar(int car_id, int vid)
{
	if (vid >= 0 && vid < MAX_VIEWPORTS)
		g_focus_car[vid] = car_id;
}

void CameraMoveBlimpCamera(Point3D *v, Point3D *av, float dfov, int viewport_idx)
{
	(void)v;
	(void)av;
	(void)dfov;
	(void)viewport_idx;
}

void CameraSetBlimpCameraIndex(int blimp_camera_idx, int viewport_idx)
{
	(void)blimp_camera_idx;
	(void)viewport_idx;
}

void CameraToggleBlimpCameraRelativeToCar(int viewport_idx)
{
	(void)viewport_idx;
}

/* Replay: none is recorded. */

int PhysReplayPlayBegin(void)
{
	return 0;
}

void PhysReplayRewind(void)
{
}

void PhysReplayFastForward(void)
{
}

void PhysReplayResume(void)
{
}

int PhysReplayIsAtEnd(void)
{
	return 0;
}

int PhysReplayShuttle(float delta_t)
{
	(void)delta_t;
	return 0;
}

/* Multiplayer: no one else is connected, and nothing is sent. */

int MultiIsEveryoneElseDisconnected(void)
{
	return 1;
}

int MultiSendPacket(FrameworkNetPacket *p)
{
	memset(p, 0, sizeof *p);
	return 0;
}

int MultiIsResponsibleForLiveInfo(void)
{
	return 0;
}

int MultiGetLiveStatusPacket(FrameworkNetPacket *p)
{
	memset(p, 0, sizeof *p);
	return 0;
}

/* MultiReceivePacketResult.OK */
int MultiReceivePacket(const FrameworkNetPacket *p, SyncPointPair *sync_point)
{
	(void)p;
	(void)sync_point;
	return 0;
}

int MultiGetPhysicsTickError(void)
{
	return 0;
}

void MultiNotifyDisconnection(void)
{
}

void MultiNotifySyncPoint(int sync_id)
{
	(void)sync_id;
}

int MultiRequestNewSyncPoint(int msec_offset)
{
	(void)msec_offset;
	return 0;
}

/* Scenarios */

void ScenarioSetConfig(ScenarioConfig *cfg)
{
	(void)cfg;
}

void ScenarioSetCarConfig(int idx, ScenarioCarConfig *cfg)
{
	(void)idx;
	(void)cfg;
}

void ScenarioAddEvent(ScenarioEvent *evt)
{
	(void)evt;
}
