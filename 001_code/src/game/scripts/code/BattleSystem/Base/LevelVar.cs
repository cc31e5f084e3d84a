/*
 * Level-dependent numbers. Get evaluates Raw for the given levels, multiplies the result by
 * SumFactor and truncates it into T. ConstantLevelVar, CopyLevelVar and LevelTableVar each supply
 * Raw. ZERO marks a value that was not configured.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Numerics;
namespace BattleSystem {
    /// <summary>
    /// 随技能等级变化的数值。解析时的 passive 决定由主动等级还是被动等级取值。
    /// ZERO 表示"未配置"。
    /// </summary>
    public abstract class LevelVar<T> where T : struct, INumber<T> {

        /// <summary>
        /// One shared instance. Add returns it directly for unconfigured input, so comparing
        /// against ZERO still identifies unconfigured values.
        /// </summary>
        public static readonly LevelVar<T> ZERO = new ConstantLevelVar<T>(T.Zero);

        /// <summary>
        /// 整体系数(EnhanceD 的附加系数)，乘在取到的值上
        /// </summary>
        public double SumFactor { get; set; } = 1;

        /// <summary>
        /// 取值。外功等级(extraLevel)与融合技能(fuseSkill)不影响数值：数据中没有引用它们的写法
        /// </summary>
        public T Get(uint level, uint passiveLevel = 0, uint extraLevel = 0, Dictionary<string, string> fuseSkill = null) {
            // For example, Raw 10 with SumFactor 1.25 gives 12.5, which truncates to 12 for int.
            return T.CreateTruncating(Value(level, passiveLevel));
        }

        /// <summary>
        /// 重新计算LV：配置了的 other 覆盖本值，未配置(null 或常数 0)时保留本值(默认值)；
        /// 为新的对象(改它的 SumFactor 不影响配置里的数值)，两者都未配置时仍是 ZERO
        /// </summary>
        public LevelVar<T> Add(LevelVar<T> other) {
            // For example, this = 5 with other = ZERO gives a copy of 5, while other = 8 gives a
            // copy of 8.
            LevelVar<T> v = (other == null || other.IsZero) ? this : other;
            return v.IsZero ? ZERO : new CopyLevelVar<T>(v);
        }

        internal virtual bool IsZero { get { return false; } }

        internal double Value(uint level, uint passiveLevel) {
            return Raw(level, passiveLevel) * SumFactor;
        }

        protected abstract double Raw(uint level, uint passiveLevel);
    }

    internal class CopyLevelVar<T> : LevelVar<T> where T : struct, INumber<T> {
        private readonly LevelVar<T> src;

        public CopyLevelVar(LevelVar<T> src) {
            this.src = src;
        }

        protected override double Raw(uint level, uint passiveLevel) {
            // Goes through src.Value, so both src's SumFactor and this object's SumFactor multiply
            // the result.
            return src.Value(level, passiveLevel);
        }
    }

    /// <summary>
    /// ConfigLevel.xml 的等级表(SkillLevelConfig.ConfigString)：
    /// "List 初始值 成长值" 取 初始值+(等级-1)*成长值；"Array v1 v2 …" 取第 等级 个值，超出取最后一个。等级 0 按 1 算
    /// </summary>
    internal class LevelTableVar<T> : LevelVar<T> where T : struct, INumber<T> {
        private readonly bool list;
        private readonly double[] values;
        private readonly bool passive;

        public LevelTableVar(string configString, bool passive) {
            string[] parts = configString.Split(' ', StringSplitOptions.RemoveEmptyEntries);
            list = parts[0] == "List";
            // values holds every number after the keyword, so a List needs at least two.
            values = new double[parts.Length - 1];
            for (int i = 0; i < values.Length; i++)
                values[i] = double.Parse(parts[i + 1], CultureInfo.InvariantCulture);
            this.passive = passive;
        }

        protected override double Raw(uint level, uint passiveLevel) {
            uint lv = Math.Max(passive ? passiveLevel : level, 1u);
            // For example, "List 10 2" at level 3 gives 10 + 2*2 = 14, and "Array 5 7 9" at level
            // 5 clamps to 9.
            return list ? values[0] + (lv - 1) * values[1] : values[Math.Min(lv, (uint)values.Length) - 1];
        }
    }
}
