/*
 * Parses tab-separated tables into ConfigData rows by reflection and caches one dictionary per row
 * type. parseExcelAndCache maps each header column to a public instance field, converts each cell
 * through parseCell, and keys rows by the id field. get and contains then read that cache. Until a
 * table has been parsed for a type, lookups give null or false.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.Reflection;

/// <summary>
/// 表格配置：制表符分隔的文本(Config/类型名.txt)。第一行为字段名(类的公有字段，其他列不读)，
/// 之后每行一条记录，空行和以 '#' 开头的行跳过，以 id 字段为键。
/// 单元格：数字按 InvariantCulture；bool 为 true/false 或 1/0；枚举为成员名或数字；数组项用 ',' 分隔，
/// 二维数组行用 ';' 分隔；字典为 "键:值" 用 ';' 分隔(字符串数组的值用 ',' 分隔)；空单元格保留默认值。
/// </summary>
public static class Config {

	/// <summary>
	/// Generic static holder: each T gets its own Rows field, so tables of different row types
	/// never share storage.
	/// </summary>
	private static class Table<T> where T : ConfigData {
		public static Dictionary<string, T> Rows;
	}

	/// <summary>
	/// 解析整张表并缓存，同类型再次解析时整表替换
	/// </summary>
	public static void parseExcelAndCache<T> (string name, object info) where T : ConfigData, new() {
		string[] lines = ((string)info).Split('\n');
		string[] header = lines[0].TrimEnd('\r').Split('\t');
		// fields[i] stays null for a header with no matching public field, and that column is then
		// skipped for every row.
		FieldInfo[] fields = new FieldInfo[header.Length];
		for (int i = 0; i < header.Length; i++)
			fields[i] = typeof(T).GetField(header[i], BindingFlags.Public | BindingFlags.Instance);
		FieldInfo idField = typeof(T).GetField("id");

		Dictionary<string, T> rows = new Dictionary<string, T>();
		for (int l = 1; l < lines.Length; l++) {
			string line = lines[l].TrimEnd('\r');
			if (line.Trim().Length == 0 || line[0] == '#')
				continue;
			string[] cells = line.Split('\t');
			T row = new T();
			// Cells beyond the header are ignored. A short line leaves its trailing fields at
			// their defaults.
			for (int i = 0; i < cells.Length && i < fields.Length; i++) {
				if (fields[i] == null || cells[i].Length == 0)
					continue;
				try {
					fields[i].SetValue(row, parseCell(fields[i].FieldType, cells[i]));
				} catch (Exception e) {
					throw new FormatException(name + " line " + (l + 1) + " " + header[i] + ": " + e.Message, e);
				}
			}
			rows[(string)idField.GetValue(row)] = row;
		}
		// The whole table is swapped in only after every row has parsed, so a FormatException
		// leaves the previous table in place.
		Table<T>.Rows = rows;
	}

	private static object parseCell (Type type, string text) {
		if (type == typeof(string))
			return text;
		if (type.IsArray) {
			Type itemType = type.GetElementType();
			// Arrays of arrays split rows on ';' and items on ','. For example, "1,2;3" for
			// int[][] gives [[1,2],[3]].
			string[] items = text.Split(itemType.IsArray ? ';' : ',');
			Array array = Array.CreateInstance(itemType, items.Length);
			for (int i = 0; i < items.Length; i++)
				array.SetValue(parseCell(itemType, items[i]), i);
			return array;
		}
		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(Dictionary<,>)) {
			IDictionary dic = (IDictionary)Activator.CreateInstance(type);
			Type valueType = type.GetGenericArguments()[1];
			foreach (string pair in text.Split(';')) {
				int colon = pair.IndexOf(':');
				dic[pair.Substring(0, colon)] = parseCell(valueType, pair.Substring(colon + 1));
			}
			return dic;
		}
		if (type.IsEnum)
			return Enum.Parse(type, text);
		if (type == typeof(bool))
			return text == "true" || text == "1";
		return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// 记录，不存在(或表未加载)时为 null
	/// </summary>
	public static T get<T> (string id) where T : ConfigData {
		T row = null;
		if (Table<T>.Rows != null)
			Table<T>.Rows.TryGetValue(id, out row);
		return row;
	}

	/// <summary>
	/// 表是否已加载
	/// </summary>
	public static bool contains<T> () where T : ConfigData {
		return Table<T>.Rows != null;
	}

	public static bool contains<T> (string id) where T : ConfigData {
		return Table<T>.Rows != null && Table<T>.Rows.ContainsKey(id);
	}
}
