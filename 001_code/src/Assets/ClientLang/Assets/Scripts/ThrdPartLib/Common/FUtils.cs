/*
 * Helpers for a lowercase hex MD5 of a string's UTF-8 bytes and a typed wrapper over Enum.Parse.
 */
using System;
using System.Security.Cryptography;
using System.Text;

public static class FUtils {

	/// <summary>
	/// 字符串(UTF-8)的 MD5, 小写十六进制
	/// </summary>
	public static string GetMD5 (string s) {
		return Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(s)));
	}

	public static T EnumParse<T> (string s) {
		return (T)Enum.Parse(typeof(T), s);
	}
}
