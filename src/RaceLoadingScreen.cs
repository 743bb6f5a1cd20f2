/*
 * Mutes the effects mixer and pushes a loading entry keyed by the constant name when the screen
 * starts.
 */
using UnityEngine;
using DORNEMEX.AudioSystem;
using DORNEMEX.Globals;

public class RaceLoadingScreen : MonoBehaviour
{
	public const string m_race_loading_screen = "ToBePoppedByOverlaySys";

	void Start()
	{
		DORNEMEXAudio.mixerManager.SetVolume(Mixer.EFFECTS, 0.0f, false);
		LoadingIndicator.PushLoad(m_race_loading_screen);
	}
}
