/*
 * Small shared helpers: Ignore calls that vanish unless a symbol is defined, a generic swap, a
 * transform reset, Select and Any loops over lists and arrays, and fixed product-name strings with
 * punctuation turned into underscores.
 */
using UnityEngine;

using System;
using System.Diagnostics;
using System.Collections.Generic;

namespace DORNEMEX
{
public static class Util {
	/// <summary>
	/// The Conditional attribute removes every call site unless the NEVER_DEFINE_ME symbol is
	/// defined, so the arguments are not even evaluated.
	/// </summary>
	[Conditional("NEVER_DEFINE_ME")]
	public static void Ignore<T>(T foo) {
		return;
	}
	[Conditional("NEVER_DEFINE_ME")]
	public static void Ignore<T>(ref T foo) {
		return;
	}

	public static void Swap<T>(ref T a, ref T b)
	{
		T c = a;
		a = b;
		b = c;
	}

	public static bool AlwaysFalse() { return false; }
	public static bool AlwaysTrue() { return true; }

	public static bool ThisPlatformDoesNotLikeForwardSlashesInPathsForFileLib() { return true; }

	/// <summary>
	/// Resets local position, rotation and scale so the transform matches its parent, and returns
	/// the same transform for chaining.
	/// </summary>
	public static Transform MakeIdentityTransform(Transform t) {
		t.localPosition = Vector3.zero;
		t.localRotation = Quaternion.identity;
		t.localScale = Vector3.one;
		return (t);
	}

	static public void LogMemUsage(string label) {
		return;
	}

	//http://msdn.microsoft.com/en-us/library/bb548891.aspx
	public static List<R> DORNEMEXSelect<T, R>(List<T> list, Func<T, R> transform_func)
	{
		// Null in gives null out, whereas DORNEMEXAny throws on a null list.
		if (list == null) return null;

		List<R> result = new List<R>();
		for (int i = 0; i < list.Count; i++) {
			result.Add(transform_func(list[i]));
		}
		return result;
	}
	public static R[] DORNEMEXSelect<T, R>(T[] array, Func<T, R> transform_func)
	{
		// Same null-in, null-out rule as the list overload.
		if (array == null) return null;

		// The output has the input's length, each slot holding the mapped value from the same
		// index.
		R[] result = new R[array.Length];
		for (int i = 0; i < array.Length; i++) {
			result[i] = transform_func(array[i]);
		}
		return result;
	}
	//http://msdn.microsoft.com/en-us/library/bb548891.aspx
	public static bool DORNEMEXAny<T>(List<T> list, Func<T, bool> predicate)
	{
		for (int i = 0; i < list.Count; i++) {
			if (predicate(list[i])) return true;
		}
		return false;
	}
	public static bool DORNEMEXAny<T>(T[] array, Func<T, bool> predicate)
	{
		for (int i = 0; i < array.Length; i++) {
			if (predicate(array[i])) return true;
		}
		return false;
	}
	/// <summary>
	/// Replaces every char that is neither letter nor digit with an underscore, keeping the length;
	/// e.g. "a-b c" becomes "a_b_c".
	/// </summary>
	static string simplify_string(string s)
	{
		char[] cs = s.ToCharArray();
		for (int i = 0; i < cs.Length; i++) {
			if (!char.IsLetterOrDigit(cs[i])) cs[i] = '_';
		}
		return new string(cs);
	}
	public static string GetProductName()
	{
		return "Champion's All-American Racing";
	}
	public static string GetSimplifiedProductName()
	{
		return simplify_string(GetProductName());
	}
	public static string GetShortProductName()
	{
		return simplify_string("AllAmericanRacing");
	}
}
} // namespace DORNEMEX {
