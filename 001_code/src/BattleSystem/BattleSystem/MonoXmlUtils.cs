/*
 * Turns XML text into SecurityElement records and reads typed values from their attributes.
 * ParseRecords converts each child of the root, together with its attributes and nested elements,
 * into a SecurityElement. Each Read method then pulls one attribute and falls back to a zero-like
 * value when the attribute is absent or empty. Level values either wrap a constant or look up a
 * SkillLevelConfig row through ConfigManager and build a table-driven LevelVar from its
 * ConfigString.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
using System.Security;
using System.Xml.Linq;
using BattleSystem;

namespace Mono.Xml
{
    /// <summary>
    /// xml 配置：把 xml 文本转成 SecurityElement 记录，从属性读出值。写法：
    /// 数字为十进制(InvariantCulture)；bool 为 true/false；枚举为成员名(或数字)；
    /// 掩码为枚举名(ReadEnumMask)或整数(ReadIntMask)，多个用 '|' 连接；向量、数组的数用 ',' 分隔；
    /// 等级数值为常数，或 "#等级配置ID" 引用 ConfigLevel.xml 的记录；
    /// ID 为十进制数，可带后缀 P(所引用的配置按被动等级解析)、E(外功等级)，如 "1001P"。
    /// 属性不存在时：字符串为 null，bool 为 false，数字、枚举、掩码、ID 为 0，数组为空，向量为 (0,0)，等级数值为 ZERO。
    /// </summary>
    public static class MonoXmlUtils
    {
        /// <summary>
        /// xml 文本的全部记录(根元素的子元素)
        /// </summary>
        public static SecurityElement[] ParseRecords(string xmlText)
        {
            List<SecurityElement> records = new List<SecurityElement>();
            // Each direct child of the root becomes one record. ToSecurityElement carries over
            // attributes and child elements but not element text.
            foreach (XElement x in XDocument.Parse(xmlText).Root.Elements())
                records.Add(ToSecurityElement(x));
            return records.ToArray();
        }

        // SecurityElement.FromString 在 .NET 上不可用；属性以转义形式加入，Attribute() 返回原文
        private static SecurityElement ToSecurityElement(XElement x)
        {
            SecurityElement e = new SecurityElement(x.Name.LocalName);
            foreach (XAttribute a in x.Attributes())
                e.AddAttribute(a.Name.LocalName, SecurityElement.Escape(a.Value));
            foreach (XElement c in x.Elements())
                e.AddChild(ToSecurityElement(c));
            return e;
        }

        public static string ReadString(this SecurityElement e, string attr)
        {
            return e.Attribute(attr);
        }

        public static bool ReadBool(this SecurityElement e, string attr)
        {
            // Only the exact lowercase text "true" gives true; "True" or "1" give false.
            return e.Attribute(attr) == "true";
        }

        public static double ReadDouble(this SecurityElement e, string attr)
        {
            return ReadNumber<double>(e, attr);
        }

        public static int ReadInt(this SecurityElement e, string attr)
        {
            return ReadNumber<int>(e, attr);
        }

        public static uint ReadUint(this SecurityElement e, string attr)
        {
            return ReadNumber<uint>(e, attr);
        }

        private static T ReadNumber<T>(SecurityElement e, string attr) where T : INumber<T>
        {
            string s = e.Attribute(attr);
            // Missing or empty text gives zero. Malformed text makes Parse throw.
            return string.IsNullOrEmpty(s) ? T.Zero : T.Parse(s, CultureInfo.InvariantCulture);
        }

        public static int ReadEnum(this SecurityElement e, string attr, Type enumType)
        {
            string s = e.Attribute(attr);
            // Enum.Parse accepts a member name or numeric text, and the result is converted to its
            // int value.
            return string.IsNullOrEmpty(s) ? 0 : Convert.ToInt32(Enum.Parse(enumType, s));
        }

        public static T ReadEnum<T>(this SecurityElement e, string attr) where T : struct, Enum
        {
            string s = e.Attribute(attr);
            return string.IsNullOrEmpty(s) ? default(T) : Enum.Parse<T>(s);
        }

        public static uint ReadEnumMask(this SecurityElement e, string attr, Type enumType)
        {
            return ReadMask(e, attr, s => Convert.ToUInt32(Enum.Parse(enumType, s)));
        }

        public static uint ReadIntMask(this SecurityElement e, string attr)
        {
            return ReadMask(e, attr, s => uint.Parse(s, CultureInfo.InvariantCulture));
        }

        private static uint ReadMask(SecurityElement e, string attr, Func<string, uint> value)
        {
            uint mask = 0;
            string s = e.Attribute(attr);
            // Each '|' part goes through the value function and is OR-ed in. For example, "1|4" in
            // ReadIntMask gives 5, and a part that fails to parse throws.
            if (!string.IsNullOrEmpty(s))
                foreach (string part in s.Split('|'))
                    mask |= value(part);
            return mask;
        }

        /// <summary>
        /// 引用其他配置的 ID
        /// </summary>
        /// <param name="passiveLevel">带 P：所引用的配置强制按被动解析</param>
        /// <param name="extraLevel">带 E：外功等级</param>
        public static uint ReadID(this SecurityElement e, string attr, out bool passiveLevel, out bool extraLevel)
        {
            string s = e.Attribute(attr) ?? "";
            // The suffix letters may come in either order. For example, "1001PE" and "1001EP" both
            // give 1001 with both flags true, and "1001" gives both false.
            passiveLevel = s.Contains('P');
            extraLevel = s.Contains('E');
            s = s.TrimEnd('P', 'E');
            // A missing attribute becomes "" and yields 0. "P" alone also trims to empty, so it
            // gives 0 with passiveLevel true.
            return s.Length == 0 ? 0 : uint.Parse(s, CultureInfo.InvariantCulture);
        }

        public static Vector2f ReadVector(this SecurityElement e, string attr)
        {
            double[] v = ReadArray<double>(e, attr);
            // A present attribute must hold at least two numbers. For example, "1.5,2" gives (1.5,
            // 2), and further numbers are ignored.
            return v.Length == 0 ? Vector2f.ZERO : new Vector2f(v[0], v[1]);
        }

        public static T[] ReadArray<T>(this SecurityElement e, string attr)
        {
            string s = e.Attribute(attr);
            if (string.IsNullOrEmpty(s))
                return new T[0];
            string[] parts = s.Split(',');
            T[] values = new T[parts.Length];
            for (int i = 0; i < parts.Length; i++)
                values[i] = (T)Convert.ChangeType(parts[i], typeof(T), CultureInfo.InvariantCulture);
            return values;
        }

        public static LevelVar<double> ReadDoubleLevel(this SecurityElement e, string attr, bool passive)
        {
            return ReadLevel<double>(e, attr, passive);
        }

        public static LevelVar<int> ReadIntLevel(this SecurityElement e, string attr, bool passive)
        {
            return ReadLevel<int>(e, attr, passive);
        }

        public static LevelVar<uint> ReadUintLevel(this SecurityElement e, string attr, bool passive)
        {
            return ReadLevel<uint>(e, attr, passive);
        }

        /// <param name="passive">true：由被动等级取值，否则由主动等级</param>
        private static LevelVar<T> ReadLevel<T>(SecurityElement e, string attr, bool passive) where T : struct, INumber<T>
        {
            string s = e.Attribute(attr);
            if (string.IsNullOrEmpty(s))
                return LevelVar<T>.ZERO;
            // Constants are parsed as double, and CreateTruncating then drops the fraction for
            // integer types, so "2.7" read as int gives 2.
            if (s[0] != '#')
                return new ConstantLevelVar<T>(T.CreateTruncating(double.Parse(s, CultureInfo.InvariantCulture)));
            // The text after '#' is the SkillLevelConfig ID passed to ConfigManager.Get, and that
            // record's ConfigString feeds the level table.
            SkillLevelConfig table = (SkillLevelConfig)ConfigManager.Instance.Get(ConfigManager.eConfigType.SkillLevelConfig,
                uint.Parse(s.Substring(1), CultureInfo.InvariantCulture), null, 0, false, true);
            return new LevelTableVar<T>(table.ConfigString, passive);
        }

        /// <summary>
        /// 数值相同的新对象(ZERO 仍为 ZERO)，实例改 SumFactor 时不影响配置
        /// </summary>
        public static LevelVar<T> GetSameNewObjLevelVar<T>(LevelVar<T> src) where T : struct, INumber<T>
        {
            // Add(ZERO) always falls back to src itself. The result is ZERO when src counts as
            // zero, and otherwise a CopyLevelVar that wraps src.
            return src.Add(LevelVar<T>.ZERO);
        }
    }
}
