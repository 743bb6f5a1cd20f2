/*
 * Drives the single child CarHat from the car ahead of viewport 0, taken from the physics packet
 * at most every quarter second, and does nothing at all in split view.
 */
using RaceCameras;

using PhysType;

using UnityEngine;

public class CarHatsController : MonoBehaviour {
    const float UPDATE_RATE = 0.25f;

    DORNEMEXGameMaster m_gm;
    CarHat m_hat;

    int m_ahead_car_0 = -1;

    float m_time;

    private void Start() {
        m_gm = DORNEMEXGameMaster.GetGlobal();
        m_hat = GetComponentInChildren<CarHat>();
    }

    private void OnDisable() {
        m_time = 0.0f;
        if (m_hat != null) {
            m_hat.ResetHat();
        }
    }

    private void Update() {
        var viewmode = RaceCameraPackage.Instance.GetMode();
        if (viewmode == VIEW_MODE.SPLIT) {
            return;
        }

        //Improve perf by only updating every several frames since the position changes so rarely
        m_time += Time.deltaTime;
        if (m_time >= UPDATE_RATE) {
            LPhysicsPacket physics = m_gm.GetPhysicsPacket();
            m_ahead_car_0 = physics.viewport[0].ahead_car0;
            m_time = 0.0f;
        }
        // Runs every frame, between samples too, so the hat's fades and drawing keep moving; until
        // the first sample the index is -1, which makes the hat reset.
        m_hat.DoHatForCar(m_ahead_car_0);
    }
}
