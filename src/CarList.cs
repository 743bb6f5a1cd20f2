using System.Collections.Generic;
using DORNEMEX;
using DORNEMEX.GameState;

/// <summary>
/// The cars of the current race, indexed by car number as the physics numbers them: the racing
/// cars in roster order, then the pace car.
/// </summary>
public class CarList
{
    private static CarList g_global;

    private List<CarEntry> m_cars = new List<CarEntry>();

    public static CarList GetGlobal()
    {
        if (g_global == null) {
            g_global = new CarList();
        }
        return g_global;
    }

    public CarEntry this[int car_idx]
    {
        get { return m_cars[car_idx]; }
    }

    /// <summary>
    /// Every car, the pace car included.
    /// </summary>
    public int Count()
    {
        return m_cars.Count;
    }

    public int GetRacingCarCount()
    {
        int n = 0;
        for (int i = 0; i < m_cars.Count; ++i) {
            if (!m_cars[i].IsPaceCar()) ++n;
        }
        return n;
    }

    public int CountPlayers()
    {
        int n = 0;
        for (int i = 0; i < m_cars.Count; ++i) {
            if (m_cars[i].IsPlayerCar()) ++n;
        }
        return n;
    }

    /// <summary>
    /// The car number of the player_idx-th player car in list order, or -1.
    /// </summary>
    public int GetPlayerCarNumber(int player_idx)
    {
        int n = 0;
        for (int i = 0; i < m_cars.Count; ++i) {
            if (!m_cars[i].IsPlayerCar()) continue;
            if (n == player_idx) return i;
            ++n;
        }
        return -1;
    }

    public CarEntry GetPlayerCar(int player_idx)
    {
        int car_idx = GetPlayerCarNumber(player_idx);
        return car_idx < 0 ? null : m_cars[car_idx];
    }

    /// <summary>
    /// Replaces the list with the given roster and a pace car after it. Each car gets the pit
    /// stall of its number.
    /// </summary>
    public void SetParticipants(List<CarEntry> participants)
    {
        m_cars = new List<CarEntry>();
        if (participants != null) {
            for (int i = 0; i < participants.Count; ++i) {
                if (participants[i] != null && !participants[i].IsPaceCar()) {
                    m_cars.Add(participants[i]);
                }
            }
        }
        m_cars.Add(new PaceCarEntry());
        for (int i = 0; i < m_cars.Count; ++i) {
            m_cars[i].pitstall_idx = i;
        }
    }

    /// <summary>
    /// A roster for a race started without a game mode's own: the game state's car list for
    /// that many cars, with the first num_player_cars cars driven by local players.
    /// </summary>
    public void FabricateNewCarList(int ai_cars, int num_player_cars, IEventInfo event_info)
    {
        List<CarEntry> src = GSProxy.gameState.MakeCarList(ai_cars + num_player_cars);
        var cars = new List<CarEntry>();
        int players = 0;
        if (src != null) {
            for (int i = 0; i < src.Count && cars.Count < ai_cars + num_player_cars; ++i) {
                CarEntry e = src[i];
                if (e == null || e.IsPaceCar()) continue;
                if (players < num_player_cars) {
                    cars.Add(new PlayerCarEntry(players, e.passport));
                    ++players;
                } else {
                    cars.Add(e.IsPlayerCar() ? new AICarEntry(e.passport) : e);
                }
            }
        }
        SetParticipants(cars);
    }
}
