/*
 * Tests the game's utility helpers under xunit, covering coroutines, a resource-scene loader, a
 * dictionary, path and string helpers, math, file IO with JSON, command-line lookup and structured
 * logging. Coroutine tests run frame by frame through StandInPlayer.Step, so routine progress
 * depends on how many steps a test takes. StandInPlayer's PopulateScene hook is shared static
 * state, and the test that sets it clears it in a finally.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DORNEMEX;
using DORNEMEX.Globals;
using DORNEMEX.Platform.PC;
using DORNEMEX.Utility;
using DORNEMEX.Utility.Coroutines;
using DORNEMEX.Utility.FileIO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class UtilityTests
{
	/// <summary>
	/// Yields null once per frame, then yields last, and records frames in ran_on only if it is
	/// advanced past last. For example, count_then(2, "done") yields null, null, "done", and the
	/// Add runs only on a fourth MoveNext.
	/// </summary>
	static IEnumerator count_then(int frames, object last, List<int> ran_on = null)
	{
		for (int i = 0; i < frames; ++i)
			yield return null;
		yield return last;
		ran_on?.Add(frames);
	}

	[Fact]
	public void ATrackedCoroutineHandsBackTheFirstValueOfItsType()
	{
		var ran_on = new List<int>();
		var found = DORNEMEXCoroutine<string>.Start("found", count_then(2, "done", ran_on));
		// The routine yields 7, which is not a string, so it finishes and records 1. The "found"
		// routine stops at "done" and never records 2, which leaves ran_on as {1}.
		var none = DORNEMEXCoroutine<string>.Start("none", count_then(1, 7, ran_on));
		for (int frame = 0; frame < 5; ++frame) StandInPlayer.Step();

		Assert.True(found.hasReturnValue);
		Assert.Equal("done", found.returnValue);
		Assert.False(none.hasReturnValue);
		// The value ends the routine; one without it runs to its end.
		Assert.Equal(new[] { 1 }, ran_on);
	}

	[Fact]
	public void ParallelRoutinesFinishTogetherWhenTheLongestEnds()
	{
		var ran_on = new List<int>();
		bool done = false;
		// then wraps the parallel routine, so done flips only after the whole parallel set has
		// finished.
		DORNEMEXCoroutine.StartCoroutine(then(ParallelCoroutine.StartCoroutine(new List<IEnumerator> { count_then(3, null, ran_on), count_then(1, null, ran_on) }), () => done = true));
		for (int frame = 0; frame < 3 && !done; ++frame) StandInPlayer.Step();
		// After three frames only the one-frame routine has run to its end.
		Assert.Equal(new[] { 1 }, ran_on);
		Assert.False(done);
		for (int frame = 0; frame < 5 && !done; ++frame) StandInPlayer.Step();
		Assert.Equal(new[] { 1, 3 }, ran_on);
		Assert.True(done);
	}

	/// <summary>
	/// Yields e so that the runner steps it as a nested routine before the action runs.
	/// </summary>
	static IEnumerator then(IEnumerator e, Action a)
	{
		yield return e;
		a();
	}

	static IEnumerator nested_producer()
	{
		// A nested routine comes first, so the iterator must drain it before it reaches 42.
		yield return count_then(1, null);
		yield return 42;
	}

	[Fact]
	public void ANestedIteratorRunsInnerRoutinesToTheProducedValue()
	{
		var produced = new ProductiveCoroutine<int>(nested_producer());
		var nest = new NestedCoroutineIterator(produced);
		int steps = 0;
		while (nest.Update() && steps < 20) ++steps;

		Assert.True(produced.HasValue());
		Assert.Equal(42, produced.Value());
		Assert.False(new NestedCoroutineIterator(null).MoveNext());
	}

	[Fact]
	public void ObjectsOfAResourceSceneOutliveItsUnload()
	{
		GameObject kept = null;
		// The object is created only when the named scene is loaded, and the asserts check that it
		// survives the scene's unload.
		StandInPlayer.PopulateScene = scene => { if (scene.name == "UtilityResourceScene") kept = new GameObject("Kept"); };
		try
		{
			DORNEMEXCoroutine.Start("resources", DORNEMEXUnityResources.LoadAsyncResourcesFromScene("UtilityResourceScene"));
			for (int frame = 0; frame < 10; ++frame) StandInPlayer.Step();
		}
		finally
		{
			StandInPlayer.PopulateScene = null;
		}
		Assert.True(kept != null);
		Assert.False(SceneManager.GetSceneByName("UtilityResourceScene").isLoaded);
		// Destroyed here so that it does not carry over into other tests.
		UnityEngine.Object.DestroyImmediate(kept);
	}

	[Fact]
	public void ALiteDictionaryFindsKeysAfterRemovalsAndOverwrites()
	{
		var d = new LiteDictionary<string, int>();
		d.Add("a", 1);
		d.Add("b", 2);
		d.Add("c", 3);
		Assert.Equal(3, d["c"]);
		Assert.True(d.Remove("a"));
		// Lookups of later entries must still work after an earlier entry is removed.
		Assert.Equal(3, d["c"]);
		d["b"] = 20;
		Assert.False(d.ContainsValue(2));
		Assert.True(d.ContainsValue(20));
		// The pair check compares the value as well: "c" holds 3, so ("c", 4) is not found.
		Assert.False(((ICollection<KeyValuePair<string, int>>)d).Contains(new KeyValuePair<string, int>("c", 4)));
		Assert.False(d.Remove("a"));
		Assert.Throws<ArgumentException>(() => d.Add("c", 5));
		Assert.Throws<KeyNotFoundException>(() => d["a"]);
		// The remaining keys are expected in insertion order.
		Assert.Equal(new[] { "b", "c" }, d.Keys);
	}

	[Fact]
	public void BundleNamesHashTheFolderAndKeepTheFileName()
	{
		string a = DORNEMEXResourcesHelper.GetAssetBundleName("Assets/Cars/a.prefab");
		// An absolute path with the same Assets-relative part gives the same name.
		Assert.Equal(a, DORNEMEXResourcesHelper.GetAssetBundleName("D:/Proj/Assets/Cars/a.prefab"));
		Assert.NotEqual(a, DORNEMEXResourcesHelper.GetAssetBundleName("Assets/Tracks/a.prefab"));
		// The name keeps the file name and ends in 32 uppercase hex digits, which differ by
		// folder.
		Assert.Matches("^zzzz_a\\.prefab_[0-9A-F]{32}\\.rab$", a);
		Assert.Equal("a/b/c", StringUtil.MakeUnityFriendlyPath("a\\b\\c"));
		Assert.Equal(Path.Combine("a", "b", "c"), StringUtil.CombineAllPaths("a", "b", "c"));
	}

	[Fact]
	public void OrdinalsAndFractionsFollowEnglishRules()
	{
		string[] want = { "1<sup>st</sup>", "2<sup>nd</sup>", "3<sup>rd</sup>", "11<sup>th</sup>", "12<sup>th</sup>", "13<sup>th</sup>", "21<sup>st</sup>", "40<sup>th</sup>", "112<sup>th</sup>" };
		int[] nums = { 1, 2, 3, 11, 12, 13, 21, 40, 112 };
		for (int i = 0; i < nums.Length; ++i)
			Assert.Equal(want[i], StringUtil.MakeOrdinalString(nums[i]));
		// Here 0.34 is shown as 1/3, and a whole number has no fraction part.
		Assert.Equal("2 1/3", 2.34f.MakeFraction());
		Assert.Equal("3", 3f.MakeFraction());
		Assert.Equal("an", "Oval".GetIndefiniteArticle());
	}

	[Fact]
	public void MathMapsClampsAndCyclesSmoothly()
	{
		// 5 is halfway across 0..10, so it maps to 150; 50 lies past 10 and clamps to 200.
		Assert.Equal(150f, DORNEMEXMath.Map(0, 10, 100, 200, 5));
		Assert.Equal(200f, DORNEMEXMath.Map(0, 10, 100, 200, 50));
		// The asserts expect -0.5 to pass through unchanged, while 3 is capped at 1.
		Assert.Equal(-0.5f, DORNEMEXMath.Hermite(-0.5f));
		Assert.Equal(1f, DORNEMEXMath.Hermite(3f));
		// With period 4, the asserts expect 15 at time 3 and 20 at time 2, to four decimal places.
		Assert.Equal(15f, DORNEMEXMath.HermiteCycle(10, 20, 4, 3), 4);
		Assert.Equal(20f, DORNEMEXMath.HermiteCycle(10, 20, 4, 2), 4);
		Assert.Equal(5, DORNEMEXMath.iBound(9, 0, 5));
	}

	static void drain(IEnumerator e)
	{
		// Sleeps 1 ms per step so that async work can progress, and stops after 5000 steps if the
		// routine never ends.
		for (int i = 0; i < 5000 && e.MoveNext(); ++i) System.Threading.Thread.Sleep(1);
	}

	[Fact]
	public void FilesWrittenThroughTheSerializerReadBackAndBadDataGivesNothing()
	{
		// A unique temp name keeps runs apart, and the finally deletes the file.
		string path = Path.Combine(Path.GetTempPath(), "utility-tests-" + Guid.NewGuid().ToString("N") + ".json");
		var ser = new JsonStreamSerializer();
		try
		{
			using (var w = new FileWriter(path, FileWriter.FileWriterOpenMode.CREATE))
				w.Serialize(new Dictionary<string, int> { { "laps", 200 } }, ser);
			using (var r = new FileReader(path))
				Assert.Equal(200, r.Deserialize<Dictionary<string, int>>(ser)["laps"]);

			// The save transport's form: bytes written, then appended, then read whole.
			IFileWriter c = new FileWriter();
			c.Create(path);
			c.WriteBytes(new byte[] { 1, 2 });
			c.Close();
			// APPEND adds to the end, so a whole read gives 1, 2, 3.
			using (var a = new FileWriter(path, FileWriter.FileWriterOpenMode.APPEND))
				a.WriteBytes(new byte[] { 3 });
			IFileReader r2 = new FileReader();
			r2.Open(path);
			Assert.Equal(new byte[] { 1, 2, 3 }, r2.GetBytes());
			r2.Close();
		}
		finally
		{
			File.Delete(path);
		}

		var mem = new MemoryStream();
		drain(ser.SerializeAsync(mem, new List<int> { 3, 4 }));
		// Rewound so that the read starts at the serialized bytes.
		mem.Position = 0;
		var good = new ProductiveCoroutine<List<int>>(ser.DeserializeAsync<List<int>>(mem));
		drain(good);
		Assert.Equal(new[] { 3, 4 }, good.Value());

		// A truncated object leaves the routine with no value instead of throwing, and the
		// synchronous call below returns null.
		var bad = new ProductiveCoroutine<List<int>>(ser.DeserializeAsync<List<int>>(new MemoryStream(new byte[] { (byte)'{' })));
		drain(bad);
		Assert.False(bad.HasValue());
		Assert.Null(ser.Deserialize<List<int>>(new MemoryStream(new byte[] { (byte)'[' })));
	}

	[Fact]
	public void CommandLineParametersTakeTheTokenAfterTheirKey()
	{
		string[] args = Environment.GetCommandLineArgs();
		// Relies on the host's arguments: args[1] is followed by args[2], args[0] is not counted
		// as an argument, and the last token has nothing after it.
		Assert.Equal(args[2], CommandLineArgumentHelper.GetArgParameter(args[1]));
		Assert.True(CommandLineArgumentHelper.ArgExists(args[1]));
		Assert.False(CommandLineArgumentHelper.ArgExists(args[0]));
		Assert.Null(CommandLineArgumentHelper.GetArgParameter(args[args.Length - 1]));

		IPlatformCommandLineParams pc = new PCPlatformCommandLineParams();
		// Under the test host's arguments, the PC params report -1 laps, no username, and career
		// reset allowed.
		Assert.Equal(-1, pc.GetMultiplayerRaceLapsOverride());
		Assert.Null(pc.GetUsernameOverride());
		Assert.True(pc.IsCareerResetAllowed());
	}

	class RecordingLog : DORNEMEX.Debug.ILogHandler
	{
		public readonly List<string> messages = new List<string>();
		/// <summary>
		/// Only LogStructured records anything; Log and Close do nothing.
		/// </summary>
		public void LogStructured(DORNEMEX.Debug.LogLevel l, string message, DORNEMEX.Debug.LogFields fields) { messages.Add(message); }
		public void Log(DORNEMEX.Debug.LogLevel l, UnityEngine.Object context, string fmt, params object[] args) { }
		public void Close() { }
	}

	[Fact]
	public void AStructuredLogWithBracesReachesTheConsoleAndTheHandlersAfterIt()
	{
		var after = new RecordingLog();
		var log = new DORNEMEX.Debug.MultiLog();
		log.Add(new DORNEMEX.Debug.UnityLog());
		log.Add(after);
		var console = new List<string>();
		Application.LogCallback seen = (text, stack, type) => console.Add(text);
		// The threaded callback captures what UnityLog writes, and it is removed in the finally.
		Application.logMessageReceivedThreaded += seen;
		try
		{
			// Braces in both the message and the field value must reach the console unformatted,
			// and the handler added after UnityLog must still receive the message.
			log.LogStructured(DORNEMEX.Debug.LogLevel.Report, "lobby {open}", new DORNEMEX.Debug.LogFields().Add("name", "{0}"));
		}
		finally
		{
			Application.logMessageReceivedThreaded -= seen;
		}
		Assert.Contains(console, text => text.StartsWith("lobby {open}") && text.Contains("{0}"));
		Assert.Equal(new[] { "lobby {open}" }, after.messages);
	}
}
