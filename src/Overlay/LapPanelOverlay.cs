/*
 * Shows a lap panel for a few seconds after the car in focus on one viewport starts a new lap, and
 * shows an empty visual at all other times. The constructor builds an inner OverlaySet that starts
 * on the empty overlay, and subscribes to the record provider's new-lap event. notify_new_lap sets
 * a countdown, and Update decreases it by the frame time. Both child overlays use child_update to
 * choose which child is shown next. Update always returns this, so the panel never moves to
 * another overlay on its own.
 */
using System.Collections.Generic;

namespace Overlay {
    class LapPanelOverlay : IOverlay {
        private string m_name;
        private IOverlay m_os;
        private float m_visible_duration;
        private IOverlay m_lap_panel, m_empty;
        private int m_viewport_idx;

        string IOverlay.GetName() {
            return m_name;
        }

        IEnumerator<IVisual> IOverlay.GetVisuals() {
            return m_os.GetVisuals();
        }

        IOverlay IOverlay.Update(OverlayMessage k) {
            if ((k.msg == Message.Deactivate) || (k.msg == Message.Activate)) {
                m_visible_duration = 0;  // reset timer
            }
            // The countdown is in seconds. After a reset to 0 it goes negative at once, so the
            // panel stays hidden until the next qualifying lap event.
            m_visible_duration -= UnityEngine.Time.deltaTime;

            // keep updating, to avoid the main timer resetting us
            DORNEMEXDebug.Assert(m_os.Update(k) == m_os);  // avoid transition -- this overlay will reset when appropriate                


            return this;
        }

        private IOverlay child_update(OverlayMessage k) {
            // This is the update function for both children. While time remains it picks the lap
            // panel, and otherwise it picks the empty visual.
            return m_visible_duration > 0 ? m_lap_panel : m_empty;
        }

        private static bool qualify_is_time_limited() {
            PhysType.QualifyStatus qs;
            PhysDLL.QMGetQualifyStatus(out qs);
            return qs.is_time_limited;
        }

        private void notify_new_lap(int car, int lap, float time, int pos) {
            if (car != DORNEMEXGameMaster.GetGlobal().GetFocusCar(m_viewport_idx)) return;            
            // Lap 0 is ignored unless the mode is qualifying and that qualifying is not
            // time-limited. For example, lap 0 of a race returns here.
            if ((lap == 0) && (PhysDLL.GetRaceMode() != PhysType.RaceMode.RM_QUALIFY || qualify_is_time_limited())) {
                return;
            }

            // The panel stays up for about four seconds of Update calls.
            m_visible_duration = 4;
        }

        public LapPanelOverlay(IVisualLibrary vl, string name, string panel_name, int viewport_idx) {
            m_viewport_idx = viewport_idx;
            m_name = name;
            m_visible_duration = 0;
            m_lap_panel = new GenericOverlay("lap-panel-sub", vl[panel_name].GetVisuals(), child_update);
            m_empty = new GenericOverlay("lap-panel-empty", vl["empty"].GetVisuals(), child_update);
            // The inner set starts on the empty visual. From then on, child_update picks between
            // the two children.
            m_os = new OverlaySet("lap-panel-os", null, m_empty);
            // The handler is subscribed once, in the constructor, so the panel reacts only to laps
            // recorded while this object exists.
            DORNEMEXProviderManager.GetGlobal().GetRecordProvider().NewLapEvent += notify_new_lap;
        }

        bool IOverlay.ShouldReactivate() {
            return false;  // re-entrance of lap panel overlay => incorrect lap panel display
        }
    }
}
