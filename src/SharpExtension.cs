using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;

/// <summary>
/// Reads values out of decoded JSON: numbers come as double, sometimes as strings; a missing or
/// unreadable value gives the default.
/// </summary>
public static class SharpExtension
{
	public static int ToInt(this object obj, int def)
	{
		double value;
		return ToDouble(obj, out value) ? (int)value : def;
	}

	public static int ToInt(this Hashtable hash, string key, int def)
	{
		return ToInt(hash[key], def);
	}

	public static float ToFloat(this object obj, float def)
	{
		double value;
		return ToDouble(obj, out value) ? (float)value : def;
	}

	public static string ToStr(this object obj, string def)
	{
		return obj == null ? def : Convert.ToString(obj, CultureInfo.InvariantCulture);
	}

	public static string ToStr(this Hashtable hash, string key, string def = "")
	{
		return ToStr(hash[key], def);
	}

	/// <summary>
	/// A JSON list (or any sequence) as an array of T; null gives an empty array.
	/// </summary>
	public static T[] ToArrayAs<T>(this object obj)
	{
		List<T> result = new List<T>();
		IEnumerable items = obj as IEnumerable;
		if (items != null && !(obj is string))
		{
			foreach (object item in items)
			{
				result.Add((T)item);
			}
		}
		return result.ToArray();
	}

	public static T RandomItem<T>(this T[] array)
	{
		return array[UnityEngine.Random.Range(0, array.Length)];
	}

	private static bool ToDouble(object obj, out double value)
	{
		value = 0;
		if (obj == null)
		{
			return false;
		}
		string text = obj as string;
		if (text != null)
		{
			return double.TryParse(text, NumberStyles.Float, CultureInfo.InvariantCulture, out value);
		}
		try
		{
			value = Convert.ToDouble(obj, CultureInfo.InvariantCulture);
			return true;
		}
		catch (Exception)
		{
			return false;
		}
	}
}
