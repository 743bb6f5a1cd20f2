/*
 * Registers a named value in a keyspace by raw pointer, with ConsoleValueType stating whether it
 * is a float or a bool.
 */
using System;

namespace NHostData {
    public enum ConsoleValueType
    {
        T_FLOAT,
        T_BOOL
    }

    public interface IConsoleProvider
    {
		void Register(string keyspace, string name, IntPtr pval, ConsoleValueType vt);
	}
}
