/*
 * Sends this rigidbody's collisions to the global spark controller on both collision enter and
 * stay. A hit with another rigidbody is reported as car-on-car. Other hits are split into ground
 * and wall contacts and are dropped on dirt, grass and sand mesh surfaces. Large impulses can
 * start big sparks, which are timed by two timestamps. A contact sparks only when its point
 * velocity exceeds 5 units per second.
 */
using UnityEngine;

// put this component on a game object and it will manager collisions
// client responsability to apply to prefabs
public class DORNEMEXCollisionSparkClient : MonoBehaviour
{
    private DORNEMEXCollisionSparkController m_csc;
    private Rigidbody m_rb;

    /// <summary>
    /// Both timestamps start at zero, so the first strong hit after 0.9 s of game time can start a
    /// big spark.
    /// </summary>
    float last_spark_time;
    float last_big_spark_time;

    const float BIG_ENOUGH_IMPULSE_FOR_EXPLOSION = 600f;
    const float DELAY_UNTIL_NEXT_BIG_SPARK = 0.9f;
    const float KEEP_BIG_SPARKING_TIME = 0.2f;

    // Use this for initialization
    void Start()
    {
        this.m_csc = DORNEMEXCollisionSparkController.GetGlobal();
        this.m_rb = base.GetComponent<Rigidbody>();
    }

    void handle_collision(Collision c)
    {
        if (this.m_csc == null)
        {
            return;
        }
        var time_since_last_spark = Time.time - last_spark_time;
        // Uses the magnitude of the total impulse for the whole collision, not per contact.
        bool big_enough_impulse_for_explosion = c.impulse.magnitude > BIG_ENOUGH_IMPULSE_FOR_EXPLOSION;
         
        // Updated on every callback, including stay callbacks, so under steady contact the gap
        // stays small. A new big spark then needs a 0.9 s break in collision callbacks.
        last_spark_time = Time.time;
        if (c.rigidbody != null)
        {
            for (int i = 0; i < c.contacts.Length; ++i)
            {
                ContactPoint p = c.contacts[i];
                var v = this.m_rb.GetPointVelocity(p.point);
                var big_spark = false;
                if (big_enough_impulse_for_explosion)
                {
                    if (time_since_last_spark > DELAY_UNTIL_NEXT_BIG_SPARK)
                    {
                        big_spark = true;
                        last_big_spark_time = Time.time;
                    }
                    else if (Time.time - last_big_spark_time < KEEP_BIG_SPARKING_TIME)
                    {
                        big_spark = true;
                    }
                }
                // A squared speed above 25 means the point moves faster than 5 units per second.
                if (v.sqrMagnitude > 25.0f)
                {
                    this.m_csc.NotifyCarOnCarCollision(p.point, v, big_spark, this.m_rb.transform.up, this.m_rb.transform.forward);
                }
            }
        }
        else
        {
            for (int i = 0; i < c.contacts.Length; ++i)
            {
                ContactPoint p = c.contacts[i];
                var v = this.m_rb.GetPointVelocity(p.point);
                // A contact counts as ground when the normal's upward component is above 0.2,
                // which is the value of KEEP_BIG_SPARKING_TIME.
                bool is_ground_based = Vector3.Dot(p.normal, Vector3.up) > KEEP_BIG_SPARKING_TIME;

                bool big_spark = false;
                // Ground contacts never start or continue a big spark, and they do not update
                // last_big_spark_time.
                if (!is_ground_based && big_enough_impulse_for_explosion)
                {
                    if (time_since_last_spark > DELAY_UNTIL_NEXT_BIG_SPARK)
                    {
                        big_spark = true;
                        last_big_spark_time = Time.time;
                    }
                    else if (Time.time - last_big_spark_time < KEEP_BIG_SPARKING_TIME)
                    {
                        big_spark = true;
                    }
                }
                if (v.sqrMagnitude > 25.0f)
                {
                    // Only colliders with a MeshCollider can spark, since the surface type is
                    // looked up from it.
                    var mesh_col = c.gameObject.GetComponent<MeshCollider>();
                    if (mesh_col != null)
                    {
                        var surf_type = DORNEMEXTerrainProvider.GetSurfaceTypeForCollider(mesh_col);
                        bool shouldEmitGroundBasedSpark = true;
                        switch (surf_type)
                        {
                            case PhysType.SurfaceType.TERRAIN_TRACK_DIRT:
                            case PhysType.SurfaceType.TERRAIN_PENALTY_GRASS:
                            case PhysType.SurfaceType.TERRAIN_PENALTY_SAND:
                                // On these surfaces no spark of any kind is sent, whether the
                                // contact is ground or wall.
                                shouldEmitGroundBasedSpark = false;
                                break;
                            default:
                                break;
                        }
                        if (shouldEmitGroundBasedSpark)
                        {
                            this.m_csc.NotifyCollision(p.point, v, is_ground_based, big_spark && !is_ground_based, this.m_rb.transform.up, this.m_rb.transform.forward);
                        }
                    }
                }
            }
        }
    }

    void OnCollisionEnter(Collision c)
    {
        this.handle_collision(c);
    }

    void OnCollisionStay(Collision c)
    {
        this.handle_collision(c);
    }
}
