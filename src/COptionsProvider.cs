/*
 * Stores game, per-player and per-controller options for NHostData in string-keyed dictionaries,
 * where the first write for a key wins. Each Get call returns the stored value for a key, or
 * stores and returns the caller's value if the key is new. Player and controller stores are fixed
 * arrays sized by the constants below, so indices must be 0 to 3.
 */
using System.Collections.Generic;
using NHostData;

public class COptionsProvider : NHostData.IOptionsProvider
{
    const int MAX_PLAYERS = 4;      // These match the defines in b_options_dict.h of NHostData.lib
    const int MAX_CONTROLLERS = 4;
    private class BoolDictionary : Dictionary<string, bool> { }
    private class FloatDictionary : Dictionary<string, float> { }

    BoolDictionary m_game;
    BoolDictionary[] m_player;
    BoolDictionary[] m_controller;
    FloatDictionary[] m_controller_real;

    /// <summary>
    /// Lookup that seeds missing keys: a key that is already present keeps its value and cur_value
    /// is ignored, while an absent key is added with cur_value. For example, a first call with
    /// ("x", true) stores true, and a later call with ("x", false) still returns true.
    /// </summary>
    static T get_and_or_set_value<T>(System.Collections.Generic.Dictionary<string, T> d, string key, T cur_value)
    {
        T result;

        if (d.TryGetValue(key, out result))
            return result;

        d.Add(key, cur_value);
        return cur_value;
    }


    static T[] make_array<T>(int cnt) where T : new()
    {
        T[] result = new T[cnt];
        for (int i = 0; i != cnt; ++i)
            result[i] = new T();
        return result;
    }

    //-----------
    // NHostData.IOptionsProvider
    public COptionsProvider()
    {
        m_game = new BoolDictionary();
        m_player = make_array<BoolDictionary>(MAX_PLAYERS);
        m_controller = make_array<BoolDictionary>(MAX_CONTROLLERS);
        m_controller_real = make_array<FloatDictionary>(MAX_CONTROLLERS);
    }

    public float GetControllerReal(int controller_idx, string item, float current_value)
    {
        return get_and_or_set_value<float>(m_controller_real[controller_idx], item, current_value);
    }

    public bool GetControllerBool(int controller_idx, string item, bool current_value)
    {
        return get_and_or_set_value<bool>(m_controller[controller_idx], item, current_value);
    }

    public bool GetPlayerBool(int player_idx, string item, bool current_value)
    {
        return get_and_or_set_value<bool>(m_player[player_idx], item, current_value);
    }

    public bool GetGameBool(string item, bool current_value)
    {
        return get_and_or_set_value<bool>(m_game, item, current_value);
    }
    //------------
}
