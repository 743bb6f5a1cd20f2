using System.Collections.Generic;
using DORNEMEX;

/// <summary>
/// Builds race rosters: the player cars first, then AI drivers drawn from a persona list.
/// </summary>
public static class CarListUtility
{
    /// <summary>
    /// The ids of the list's personas, less the excluded ones, in random order.
    /// </summary>
    public static List<PersonaId> GetRandomizedPersonaListExcluding(IPersonaList personas, List<PersonaId> exclude)
    {
        var ids = get_ids_excluding(personas, exclude);
        for (int i = ids.Count - 1; i > 0; --i) {
            int j = UnityEngine.Random.Range(0, i + 1);
            PersonaId t = ids[i];
            ids[i] = ids[j];
            ids[j] = t;
        }
        return ids;
    }

    /// <summary>
    /// The players, then AI drivers in random order up to car_count cars.
    /// </summary>
    public static List<CarEntry> MakeSimpleCarList(int car_count, CarPassport[] players, IPersonaList personas)
    {
        return make_car_list(car_count, players, GetRandomizedPersonaListExcluding(personas, player_persona_ids(players)));
    }

    /// <summary>
    /// As MakeSimpleCarList with the AI drivers in list order, so every run starts alike.
    /// </summary>
    public static List<CarEntry> MakeProfileCarList(int car_count, CarPassport[] players, IPersonaList personas)
    {
        return make_car_list(car_count, players, get_ids_excluding(personas, player_persona_ids(players)));
    }

    private static List<PersonaId> player_persona_ids(CarPassport[] players)
    {
        var ids = new List<PersonaId>();
        for (int i = 0; i < players.Length; ++i) {
            ids.Add(players[i].persona_id);
        }
        return ids;
    }

    private static List<PersonaId> get_ids_excluding(IPersonaList personas, List<PersonaId> exclude)
    {
        var ids = new List<PersonaId>();
        if (personas == null) return ids;
        for (int i = 0; i < personas.Count; ++i) {
            PersonaId id = personas[i].id;
            if (exclude == null || !exclude.Contains(id)) ids.Add(id);
        }
        return ids;
    }

    private static List<CarEntry> make_car_list(int car_count, CarPassport[] players, List<PersonaId> ai_ids)
    {
        var cars = new List<CarEntry>();
        for (int i = 0; i < players.Length && cars.Count < car_count; ++i) {
            cars.Add(new PlayerCarEntry(i, players[i]));
        }
        for (int i = 0; i < ai_ids.Count && cars.Count < car_count; ++i) {
            CarAppearanceId appearance = CarAppearanceManager.GetDefaultCarAppearanceForPersona(ai_ids[i]);
            cars.Add(new AICarEntry(new CarPassport(ai_ids[i], new ParticipantId(cars.Count), appearance)));
        }
        return cars;
    }
}
