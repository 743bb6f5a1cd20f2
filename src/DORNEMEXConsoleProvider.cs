using System;
using System.Collections.Generic;
using NHostData;
using UnityEngine;

/// <summary>
/// Keeps the tuning values the physics offers for live adjustment: each is a float or bool
/// that lives on the native side, found by key space and name.
/// </summary>
public class DORNEMEXConsoleProvider : MonoBehaviour, IConsoleProvider
{
    private struct Entry
    {
        public IntPtr pval;
        public ConsoleValueType vt;
    }

    private readonly Dictionary<string, Entry> m_entries = new Dictionary<string, Entry>();

    private static string key(string keyspace, string name)
    {
        return keyspace + "." + name;
    }

    void IConsoleProvider.Register(string keyspace, string name, IntPtr pval, ConsoleValueType vt)
    {
        m_entries[key(keyspace, name)] = new Entry { pval = pval, vt = vt };
    }
}
