/*
 * Declares the per-viewport race events and the provider that receives both global and
 * per-viewport notifications.
 */
using UnityEngine;
using Newtonsoft.Json;

namespace NHostData
{
    public enum ViewportEvent
    {
        BGVE_BLACK_FLAG_PIT_SPEED_EXCEEDED,
        BGVE_COURSE_PENALTY,
        BGVE_PIT_SPEED_WARNING,
        BGVE_WRONG_PIT_LANE,
        BGVE_PIT_CLOSED_WARNING,
        BGVE_BLACK_FLAG_PIT_CLOSED,
        BGVE_WHEEL_DAMAGED,
        BGVE_TIRE_BLOWN,
        BGVE_ROUGH_ENGINE,
        BGVE_CLUTCH_FAILURE,
        BGVE_BRAKE_DAMAGE,
        BGVE_GRILLE_DEBRIS,
        BGVE_POWER_STEERING
    };

    public interface IEventProvider
    {
        void NotifyGlobalEvent(GlobalEvent g);
        /// <summary>
        /// NotifyViewportEvent adds an int viewport to target a single view, while
        /// NotifyGlobalEvent carries no viewport.
        /// </summary>
        void NotifyViewportEvent(int viewport, ViewportEvent e);
    };
}
