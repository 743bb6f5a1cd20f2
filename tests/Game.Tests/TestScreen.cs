using System.Collections;
using System.Collections.Generic;
using DORNEMEX.UI.MachUI;
using DORNEMEX.Utility.Coroutines;
using UnityEngine;

// A screen as its handler sees it, for the screens that would come from a scene: a silent screen
// whose actions finish at once. GetValue answers from `values`, else with `payload`.
public class TestScreen : IMachScreen
{
	public object payload;
	public Dictionary<string, object> values = new Dictionary<string, object>();
	public bool has_actions = true;
	public bool is_popup;

	public void Init() { }
	public bool HasImmediateAction(string name) { return true; }
	public bool HasImmediateAction<T>(string name, T t) { return true; }
	public bool HasAction(string name) { return has_actions; }
	public bool HasAction<T>(string name, T t) { return has_actions; }
	public void DoImmediateAction(string name) { }
	public void DoImmediateAction<T>(string name, T t) { }
	public IEnumerator DoAction(string name) { yield break; }
	public IEnumerator DoAction<T>(string name, T t) { yield break; }
	public TResult GetValue<TResult>(string name) { return values.TryGetValue(name, out object v) ? (TResult)v : payload is TResult p ? p : default(TResult); }
	public TResult GetValue<T, TResult>(string name, T t) { return default(TResult); }
	public bool SkipAnimation() { return false; }
	public void SetSkipTransitionOff(bool skip_transition_off) { }
	public GameObject GetGameObject() { return null; }
	public void OverridePopup(bool is_popup) { }
	public bool IsPopup() { return is_popup; }
	public bool IsSilent() { return true; }

	// Shows the screen, presses the buttons of `input` and runs the handler's update for at most
	// 20 frames.
	public static void Run(IMachScreenHandler handler, TestScreen screen, MachUIInputState input)
	{
		handler.Init(screen);
		handler.NotifyInput(input);
		var update = new NestedCoroutineIterator(handler.Update());
		for (int frame = 0; frame < 20 && update.Update(); ++frame) { }
	}
}
