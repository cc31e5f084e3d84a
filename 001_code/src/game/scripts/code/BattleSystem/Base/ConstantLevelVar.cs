/*
 * Level value that ignores both levels and always returns one stored number, kept as a double.
 */
using System.Numerics;
namespace BattleSystem {
    /// <summary>
    /// 不随等级变化的数值
    /// </summary>
    public class ConstantLevelVar<T> : LevelVar<T> where T : struct, INumber<T> {
        private readonly double value;

        public ConstantLevelVar(T v) {
            value = double.CreateTruncating(v);
        }

        /// <summary>
        /// IsZero lets LevelVar.Add treat a constant 0 as "not configured".
        /// </summary>
        internal override bool IsZero { get { return value == 0; } }

        protected override double Raw(uint level, uint passiveLevel) {
            return value;
        }
    }
}
