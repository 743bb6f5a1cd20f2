/// <summary>
/// Whether a player drove clean since the last reset: clean while the car's damage has not grown.
/// The rating is 1 for a clean stretch and 0 otherwise.
/// </summary>
public class CleanDriverDetector
{
    private int m_car = -1;
    private float m_damage_at_reset;

    private float read_damage()
    {
        PhysType.LCarComponentStatus status;
        PhysDLL.LMPhysicsGetCarComponentStatus(out status, m_car);
        float total = 0f;
        if (status.damage_amount != null)
        {
            for (int i = 0; i < status.damage_amount.Length; i++)
            {
                total += status.damage_amount[i];
            }
        }
        return total;
    }

    public void Init(int car_idx)
    {
        m_car = car_idx;
        Reset();
    }

    public void Reset()
    {
        if (m_car >= 0)
        {
            m_damage_at_reset = read_damage();
        }
    }

    public int GetRating()
    {
        if (m_car < 0)
        {
            return 0;
        }
        return read_damage() > m_damage_at_reset ? 0 : 1;
    }
}
