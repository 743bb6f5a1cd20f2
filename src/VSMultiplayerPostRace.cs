/*
 * Raises a flag half a second after being enabled, and callers read it to move on to the
 * unofficial results.
 */
using UnityEngine;

public class VSMultiplayerPostRace : MonoBehaviour
{
    private float m_time_passed;
    private bool m_should_go_to_unoffficial_results;
    private const float WAIT_TIMEOUT_LENGTH = 0.5f;

    public bool ShouldGoToUnoffficialResults()
    {
        return m_should_go_to_unoffficial_results;
    }

    void OnEnable()
    {
        m_should_go_to_unoffficial_results = false;
        // The wait restarts on each enable.
        m_time_passed = 0.0f;
    }

    void Update()
    {
        // Scaled frame time is used, so the wait stretches when the time scale is lowered.
        m_time_passed += Time.deltaTime;
        if (m_time_passed >= WAIT_TIMEOUT_LENGTH)
        {
            m_should_go_to_unoffficial_results = true;
        }
    }
}
