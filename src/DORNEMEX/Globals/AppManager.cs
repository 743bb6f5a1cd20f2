using System;
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

using UnityEngine;

using DORNEMEX.Input;
using DORNEMEX.Types;

using DORNEMEX.Utility.Coroutines;

using DORNEMEX.Utility.FileIO;

using DORNEMEX.Utility.MemCard;
using DORNEMEX.Utility.AssetBundles;

namespace DORNEMEX.Globals
{

/// <summary>
/// Creates the persistent system objects and runs staged subsystem startup. IsInited reports when
/// startup is finished.
/// </summary>
public class AppManager : LazySingleton<AppManager>
{
	public enum AppRunModeType {
		INVALID,
		TRACK_PROJECT,
		GAME_PROJECT,
	}

	Dictionary<Type, GameObject>	m_dict;
	GameObject						m_appManager_go;
	bool							m_is_inited;
	static AppRunModeType			s_run_mode;

	void on_quit()
	{
		Destroy();
	}

	/// <summary>
	/// Runs before the splash screen, so logging exists before AppBegin and before any subsystem.
	/// </summary>
	[RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSplashScreen)]
	static void AppPreBegin()
	{
		new DORNEMEX.Debug.Log();
	}

	/// <summary>
	/// App entry point.  This is called once the scene has been loaded and all objects have Awake'd but
	/// not Start'd as this us called *without* a MonoBehavior context.
	/// </summary>
	[RuntimeInitializeOnLoadMethod]
	static void AppBegin()
	{
		// Scene Awake calls run before this, so one of them can call SetAppRunMode first.
		// Otherwise the app runs as a track project.
		if (s_run_mode == AppRunModeType.INVALID) {
			s_run_mode = AppRunModeType.TRACK_PROJECT;
		}

		new AppManager();
	}

	static string GetAppManagerObjectName()
	{
		return "DORNEMEX System Objects";
	}

	/// <summary>
	/// One object per component type. Repeating a type replaces the dictionary entry, but the
	/// earlier object stays in the scene.
	/// </summary>
	void instantiate_go<T>(string name)
	{
		GameObject go = new GameObject(name, new System.Type[]{ typeof(T) });
		m_dict[typeof(T)] = go;
	}

	IEnumerator init_game()
	{
		// Wait a frame, so that MonoBehaviour.Instance's have a chance
		// to set themselves up. This happens because "new StuffMonoBehaviour()"
		// doesn't start Start() until the frame after it's created.
		//
		// HACK: Put anything here that you suspect needs to create a 
		// MonoBehaviour singleton.
		//
		// This is extremely advantageous: It guarantees that 
		// "subsystem list order does not matter".

		yield return null;
		
		new TimeConfigurator();
		new FileManager();
		new MemCardSystem();
		new ApplicationState();
		new LoadingIndicator();
		new InputSys();
		new PlatformProxy();
		new GameYearManager();
		new PersonaAssetWarehouse();
		yield return PersonaAssetWarehouse.Setup();
		var lm = new LeagueManager();
		yield return lm.Init();
		new DORNEMEX.GameState.CareerCharacterState();
		yield return load_prefabs();
		new MoviePlayer();
		//PlatformInit should execute after everything else has initialized.
		yield return PlatformProxy.PlatformInit();

		//Clean up hierarchy for development versions.
		foreach(var go in m_dict.Values) {
			// Only objects made through instantiate_go are reparented here.
			go.transform.SetParent(m_appManager_go.transform);
		}

		// Runs after InputSys and PlatformProxy exist, because the button mashers need
		// command-line parameters and the global input system.
		add_buttonmashers();
		// IsInited turns true only after the whole sequence, button mashers included, has
		// finished.
		m_is_inited = true;
	}

