/*
 * Declares the handler side of a screen. This covers its identity and the IMachScreen bound
 * through Init, and the coroutines for its life on screen: transition on, update, transition off
 * and interact. It also covers per-frame input, tab and change-saving queries, child screens,
 * teardown timing and the Unity scene it belongs to.
 */
using System.Collections;
using UnityEngine.SceneManagement;

namespace DORNEMEX.UI.MachUI
{
    /// <summary>
    /// What MachUIWindowManager, the screen library and the tab roots need of a screen handler.
    /// </summary>
    public interface IMachScreenHandler
    {
        void Init(IMachScreen screen);
        IMachScreen GetScreen();
        string GetScreenId();
        string GetScreenName();
        string GetTabName();

        IEnumerator TransitionOn();
        IEnumerator Update();
        IEnumerator TransitionOff();
        IEnumerator OnInteract();
        bool NotifyInput(MachUIInputState input_state);
        void HandleFastTrackExit();

        bool TabShouldAllowQuit();
        bool ScreenIsBusy();
        bool TabHasNetworkCommunicationErrors();
        void TabClearNetworkCommunicationErrors();
        bool UsesScreenHistory();
        bool ChangesWereMade();
        bool SubscreenPopupIsUp();

        bool HasChildScreens();
        IEnumerator LoadChildScreens();
        void CreateTabs();
        void ChildScreenActivated();
        void ChildScreenDeactivated();
        IEnumerator SaveChanges(bool save);
        IEnumerator CancelChanges(bool save);

        bool IsReadyForDestruction();
        bool ShouldBlockOnTransitionOff();
        bool TransOffWaitsForNextScreen();
        bool IsInterruptible();
        void SetInterruptible(bool interruptible);
        /// <summary>
        /// This is nullable, so a handler can give no answer at all as well as true or false.
        /// </summary>
        bool? OverrideAsPopup();

        Scene GetUnityScene();
        void SetUnityScene(Scene s);
    }
}
