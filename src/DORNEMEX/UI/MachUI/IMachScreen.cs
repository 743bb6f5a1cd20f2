using System.Collections;
using UnityEngine;

namespace DORNEMEX.UI.MachUI
{
    /// <summary>
    /// The screen side that a handler drives: named actions and requests registered by the screen,
    /// its transitions, and its popup and silent flags.
    /// </summary>
    public interface IMachScreen
    {
        void Init();

        bool HasImmediateAction(string name);
        bool HasImmediateAction<T>(string name, T t);
        bool HasAction(string name);
        bool HasAction<T>(string name, T t);

        void DoImmediateAction(string name);
        void DoImmediateAction<T>(string name, T t);
        IEnumerator DoAction(string name);
        IEnumerator DoAction<T>(string name, T t);

        TResult GetValue<TResult>(string name);
        TResult GetValue<T, TResult>(string name, T t);

        bool SkipAnimation();
        void SetSkipTransitionOff(bool skip_transition_off);
        GameObject GetGameObject();
        void OverridePopup(bool is_popup);
        bool IsPopup();
        bool IsSilent();
    }
}
