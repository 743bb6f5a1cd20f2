/*
 * Tests audio mixing, music, jingles, crowd sound, camera overrides, race intro clips and replays
 * inside the test player. wake_audio builds the audio object from the AUDIO JSON on an inactive
 * object, replacing any earlier instance and creating a fresh MemCardSystem. frames advances the
 * player so ramps and coroutines can run. Camera tests build a RaceCameraPackage and inject a
 * single camera of its own by reflection, and each test destroys the package it made.
 */
using System.Collections.Generic;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.AudioSystem;
using DORNEMEX.Globals;
using DORNEMEX.Utility.MemCard;
using Newtonsoft.Json;
using RaceCameras;
using UnityEngine;
using Xunit;

public class MediaTests
{
	/// <summary>
	/// Mixers set the default volume of each bus. The jingles sit in categories 1 and 2. The tests
	/// expect jingle ids such as "Anthem" to come from the event path rather than from displayName.
	/// Ray is the default spotter.
	/// </summary>
	const string AUDIO = @"{
		'Mixers':[{'FMOD_Bus':'bus:/music','default_volume':0.9},{'FMOD_Bus':'bus:/sfx','default_volume':1.0},
			{'FMOD_Bus':'bus:/spotter','default_volume':0.5},{'FMOD_Bus':'bus:/jingle','default_volume':0.25}],
		'UILoops':[{'FMOD_Event':'event:/UI/Typing'}],
		'MusicBank':'Music','MusicSnapshot':'snapshot:/Music',
		'Jingles':{'JingleSnapshot':'snapshot:/Jingle','JingleCategories':[{},
			{'JingleInfos':[{'FMOD_Event':'event:/Jingles/Thunder'},{'FMOD_Event':'event:/Jingles/Anthem','displayName':'The Anthem'}]},
			{'JingleInfos':[{'FMOD_Event':'event:/Jingles/Banjo'}]},{},{},{},{},{},{}]},
		'EngineSounds':[],'TransmissionSounds':[],'MiscSounds':{},'MovieSound':{'FMOD_Event':'event:/Movie'},
		'MainBanks':['Master Bank'],'RacedayBanks':[],
		'SpotterBanks':[{'id':'Spotter1','FriendlyName':'Ray','Bank':'Spotter1','IsDefault':true}]}";

	// The audio object of the boot scene, woken as the engine wakes it, in a save system of its own.
	static DORNEMEXAudio wake_audio()
	{
		AppManager.SetAppRunMode(AppManager.AppRunModeType.GAME_PROJECT);
		// Any earlier instance is destroyed first, so the new object becomes the instance.
		if (DORNEMEXAudio.isInstantiated)
			Object.DestroyImmediate(DORNEMEXAudio.Instance.gameObject);
		new MemCardSystem();
		var go = new GameObject("Audio");
		// The object stays inactive while it is populated. Its Awake therefore runs on
		// SetActive(true), with the data already in place.
		go.SetActive(false);
		var audio = go.AddComponent<DORNEMEXAudio>();
		TestGame.Populate(AUDIO, audio);
		go.SetActive(true);
		return audio;
	}

	static void frames(int n)
	{
		for (int i = 0; i < n; ++i) StandInPlayer.Step();
	}

	[Fact]
	public void TheAudioSystemWakesWithEachMixerAtItsDefaultAndMapsSettingsOntoTheBuses()
	{
		wake_audio();
		var mix = DORNEMEXAudio.mixerManager;
		Assert.Equal(0.9f, mix.GetVolume(Mixer.MUSIC));
		Assert.Equal(0.5f, mix.GetVolume(Mixer.SPOTTER));
		Assert.Equal(0.25f, mix.GetVolume(Mixer.JINGLE));

		// The player's settings, made with their defaults, are put on the buses at once.
		new DORNEMEX.GameState.Settings();
		Assert.Equal(0.8f, mix.GetVolume(Mixer.EFFECTS), 4);
		Assert.Equal(0.8f, mix.GetVolume(Mixer.SPOTTER), 4);
		Assert.Equal("Ray", DORNEMEXAudio.spotterPlayer.GetCurrentSpotter());
	}

	[Fact]
	public void ACrowdCheerLeavesThePauseListenersWhenItsTrackGoes()
	{
		var pause = new DORNEMEXPauseController();
		var listeners = (System.Collections.IList)typeof(DORNEMEXPauseController).GetField("m_status_listeners", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(pause);
		var crowd = new GameObject("Crowd").AddComponent<DORNEMEXCrowdSoundController>();
		// cb_start is called by reflection to give the crowd its cheer. This is expected to add
		// exactly one pause listener, which destroying the crowd removes.
		typeof(DORNEMEXCrowdSoundController).GetMethod("cb_start", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(crowd, null);
		Assert.True(crowd.HasCrowdCheer());
		Assert.Equal(1, listeners.Count);
		Object.DestroyImmediate(crowd.gameObject);
		Assert.Equal(0, listeners.Count);
		pause.Destroy();
	}

	[Fact]
	public void ARampedVolumeTakesThreeSecondsAUnitAndANewRampStartsFromWhereTheOldOneStood()
	{
		wake_audio();
		var mix = DORNEMEXAudio.mixerManager;
		mix.SetVolume(Mixer.MUSIC, 1.0f);
		// Ramping from 1.0 to 0.4 drops 0.6, which takes 1.8 seconds at three seconds per unit.
		// After 55 frames the volume is expected to be about 0.7, halfway down.
		mix.SetVolume0to10(Mixer.MUSIC, 4, true);
		frames(55);
		Assert.Equal(0.7f, mix.GetVolume(Mixer.MUSIC), 1);

		// The new ramp starts from about 0.7, not from 0.4. Two frames in it is still near 0.7,
		// and the remaining 0.3 takes 0.9 seconds.
		mix.SetVolume0to10(Mixer.MUSIC, 10, true);
		frames(2);
		Assert.InRange(mix.GetVolume(Mixer.MUSIC), 0.65f, 0.75f);
		frames(60);
		Assert.Equal(1.0f, mix.GetVolume(Mixer.MUSIC), 3);
	}

	// The game's start, as far as it goes without league data, with a player state of its own.
	static DORNEMEX.GameState.Settings.Data player_settings()
	{
		AppManager.IsInited();
		// Steps at most 30 frames for the app to finish starting.
		for (int frame = 0; frame < 30 && !AppManager.IsInited(); ++frame)
			StandInPlayer.Step();
		// If there is no game-state proxy, or it has no player state, it is replaced with a fresh
		// one on a new save system.
		if (!DORNEMEX.GameState.GSProxy.isInstantiated || DORNEMEX.GameState.GSProxy.playerState == null)
		{
			if (DORNEMEX.GameState.GSProxy.isInstantiated)
				Object.DestroyImmediate(Object.FindObjectOfType<DORNEMEX.GameState.GSProxy>().gameObject);
			new MemCardSystem();
			DORNEMEX.GameState.GSProxy.IsInited();
		}
		for (int frame = 0; frame < 10 && DORNEMEX.GameState.GSProxy.playerState == null; ++frame)
			StandInPlayer.Step();
		return DORNEMEX.GameState.GSProxy.playerState.GetSettingsData();
	}

	[Fact]
	public void ARelativeVolumeIsAShareOfThePlayersSetting()
	{
		var settings = player_settings();
		wake_audio();
		var mix = DORNEMEXAudio.mixerManager;
		settings.sfxVolume = 8;
		mix.SetVolumeRelative(Mixer.EFFECTS, 0.5f);
		// A sfx setting of 8 gives 0.8, and half of that is 0.4. Reading the relative volume back
		// gives the 0.5 share.
		Assert.Equal(0.4f, mix.GetVolume(Mixer.EFFECTS), 4);
		Assert.Equal(0.5f, mix.GetVolumeRelative(Mixer.EFFECTS), 4);

		settings.musicVolume = 6;
		// A music setting of 6 gives 0.6, and a share of 3 is expected to still give 0.6, so it
		// does not go above the setting.
		mix.SetVolumeRelative(Mixer.MUSIC, 3f);
		Assert.Equal(0.6f, mix.GetVolume(Mixer.MUSIC), 4);
	}

	[Fact]
	public void TheJingleChoiceIsSavedByIdAndAnUnknownIdClearsIt()
	{
		wake_audio();
		var jingles = DORNEMEXAudio.jinglePlayer;
		var all = jingles.GetAllJingles();
		Assert.Equal(new[] { "None", "Anthem", "Thunder", "Banjo" }, all.ConvertAll(j => j.id));

		jingles.SetSelectedPlayerJingle("Banjo");
		// The save block is reached by reflection. Reloading an earlier block restores "Banjo"
		// after the choice was changed to "Thunder".
		var save = (IMemCardSavable)typeof(DORNEMEXJinglePlayer).GetField("m_save_data", BindingFlags.Instance | BindingFlags.NonPublic).GetValue(jingles);
		object block = save.GetSaveDataGameYearAgnostic();
		jingles.SetSelectedPlayerJingle("Thunder");
		Assert.True(save.NotifyLoadGameYearAgnostic(block));
		Assert.Equal("Banjo", jingles.GetSelectedPlayerJingle());

		// An id the player does not know sets the choice back to "None".
		jingles.SetSelectedPlayerJingle("Kazoo");
		Assert.Equal("None", jingles.GetSelectedPlayerJingle());
	}

	[Fact]
	public void TheMusicPlayerMovesOnASongAtEachStartAndRampsInAndOut()
	{
		wake_audio();
		var music = new DORNEMEXMusicPlayer(new List<string> { "event:/Music/A", "event:/Music/B", "event:/Music/C" }, null);
		var songs = music.GetMusicInfo();
		// Each start moves one song further along the list: Restart lands on the second song, and
		// Play after a stop lands on the third.
		music.Restart();
		Assert.Equal(songs[1].fmod_path, music.GetCurrentMusicInfo().fmod_path);

		// The 0.5-second stop still counts as playing while it ramps down, and it has finished
		// within 40 frames.
		music.Stop(0.5f);
		Assert.True(music.IsPlaying());
		frames(40);
		Assert.True(music.IsStopped());

		music.Play(0.5f);
		Assert.Equal(songs[2].fmod_path, music.GetCurrentMusicInfo().fmod_path);
		music.Pause(0.5f);
		frames(40);
		Assert.True(music.IsPaused());
		music.Play(0.5f);
		Assert.True(music.IsPlaying());
	}

	static void no_camera_package()
	{
		if (RaceCameraPackage.isInstantiated)
			Object.DestroyImmediate(RaceCameraPackage.Instance.gameObject);
	}

	static RaceCameraPackage camera_package(out Camera own)
	{
		no_camera_package();
		var pkg = new GameObject("RaceCameraPackage").AddComponent<RaceCameraPackage>();
		own = new GameObject("VP0").AddComponent<Camera>();
		// The package's only camera becomes the one for viewport 0.
		typeof(RaceCameraPackage).GetField("m_cameras", BindingFlags.Instance | BindingFlags.NonPublic).SetValue(pkg, new[] { own });
		return pkg;
	}

	[Fact]
	public void ACutSceneCameraTakesTheFirstViewportWhileActiveAndASecondWaitsItsTurn()
	{
		var pkg = camera_package(out Camera own);
		var changes = new List<Camera>();
		pkg.CameraObjectChangedEvent += (vp, old_cam, new_cam) => changes.Add(new_cam);

		var first = new GameObject("CutScene1");
		var first_cam = first.AddComponent<Camera>();
		first.AddComponent<CutSceneCameraOverrider>().SetCamera(first_cam);
		var second = new GameObject("CutScene2");
		var second_cam = second.AddComponent<Camera>();
		second.AddComponent<CutSceneCameraOverrider>().SetCamera(second_cam);
		frames(2);
		Camera holder = pkg.GetCamera(0);
		// Either cutscene camera may win viewport 0. While one of them holds it, the package's own
		// camera is disabled.
		Assert.True(holder == first_cam || holder == second_cam);
		Assert.False(own.enabled);

		(holder == first_cam ? first : second).SetActive(false);
		frames(1);
		Camera next = pkg.GetCamera(0);
		Assert.NotEqual(holder, next);
		Assert.True(next == first_cam || next == second_cam);

		(next == first_cam ? first : second).SetActive(false);
		// Turning off the last overrider gives the viewport back to the package's own camera at
		// once and re-enables it.
		Assert.Same(own, pkg.GetCamera(0));
		Assert.True(own.enabled);
		// Between the two, the package's own camera holds the viewport for a frame.
		Assert.Equal(new[] { holder, own, next, own }, changes);
		Object.DestroyImmediate(pkg.gameObject);
	}

	[Fact]
	public void AnAutoOverrideCameraTakesItsViewportOnceThePackageExistsAndGivesItBack()
	{
		no_camera_package();
		var cam = new GameObject("Garage").AddComponent<Camera>();
		var auto = cam.gameObject.AddComponent<CameraAutoOverride>();
		// The override exists before the package. It is expected to take viewport 0 within two
		// frames of the package appearing, and EndOverride hands it back at once.
		frames(1);
		var pkg = camera_package(out Camera own);
		frames(2);
		Assert.Same(cam, pkg.GetCamera(0));
		Assert.True(pkg.IsUsingOverride(0));

		auto.EndOverride();
		Assert.Same(own, pkg.GetCamera(0));
		Object.DestroyImmediate(pkg.gameObject);
	}

	[Fact]
	public void RaceIntroCamerasUseEachClipOnceBeforeAnyRepeatsUntilTheLibraryIsReset()
	{
		const BindingFlags own = BindingFlags.Instance | BindingFlags.NonPublic;
		var clips = new List<AnimationClip> { new AnimationClip(), new AnimationClip(), new AnimationClip() };
		var set = new RaceIntroClipLibrary.ClipSet();
		typeof(RaceIntroClipLibrary.ClipSet).GetField("m_clips", own).SetValue(set, clips);
		var lib = ScriptableObject.CreateInstance<RaceIntroClipLibrary>();
		// The clip set goes in the second slot, which the test expects FINAL to select.
		typeof(RaceIntroClipLibrary).GetField("m_clipSets", own).SetValue(lib, new[] { new RaceIntroClipLibrary.ClipSet(), set });

		for (int round = 0; round < 2; ++round)
		{
			var fresh = new HashSet<AnimationClip>();
			for (int i = 0; i < clips.Count; ++i)
				fresh.Add(lib.GetClipSet(RaceIntroClipLibrary.ClipSetType.FINAL).GetFreshClip());
			// In each round, three calls give the three clips once each. A fourth call still
			// returns one of them, and Reset starts the next round.
			Assert.Equal(clips.Count, fresh.Count);
			Assert.Contains(lib.GetClipSet(RaceIntroClipLibrary.ClipSetType.FINAL).GetFreshClip(), clips);
			lib.Reset();
		}
	}

	[Fact]
	public void AReplayedBodyFollowsItsRecordingBetweenPacketsAndHoldsWhereItFellAsleep()
	{
		var replay = new DORNEMEXReplayController();
		var go = new GameObject("Debris");
		var rb = go.AddComponent<Rigidbody>();
		var helper = (IReplayableElement)go.AddComponent(typeof(DORNEMEXReplayController).Assembly.GetType("DORNEMEXRigidBodyReplayHelper"));
		replay.Register(helper);
		// The body moves for ticks 0 to 12, with x equal to the tick. Then it stops and stays at x
		// = 20 for ticks 13 to 30.
		rb.velocity = new Vector3(60f, 0f, 0f);
		for (int tick = 0; tick <= 12; ++tick)
		{
			go.transform.position = new Vector3(tick, 0f, 0f);
			replay.NotifyFixedUpdate(tick);
		}
		rb.velocity = Vector3.zero;
		go.transform.position = new Vector3(20f, 0f, 0f);
		for (int tick = 13; tick <= 30; ++tick)
			replay.NotifyFixedUpdate(tick);

		var played = new List<float>();
		foreach (int tick in new[] { 3, 9, 12, 25 })
		{
			helper.UpdatePlayback(tick);
			played.Add(go.transform.position.x);
		}
		// Playback follows the recorded x at ticks 3, 9 and 12. At tick 25 it is expected to hold
		// the resting position of 20.
		Assert.Equal(new[] { 3f, 9f, 12f, 20f }, played);
		Object.DestroyImmediate(go);
		replay.Destroy();
	}
}
