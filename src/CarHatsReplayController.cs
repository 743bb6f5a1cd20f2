
/*
 * Holds a fixed set of replay CarHats: ShowHat turns a hat's object on and records the car it
 * follows, HideHat turns it off, and every frame each hat that is active in the hierarchy is
 * driven with its recorded car.
 */
using DORNEMEX.Types;

using UnityEngine;

public class CarHatsReplayController : MonoSingleton<CarHatsReplayController> {
    [SerializeField] private CarHat[] m_hats;
    int[] m_car_idxs;

    void update_hats() {
        // OnEnable runs before Start, so m_car_idxs can still be null here and this check skips
        // that first call.
        if (m_hats != null && m_car_idxs != null) {
            for (int i = 0; i < m_hats.Length; ++i) {
                var hat = m_hats[i];
                if (hat != null && hat.gameObject.activeInHierarchy) {
                    hat.DoHatForCar(m_car_idxs[i]);
                }
            }
        }
    }

    private void Start() {
        // Sized to match m_hats so that one hat_idx indexes both arrays; every hat starts hidden
        // until ShowHat is called.
        m_car_idxs = new int[m_hats.Length];
        foreach (var hat in m_hats) {
            hat.gameObject.SetActive(false);
        }
    }

    private void Update() {
        update_hats();
    }

    private void OnEnable() {
        update_hats();
    }

    public static int GetHatCount() {
        return Instance.m_hats.Length;
    }

    public static void ShowHat(int hat_idx, int car_idx) {
        Instance.m_hats[hat_idx].gameObject.SetActive(true);
        Instance.m_car_idxs[hat_idx] = car_idx;
    }

    public static void HideHat(int hat_idx) {
        Instance.m_hats[hat_idx].gameObject.SetActive(false);
    }
}
