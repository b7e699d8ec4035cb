using System;
using System.Collections.Generic;

// Drops the references a component holds (lists, arrays, dictionaries, objects) so they can be collected once it is destroyed.
public static class CleanUpUtils
{
	public static void CleanUp<T>(ref T obj)
	{
		obj = default(T);
	}

	public static void CleanUp<T>(ref T[] array)
	{
		if (array != null)
			Array.Clear(array, 0, array.Length);
		array = null;
	}

	public static void CleanUp<T>(ref List<T> list)
	{
		if (list != null)
			list.Clear();
		list = null;
	}

	public static void CleanUp<K, V>(ref Dictionary<K, V> dict)
	{
		if (dict != null)
			dict.Clear();
		dict = null;
	}

	public static void CleanUp<K, V>(ref ObmelorDictionary<K, V> dict)
	{
		if (dict != null)
			dict.Clear();
		dict = null;
	}

	// for collections of plain values
	public static void CleanUpSimple<T>(ref List<T> list)
	{
		CleanUp(ref list);
	}

	public static void CleanUpSimple<T>(ref T[] array)
	{
		CleanUp(ref array);
	}
}
