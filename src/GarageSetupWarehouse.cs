/*
 * Stores garage setups in a flat list of key/value pairs, where a key combines track, league,
 * player index and a race or qualify slot, and exposes that list for saving and loading. Lookups
 * scan the list comparing all four key fields; reading a missing key inserts its default, and
 * writing overwrites or appends. A small helper in the same file turns a finishing place into
 * stage points.
 */
using System;
using System.Collections.Generic;
using DORNEMEX;

public static class StagePointsHelper{

    public static int GetPointsForPlace(int place)
    {
        // Subtracts the place from 10 and passes the result and 0 to iMax; for place 3 the
        // difference is 7, for place 12 it is -2.
        return DORNEMEXMath.iMax(10 - place, 0);
    }
}

public class GarageSetupWarehouse
{
    public class Key
    {
        public Key( TrackId id, LeagueId league, int player_idx, Slot slot)
        {
            this.id = id;
            this.league = league;
            this.player_idx = player_idx;
            this.slot = slot;
        }

        public bool IsEqual( Key k)
        {
            return k.league == league
                && k.player_idx == player_idx
                && k.slot == slot
                && k.id == id
                ;
        }

        public TrackId id;
        public LeagueId league;
        public int player_idx;
        public Slot slot;
    }

    [System.Serializable]
    public class KeyValuePair
    {
        public KeyValuePair(Key k, Value v)
        {
            key = k;
            value = v;
        }

        public Key key;
        public Value value;
    }

    public class Value
    {
        public Value(NHostData.GarageSetup s)
        {
            setup = s;
        }

        public NHostData.GarageSetup setup;
    }

    /// <summary>
    /// Invalid shares Max's value, 2, one past the last real slot.
    /// </summary>
    public enum Slot { Race, Qualify, Max, Invalid = Max };

    public string GetSetupName( Slot s)
    {
        // Any slot other than Race is named Qualify; a prefix of Cup with Slot.Race gives Cup
        // Race.
        return string.Format("{0} {1}", m_prefix, (s == Slot.Race) ? "Race" : "Qualify");
    }

    private readonly string m_prefix;

    private List<KeyValuePair> m_setups;

    public GarageSetupWarehouse( string prefix)
    {
        m_prefix = prefix;    
        m_setups = new List<KeyValuePair>();
    }

    private KeyValuePair find_setup( Key k)
    {
        // Linear search using Key.IsEqual; returns the first match or null.
        for ( int i = 0; i < m_setups.Count; i++)
        {
            if (m_setups[i].key.IsEqual(k) )
            {
                return m_setups[i];
            }
        }
        return null;
    }

    private KeyValuePair add_setup(Key key, Value v)
    {
        KeyValuePair kvp = new KeyValuePair(key, v);
        m_setups.Add(kvp);
        return kvp;
    }


    public Value GetSetup(Value default_data, Key key)
    {
        // A missing key is stored with default_data, so later calls return that same Value object
        // until SetSetup replaces it.
        KeyValuePair p = find_setup(key);

        if ( p == null )
        {
            p = add_setup(key, default_data);
        }

        return p.value;
    }

    public void SetSetup( Key key, Value v)
    {
        KeyValuePair p = find_setup(key);
        if ( p == null)
        {
            p = add_setup(key, v);
        }
        p.value = v;
    }

    public void Clear()
    {
        m_setups.Clear();
    }

    [Serializable]
    class GarageSetupWarehouseSaveable
    {
        public List<KeyValuePair> setups;
    }


    public object GetGarageSaveData()
    {
        // The saveable refers to the live list, not a copy, so later changes show up in it.
        GarageSetupWarehouseSaveable saveable = new GarageSetupWarehouseSaveable
        {
            setups = m_setups
        };
        return saveable;
    }

    public bool NotifyGarageLoad(object data)
    {
        // A wrong type leaves the current setups in place and returns false; otherwise the loaded
        // list replaces them.
        GarageSetupWarehouseSaveable saveable = data as GarageSetupWarehouseSaveable;

        if ( saveable == null )
        {
            return false;
        }

        this.m_setups = saveable.setups;
        return true;
    }
}
