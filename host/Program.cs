// The start: does the Unity player's part for the game's code and no more. It runs the game's
// [RuntimeInitializeOnLoadMethod] methods in the engine's order, creates the boot scene's object,
// creates the object that the UI scene holds when the game loads that scene, and ticks frames
// through the engine stand-in until Application.Quit or the frame limit.
//   dotnet run --project host [-- FRAMES [DATA_FOLDER]]
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using UnityEngine.SceneManagement;

static class Program
{
	const string UiScene = "UI";

	static int Main(string[] args)
	{
		int frames = args.Length > 0 ? int.Parse(args[0]) : 600;
		string data = args.Length > 1 ? args[1] : Path.Combine(Path.GetTempPath(), "game-data");
		Directory.CreateDirectory(data);
		Application.persistentDataPath = data;
		// The PC build keeps its saves under the Windows user folder.
		if (Environment.GetEnvironmentVariable("USERPROFILE") == null)
			Environment.SetEnvironmentVariable("USERPROFILE", data);
		// The Steam cloud stand-in keeps its files there too, unless its setting names a folder.
		if (Environment.GetEnvironmentVariable("STEAM_REMOTE_STORAGE_DIR") == null)
			Steamworks.SteamRemoteStorage.StorageFolder = Path.Combine(data, "steam-remote-storage");

		Assembly game = Assembly.Load("Assembly-CSharp");
		StandInPlayer.PopulateScene = scene =>
		{
			// The UI scene holds the object that runs the game.
			if (scene.name == UiScene)
				add(game, "DORNEMEX.UI.CoreRunner", "CoreRunner");
		};

		StandInPlayer.RunStartupMethods(game, RuntimeInitializeLoadType.SubsystemRegistration,
			RuntimeInitializeLoadType.AfterAssembliesLoaded, RuntimeInitializeLoadType.BeforeSplashScreen,
			RuntimeInitializeLoadType.BeforeSceneLoad);
		Component boot = add(game, "LoadAfterAppManagerInits", "Boot");
		boot?.GetType().GetField("m_startUiScene", BindingFlags.NonPublic | BindingFlags.Instance)?.SetValue(boot, UiScene);
		StandInPlayer.RunStartupMethods(game, RuntimeInitializeLoadType.AfterSceneLoad);

		int ran = StandInPlayer.Run(frames);
		Console.WriteLine($"host: {ran} frames, {(StandInPlayer.QuitRequested ? "quit by the game" : "frame limit reached")}");
		return 0;
	}

	static Component add(Assembly game, string typeName, string objectName)
	{
		Type type = game.GetType(typeName);
		if (type == null) {
			Console.WriteLine($"host: {typeName} is not in the build yet");
			return null;
		}
		return new GameObject(objectName).AddComponent(type);
	}
}
