/// <summary>
/// A car driven from another machine of an online session; mp_idx is that user's multiplayer
/// index. The user's AI cars are net cars too, but not human.
/// </summary>
public class NetCarEntry : CarEntry
{
    public enum DriverType
    {
        HUMAN,
        NONHUMAN
    }

    public int mp_idx;
    public DriverType driver_type;

    public NetCarEntry(int mp_idx, CarPassport passport, DriverType driver_type) : base(passport)
    {
        this.mp_idx = mp_idx;
        this.driver_type = driver_type;
    }

    public bool is_human
    {
        get { return driver_type == DriverType.HUMAN; }
    }

    public override bool IsNetCar() { return true; }
}
