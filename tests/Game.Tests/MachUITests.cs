using System.Collections;
using DORNEMEX.UI.MachUI;
using DORNEMEX.UI.Screens.Popups.BasicPopup;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;
using Xunit;

public class MachUITests
{
	// The popup's screen as its handler sees it: a silent popup whose menu has `selected` highlighted.
	class PopupScreen : IMachScreen
	{
		public OptionChosen selected;

		public void Init() { }
		public bool HasImmediateAction(string name) { return true; }
		public bool HasImmediateAction<T>(string name, T t) { return true; }
		public bool HasAction(string name) { return false; }
		public bool HasAction<T>(string name, T t) { return false; }
		public void DoImmediateAction(string name) { }
		public void DoImmediateAction<T>(string name, T t) { }
		public IEnumerator DoAction(string name) { yield break; }
		public IEnumerator DoAction<T>(string name, T t) { yield break; }
		public TResult GetValue<TResult>(string name) { return (TResult)(object)selected; }
		public TResult GetValue<T, TResult>(string name, T t) { return default(TResult); }
		public bool SkipAnimation() { return false; }
		public void SetSkipTransitionOff(bool skip_transition_off) { }
		public GameObject GetGameObject() { return null; }
		public void OverridePopup(bool is_popup) { }
		public bool IsPopup() { return true; }
		public bool IsSilent() { return true; }
	}

	// Shows the popup, presses the buttons of `input` and runs its update for at most 20 frames.
	static BasicPopupReturn run(BasicPopupHandler handler, OptionChosen selected, MachUIInputState input)
	{
		IMachScreenHandler screen_handler = handler;
		screen_handler.Init(new PopupScreen { selected = selected });
		screen_handler.NotifyInput(input);
		var update = new NestedCoroutineIterator(screen_handler.Update());
		for (int frame = 0; frame < 20 && update.Update(); ++frame) { }
		return handler.GetReturnValue();
	}

	[Fact]
	public void AcceptReturnsTheHighlightedOption()
	{
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT);
		var ret = run(handler, OptionChosen.OPTION2, new MachUIInputState { ACCEPT_BTN = true });

		Assert.Equal(HandlerAction.HA_ACCEPT, ret.actionToExit);
		Assert.Equal(OptionChosen.OPTION2, ret.option);
		Assert.False(ret.Accepted());
	}

	[Fact]
	public void CancelReturnsTheCancelSlot()
	{
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT, "Quit", "Leave the race?", "Yes", "No");
		var ret = run(handler, OptionChosen.OPTION1, new MachUIInputState { CANCEL_BTN = true });

		Assert.Equal(HandlerAction.HA_BACK, ret.actionToExit);
		Assert.True(ret.Canceled());
	}

	[Fact]
	public void CancelIsIgnoredWhenThePopupHasNoCancelSlot()
	{
		var handler = new BasicPopupHandler(HandlerAction.HA_PRESENT, "Notice", "Saved.", "OK", "", "");
		Assert.Null(run(handler, OptionChosen.OPTION1, new MachUIInputState { CANCEL_BTN = true }));
	}
}
