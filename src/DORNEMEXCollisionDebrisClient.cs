/*
 * Turns this rigidbody's collisions into debris bursts sent to the global debris controller.
 * Impacts below a squared relative speed threshold are ignored, and faster impacts are scaled to a
 * chunk count. Static hits use a higher threshold and only count wall-like contacts. A timestamp
 * limits how often a new burst may start while allowing a short follow-up window.
 */
using UnityEngine;

public class DORNEMEXCollisionDebrisClient : MonoBehaviour
{
    private DORNEMEXCollisionDebrisController m_cdc;
    private Rigidbody m_rb;
    private float last_debris_time;

    const float TIME_BEFORE_NEXT_DEBRIS = 0.75f;
    const float TIME_TO_CONTINUE_DEBRIS = 0.15f;

    // Use this for initialization
    void Start()
    {
        this.m_cdc = DORNEMEXCollisionDebrisController.GetGlobal();
        this.m_rb = base.GetComponent<Rigidbody>();
        // Starting the clock at Start means collisions in the first 0.15 s count as a follow-up
        // and those between 0.15 s and 0.75 s are suppressed.
        last_debris_time = Time.time;
    }

    /// <summary>
    /// A contact counts as a wall when its normal's vertical part is under 0.7 in magnitude, which
    /// excludes floors and ceilings.
    /// </summary>
    static bool is_normal_a_plausible_wall_collision(Vector3 n)
    {
        return DORNEMEXMath.Abs(n.y) < 0.7f; // guessing a threshold here; dirty?
    }

    void handle_collision(Collision c)
    {
        if (this.m_cdc == null)
        {
            return;
        }


        var time_since_last_debris = Time.time - last_debris_time;
        int num_chunks_to_throw = 0;
        var use_normal_check = false;
        if (c.rigidbody == null)
        {
            // Static hits are compared on squared speed against a higher floor than hits with
            // another rigidbody.
            if (c.relativeVelocity.sqrMagnitude < 316.0494f)
            {
                return;
            }
            // DORNEMEXMath.Map is given the threshold and 2844.4443 as the squared-speed bounds
            // and 10 to 80 as the chunk bounds.
            num_chunks_to_throw = (int)DORNEMEXMath.Map(316.0494f, 2844.4443f, 10.0f, 80.0f, c.relativeVelocity.sqrMagnitude);
            use_normal_check = true;
        }
        else
        {
            if (c.relativeVelocity.sqrMagnitude < 19.753088f)
            {
                return;
            }
            num_chunks_to_throw = (int)DORNEMEXMath.Map(19.753088f, 2844.4443f, 10.0f, 80.0f, c.relativeVelocity.sqrMagnitude);
        }


        // Only a new burst resets the timer. Example: a hit at t=1.0 after one at 0 starts a
        // burst, a hit at 1.1 continues it, a hit at 1.5 is dropped, and a hit at 1.8 starts a new
        // one.
        var new_debris = time_since_last_debris > TIME_BEFORE_NEXT_DEBRIS;
        var continue_debris = time_since_last_debris < TIME_TO_CONTINUE_DEBRIS;
        if (new_debris || continue_debris)
        {
            if (new_debris)
            {
                last_debris_time = Time.time;
            }
            // Chunks are split evenly over the contacts with integer division, with at least one
            // each. For example, 40 chunks over 3 contacts gives 13 per contact.
            int chunks_per_point = Mathf.Max(1, num_chunks_to_throw / c.contacts.Length);
            for (int i = 0; i < c.contacts.Length; ++i)
            {
                ContactPoint p = c.contacts[i];
                if (!use_normal_check || DORNEMEXCollisionDebrisClient.is_normal_a_plausible_wall_collision(p.normal))
                {
                    // Debris inherits this body's velocity at the contact point and is thrown
                    // along the body's up axis.
                    Vector3 v = this.m_rb.GetPointVelocity(p.point);
                    this.m_cdc.NotifyCollision(p.point, v, this.m_rb.transform.up, chunks_per_point);
                }
            }

        }

    }

    void OnCollisionEnter(Collision c)
    {
        this.handle_collision(c);
    }
}