	// Needed during the game's loading phase.
	public AppManager()
		: base(BaseSingletonFlags.NONE)
	{
		// Gives asynchronous loads high priority during startup.
		Application.backgroundLoadingPriority = ThreadPriority.High;
		Cursor.visible = false;

		m_appManager_go = new GameObject(GetAppManagerObjectName());
		// Survives scene loads, and so do objects parented under it.
		GameObject.DontDestroyOnLoad(m_appManager_go);
		m_dict = new Dictionary<Type, GameObject>();
		
		// Pre-package
		instantiate_go<MessageRelay>("MessageRelay");
		MessageRelay.Instance.e_OnTrueApplicationQuit += on_quit;
		instantiate_go<ErrorHandler>("ErrorHandler");
		instantiate_go<DORNEMEXCoroutineMaster>("DORNEMEXCoroutineMaster");
		
		// Post-package
		instantiate_go<AssetBundleManager>("AssetBundleManager");
		
		// The constructor returns before any subsystem exists. Use IsInited to know when startup
		// is done.
		DORNEMEXCoroutine.StartCoroutine(init_game());
	}

	public T GetManager<T>()
	{
		// Throws KeyNotFoundException for types not created through instantiate_go.
		return m_dict[typeof(T)].GetComponent<T>();
	}

	public static GameObject GetAppManagerGameObject()
	{
		return LazySingleton<AppManager>.Instance.m_appManager_go;
	}

	public static GameObject CreateSysGameObject(string name)
	{
		var go = new GameObject(name);
		go.transform.SetParent(LazySingleton<AppManager>.Instance.m_appManager_go.transform);
		return go;
	}

	public static bool IsInited()
	{
		return LazySingleton<AppManager>.Instance.m_is_inited;
	}

	public static void SetAppRunMode(AppRunModeType m)
	{
		s_run_mode = m;
	}

	public static bool AppRunModeIsGameProject()
	{
		return (s_run_mode == AppRunModeType.GAME_PROJECT);
	}

	static ResourceRequest make_resource_request(string name, bool game_year_agnostic)
	{
		if (game_year_agnostic) {
			return DORNEMEXUnityResources.LoadAsyncGameYearAgnostic(name);
		} else {
			return DORNEMEXUnityResources.LoadAsync(name);
		}
	}

	IEnumerator instantiate_prefab_as_child(string name, GameObject parent, bool game_year_agnostic)
	{
		var req = make_resource_request(name, game_year_agnostic);
		yield return req;
		
		// A missing prefab is logged and skipped, so startup continues.
		if(req.asset == null) {
			DORNEMEX.Debug.Log.LogReportFormat("AppManager: {0} is null", name);
			yield break;
		}

		var gobject = GameObject.Instantiate(req.asset) as GameObject;
		gobject.transform.SetParent(parent.transform);
	}

	IEnumerator load_prefabs()
	{
		yield return GameDataManager.CreateAsync();
		yield return DORNEMEXUnityResources.LoadAsyncResourcesFromScene("GlobalResourceScene");
	}

	IEnumerator load_late_prefabs()
	{
		yield break;
	}

	static void add_buttonmashers()
	{
		var p = PlatformProxy.platformFeatures.GetCommandLineParams();

		if (p.IsCrazyButtonMasherEnabled()) {
			add_buttonmasher(ButtonMashingInputDevice.ButtonSet.ManyButtons);
		}
		// Both flags may be set. That gives four devices, two per player.
		if (p.IsAffirmingButtonMasherEnabled()) {
			add_buttonmasher(ButtonMashingInputDevice.ButtonSet.OnlyAffirm);
		}
	}

	static void add_buttonmasher(ButtonMashingInputDevice.ButtonSet bs)
	{
		// One device per player, matching the two player slots in the input system.
		for (int i = 0; i < 2; i++) {
			var d = new ButtonMashingInputDevice(i, bs);
			var isys = InputSys.Global();
			isys.RegisterDevice(d);
			isys.GetPlayerControls(i).AssociateDevice(d);
		}
	}
}
}
