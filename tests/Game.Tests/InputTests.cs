/*
 * Tests the PC input path from device to player, using a fake Device as the pad or keyboard.
 * VirtualPCController instances gather these devices and map their controls onto virtual buttons
 * and axes, and the tests read the results back through IMGIInputDevice. Tests that save mappings
 * or start the controller manager run inside in_user_folder, which points USERPROFILE at a fresh
 * temporary folder and then restores it. Recordings are coroutines that run steps, pressing a
 * control after the first frame. The last test registers a controller with the global input system
 * and deregisters it afterwards, because that state outlives the test.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using DORNEMEX;
using DORNEMEX.Input;
using DORNEMEX.Platform.PC;
using Overlay;
using Xunit;

public class InputTests
{
	// A physical pad or keyboard as the virtual controllers see it.
	class Device : IPCController
	{
		/// <summary>
		/// GetName and GetId both return this string. A mapping recorded from this device is
		/// therefore expected to carry it as its controller name.
		/// </summary>
		public string id = "XInput 0";
		/// <summary>
		/// Chooses which struct GetState reads: "Keyboard" reads keys, and any other value reads
		/// pad.
		/// </summary>
		public string product = "XInput";
		/// <summary>
		/// The tests write pad and keys directly. GetState reads them on every call, so a change
		/// shows at the next read.
		/// </summary>
		public XInputImport.XInputGamepad pad;
		public DORNEMEXJoyState keys;

		public void Update() { }
		public string GetName() { return id; }
		public string GetId() { return id; }
		public string GetProductId() { return product; }
		public bool IsConnected() { return true; }
		public void GetState(ref NormalizedPCControllerState state)
		{
			if (product == "Keyboard") state.SetFromDORNEMEXJoyState(keys);
			else state.SetFromXInputGamepad(pad);
		}
		public string GetButtonName(int idx) { return "Button " + idx; }
		public DeviceCaps GetCaps() { return DeviceCaps.NONE; }
		public void SetRumble(float r1, float r2) { }
		public void SetForceFeedback(float f) { }
		public void UpdateTelemetry(TelemetryData d) { }
		public IMGIKeyboard GetKeyboard() { return null; }
	}

	/// <summary>
	/// The controller updates before its state is taken, so device changes made since the last read
	/// reach the returned state.
	/// </summary>
	static VirtualControllerState read(VirtualPCController vc)
	{
		var s = new VirtualControllerState();
		vc.Update();
		((IMGIInputDevice)vc).GetState(ref s);
		return s;
	}

	// Steps a recording coroutine; `press` runs after the first frame, once the snapshot is taken.
	static int run(IEnumerator recording, Action press)
	{
		int frames = 0;
		// The cap of 20 stops a recording that never finishes. A result of 20 means it was still
		// running.
		while (frames < 20 && recording.MoveNext())
		{
			// Only the first pass sees frames == 0, so press runs once, after the first MoveNext
			// has let the recording take its snapshot.
			if (frames++ == 0) press();
		}
		return frames;
	}

	// The PC build keeps the players' control files under the user's profile folder.
	static void in_user_folder(Action test)
	{
		string old_home = Environment.GetEnvironmentVariable("USERPROFILE");
		// The random name gives each call its own profile folder. It is only named here and is not
		// created.
		Environment.SetEnvironmentVariable("USERPROFILE", Path.Combine(Path.GetTempPath(), "input-test-" + Path.GetRandomFileName()));
		try
		{
			test();
		}
		finally
		{
			// Runs even if the test throws, so later tests see the real profile. An old value of
			// null removes the variable again.
			Environment.SetEnvironmentVariable("USERPROFILE", old_home);
		}
	}

	/// <summary>
	/// Begin is expected to register virtual controllers for players 0 and 1 only, each tied to its
	/// own player. Deregistering a controller also removes that tie.
	/// </summary>
	[Fact]
	public void ThePlatformsControllerManagerGivesEachPlayerAVirtualController()
	{
		in_user_folder(() =>
		{
			var manager = new PCControllerManager();
			manager.Begin();
			IInputSystem input = InputSys.Global();
			for (int p = 0; p < 2; p++)
			{
				var vc = (IMGIInputDevice)manager.GetVirtualController(p);
				Assert.Contains(vc, input.GetRegisteredDevices());
				Assert.True(input.GetPlayerControls(p).HasAssociatedDevice(vc));
				Assert.False(input.GetPlayerControls(1 - p).HasAssociatedDevice(vc));
				input.DeregisterDevice(vc);
				Assert.DoesNotContain(vc, input.GetRegisteredDevices());
				Assert.False(input.GetPlayerControls(p).HasAssociatedDevice(vc));
			}
			Assert.Null(manager.GetVirtualController(2));
			Assert.NotNull(manager.GetKeyboard());
			manager.End();
		});
	}

	[Fact]
	public void DefaultPadMappingsReadOnlyThePlayersOwnPad()
	{
		// Player 1's default mappings should read only the pad named "XInput 1". The other pad is
		// added first, so list order alone cannot make this pass.
		var mine = new Device { id = "XInput 1" };
		var other = new Device { id = "XInput 0" };
		var vc = new VirtualPCController(1);
		vc.AddController(other);
		vc.AddController(mine);
		((IVirtualPCController)vc).LoadDefaultXInputMappings();

		// B is held only on the other pad, so EAST must stay up.
		other.pad.wButtons = (short)XInputImport.ButtonMask.B;
		mine.pad.wButtons = (short)XInputImport.ButtonMask.A;
		// Full-scale raw values are expected to come out as -1 on the stick axis and 1 on the
		// trigger.
		mine.pad.sThumbLX = short.MinValue;
		mine.pad.bRightTrigger = 255;
		var s = read(vc);

		Assert.True(s.GetButton(ControllerDigitalControlType.SOUTH));
		Assert.False(s.GetButton(ControllerDigitalControlType.EAST));
		Assert.Equal(-1f, s.GetAnalog(ControllerAnalogControlType.L_STICK_X), 3);
		Assert.Equal(1f, s.GetAnalog(ControllerAnalogControlType.R_TRIGGER), 3);
	}

	[Fact]
	public void ARecordedButtonIsSavedLoadedAndClearedWhileDefaultsStay()
	{
		in_user_folder(() =>
		{
			var pad = new Device();
			IVirtualPCController vc = new VirtualPCController(0);
			((VirtualPCController)vc).AddController(pad);
			vc.LoadDefaultXInputMappings();
			// The pad is found by the recording when Y goes down after the first frame. unchecked
			// lets the mask's conversion to the signed field wrap instead of being rejected.
			run(vc.AddDigitalMapping(ControllerDigitalControlType.UI_ACCEPT), () => pad.pad.wButtons = unchecked((short)XInputImport.ButtonMask.Y));
			vc.SaveMappings();

			// A new controller on the same pad loads what was just saved, from the temporary
			// profile.
			IVirtualPCController loaded = new VirtualPCController(0);
			((VirtualPCController)loaded).AddController(pad);
			Assert.True(loaded.HasSavedMappings());
			loaded.LoadMappings();
			var recorded = Assert.Single(loaded.GetDigitalMappings(), m => m.GetVirtualControl() == ControllerDigitalControlType.UI_ACCEPT);
			Assert.Equal("XInput 0", recorded.GetControllerName());
			Assert.Equal("Button 13", recorded.GetControlName());
			Assert.True(read((VirtualPCController)loaded).GetButton(ControllerDigitalControlType.UI_ACCEPT));

			// Clearing a recorded control removes its mapping. Clearing SOUTH leaves the default
			// mapping, which is named "*XInput 0" rather than "XInput 0".
			loaded.ClearDigitalMappingsForControl(ControllerDigitalControlType.UI_ACCEPT);
			loaded.ClearDigitalMappingsForControl(ControllerDigitalControlType.SOUTH);
			Assert.DoesNotContain(loaded.GetDigitalMappings(), m => m.GetVirtualControl() == ControllerDigitalControlType.UI_ACCEPT);
			Assert.Contains(loaded.GetDigitalMappings(), m => m.GetVirtualControl() == ControllerDigitalControlType.SOUTH && m.GetControllerName() == "*XInput 0");
		});
	}

	[Fact]
	public void EscapeOnTheKeyboardCancelsARecording()
	{
		var keyboard = new Device { id = "Keyboard 0", product = "Keyboard" };
		IVirtualPCController vc = new VirtualPCController(0);
		((VirtualPCController)vc).AddController(keyboard);

		// Escape on the keyboard should end the recording within the 20-frame cap and add no
		// mapping.
		int frames = run(vc.AddDigitalMapping(ControllerDigitalControlType.UI_CANCEL), () => keyboard.keys.buttons0 = 1 << (int)DORNEMEXKeyCode.ESC);

		Assert.True(frames < 20);
		Assert.Empty(vc.GetDigitalMappings());
	}

	[Fact]
	public void AJoystickStateNumbersButtonsAcrossItsWordsAndHalvesItsAxes()
	{
		// Buttons are counted across 32-bit words: bit 3 of buttons1 is button 32 + 3 = 35. An
		// axis value of 32768 is expected to read as 0.5.
		var joy = new DORNEMEXJoyState { buttons1 = 1 << 3, axis2 = 32768 };
		var state = new NormalizedPCControllerState();
		state.SetFromDORNEMEXJoyState(joy);

		Assert.Equal(35, Array.IndexOf(state.buttons, true));
		Assert.Equal(35, Array.LastIndexOf(state.buttons, true));
		Assert.Equal(0.5f, state.axes[2], 3);
		Assert.True(joy.button_is_down(35));
		// Indices below zero or past the button range read as not down.
		Assert.False(joy.button_is_down(-1));
		Assert.False(joy.button_is_down(256 + 35));
	}

	// The race's overlay runner as the overlay system drives it each frame, with a pad on player 0.
	[Fact]
	public void AButtonHitThatHandsTheTopOverlayOnDeactivatesItAndActivatesTheNext()
	{
		TestGame.Start();
		var fw = new Framework(new OverlayFactory.Library(), new VisualManager());
		var pad = new Device();
		var vc = new VirtualPCController(0);
		vc.AddController(pad);
		((IVirtualPCController)vc).LoadDefaultXInputMappings();
		var controls = (PlayerControls)InputSys.Global().GetPlayerControls(0);
		// The frame's input update at the track: the pad is read, then the hits are taken.
		Action frame = () => { vc.Update(); controls.UpdateState(); controls.StorePrevState(); };
		// The UI flag is global, so its old value is saved here and put back in finally.
		bool ui = InputSys.Global().IsUIEnabled();
		InputSys.Global().SetUIEnabled(true);
		InputSys.Global().RegisterDevice(vc);
		((IPlayerControls)controls).AssociateDevice(vc);
		try
		{
			var heard = new List<string>();
			// Each overlay logs the messages it gets. Top hands control to pit on PrimarySelect,
			// and pit hands off to nothing.
			IOverlay pit = new GenericOverlay("Pitting", new IVisual[0], k => { heard.Add("Pitting " + k.msg); return null; });
			IOverlay top = new GenericOverlay("InGame", new IVisual[0], k => { heard.Add("InGame " + k.msg); return k.msg == Message.PrimarySelect ? pit : null; });
			// The runner type is looked up by name and built by reflection, with 1 as its
			// constructor argument.
			var type = typeof(OverlaySys).Assembly.GetType("Overlay.OverlayRunner");
			object runner = Activator.CreateInstance(type, 1);
			type.GetMethod("SetOverlay").Invoke(runner, new object[] { top });

			// A first frame with nothing held sets the previous state, so the press in the second
			// frame counts as a hit.
			frame();
			pad.pad.wButtons = (short)XInputImport.ButtonMask.A;
			frame();
			// One tick is expected to deliver the select, deactivate top and activate pit, in that
			// order.
			type.GetMethod("Tick").Invoke(runner, null);

			Assert.Equal(new[] { "InGame PrimarySelect", "InGame Deactivate", "Pitting Activate" }, heard);
		}
		finally
		{
			InputSys.Global().DeregisterDevice(vc);
			// One more frame after deregistering refreshes the player's current and previous state
			// without this controller.
			frame();
			InputSys.Global().SetUIEnabled(ui);
			fw.Destroy();
		}
	}
}
