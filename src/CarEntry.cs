using DORNEMEX;
using DORNEMEX.GameState;

/// <summary>
/// One car of the race's car list. The kind of driver is the subclass: a local player, the AI,
/// or the pace car.
/// </summary>
public abstract class CarEntry
{
    public CarPassport passport;
    public PhysType.CarType car_type = PhysType.CarType.RACE_CAR;
    public int pitstall_idx;

    protected CarEntry(CarPassport passport)
    {
        this.passport = passport;
    }

    /// <summary>
    /// The driver's persona from the game mode's persona list; null without a passport.
    /// </summary>
    public virtual IPersona persona
    {
        get
        {
            if (passport == null || passport.persona_id == null) return null;
            return GSProxy.gameState.GetGameDataProvider().personaList.GetById(passport.persona_id);
        }
    }

    public virtual string driver_name
    {
        get
        {
            IPersona p = persona;
            return p == null ? "" : p.driverName;
        }
    }

    public virtual bool IsPlayerCar() { return false; }
    public virtual bool IsNetCar() { return false; }
    public bool IsPaceCar() { return car_type == PhysType.CarType.PACE_CAR; }
}

/// <summary>
/// A car driven on this machine; player_idx is the local player (0 unless split screen).
/// </summary>
public class PlayerCarEntry : CarEntry
{
    public int player_idx;

    public PlayerCarEntry(int player_idx, CarPassport passport) : base(passport)
    {
        this.player_idx = player_idx;
    }

    public override bool IsPlayerCar() { return true; }
}

public class AICarEntry : CarEntry
{
    public AICarEntry(CarPassport passport) : base(passport)
    {
    }
}

/// <summary>
/// The pace car: it has no driver and does not race, so its passport names no participant.
/// </summary>
public class PaceCarEntry : CarEntry
{
    public PaceCarEntry() : base(new CarPassport(null, ParticipantId.INVALID_ID, CarAppearanceId.PACE_CAR_ID))
    {
        car_type = PhysType.CarType.PACE_CAR;
    }
}
