/*
 * String extensions that parse integers and floats with invariant culture.
 */
using System.Globalization;

/// <summary>
/// 字符串扩展: 数字按 InvariantCulture 解析, 空或不合法的文本得 0
/// </summary>
public static class StringEx {

	public static bool IsNullOrEmpty (this string s) {
		return string.IsNullOrEmpty(s);
	}

	public static int ToInt (this string s) {
		int v;
		// TryParse fails on null, empty, out-of-range or malformed text, so "abc" and "3000000000"
		// both give 0.
		return int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
	}

	public static long ToLong (this string s) {
		long v;
		return long.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out v) ? v : 0;
	}

	public static float ToFloat (this string s) {
		float v;
		return float.TryParse(s, NumberStyles.Float, CultureInfo.InvariantCulture, out v) ? v : 0;
	}
}
