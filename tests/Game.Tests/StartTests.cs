/*
 * Runs the Host assembly's entry point with "60" and a fresh temp folder, then checks that the
 * start installed the Steam platform and user features and a SteamManager that is not initialized,
 * does not ask to pause, and finds no DLC paths.
 */
using System.IO;
using System.Reflection;
using DORNEMEX;
using DORNEMEX.Platform.Steam;
using UnityEngine;
using Xunit;

public class StartTests
{
	[Fact]
	public void TheStartBringsUpTheSteamPlatformWithNothingOwned()
	{
		string data = Path.Combine(Path.GetTempPath(), "start-test-" + Path.GetRandomFileName());
		Assembly host = Assembly.Load("Host");
		host.EntryPoint.Invoke(null, new object[] { new string[] { "60", data } });

		Assert.IsType<SteamPlatformFeatures>(PlatformProxy.platformFeatures);
		Assert.IsType<SteamPlatformUserFeatures>(PlatformProxy.platformUserFeatures);
		Assert.NotNull(Object.FindObjectOfType<SteamManager>());
		Assert.False(SteamManager.Initialized);
		Assert.False(PlatformProxy.platformFeatures.GetPlatformState().ShouldPause());
		Assert.Empty(PlatformProxy.platformFeatures.GetDLCLoader().GetAllDLCPaths());
	}
}
