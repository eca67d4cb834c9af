using System;
using System.Text;

/// <summary>
/// 数値ユーティリティ: lists in the "[a,b,c,]" form of the save data, and numbers in Japanese units.
/// </summary>
public static class NumberUtility
{
	static readonly string[] UNITS = { "", "万", "億", "兆", "京", "垓", "秭", "穣", "溝", "澗", "正", "載", "極" };

	delegate bool Parser<T>(string s, out T value);

	public static string FromValues<T>(T[] values)
	{
		StringBuilder sb = new StringBuilder("[");
		foreach(T value in values)
		{
			sb.Append(value).Append(",");
		}
		return sb.Append("]").ToString();
	}

	public static bool TryValues(string s, out int[] values)
	{
		return TryParse(s, int.TryParse, out values);
	}

	public static bool TryValues(string s, out double[] values)
	{
		return TryParse(s, double.TryParse, out values);
	}

	/// <summary>
	/// Fills the given array from the front, keeping its length.
	/// </summary>
	public static bool TryValues(string s, ref float[] values)
	{
		return Fill(TryParse(s, float.TryParse, out float[] parsed), parsed, values);
	}

	/// <summary>
	/// Fills the given array from the front, keeping its length.
	/// </summary>
	public static bool TryValues(string s, ref string[] values)
	{
		return Fill(TryParse(s, (string item, out string value) => { value = item; return true; }, out string[] parsed), parsed, values);
	}

	/// <summary>
	/// Reads both "[1,0,]" and "0101".
	/// </summary>
	public static bool[] ToBools(string s)
	{
		if(s.StartsWith("["))
		{
			int[] values;
			TryValues(s, out values);
			return Array.ConvertAll(values, v => v != 0);
		}
		return Array.ConvertAll(s.Trim().ToCharArray(), c => c == '1');
	}

	/// <summary>
	/// The value in the largest Japanese unit it reaches, e.g. 123456789 gives "1.23億" with 2 digits.
	/// </summary>
	/// <param name="digits">Decimal places kept.</param>
	/// <param name="isFloor">Cuts the places off instead of rounding.</param>
	public static string FormatUnit(double value, int digits, bool isFloor)
	{
		int unit = 0;
		while(value >= 10000 && unit < UNITS.Length - 1)
		{
			value /= 10000;
			unit++;
		}
		double scale = Math.Pow(10, digits);
		value = (isFloor ? Math.Floor(value * scale) : Math.Round(value * scale)) / scale;
		return value.ToString("0." + new string('#', digits)) + UNITS[unit];
	}

	static bool TryParse<T>(string s, Parser<T> parse, out T[] values)
	{
		string inner = s.Trim().TrimStart('[').TrimEnd(']');
		if(inner.EndsWith(",")) inner = inner.Substring(0, inner.Length - 1);
		string[] items = s.Trim() == "[]" ? new string[0] : inner.Split(',');
		values = new T[items.Length];
		bool ok = true;
		for(int i = 0; i < items.Length; i++)
		{
			ok &= parse(items[i], out values[i]) || items[i] == string.Empty;
		}
		return ok;
	}

	static bool Fill<T>(bool ok, T[] parsed, T[] values)
	{
		Array.Copy(parsed, values, Math.Min(parsed.Length, values.Length));
		return ok;
	}
}
