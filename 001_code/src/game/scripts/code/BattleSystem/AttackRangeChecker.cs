/*
 * AI status check that compares the squared distance from the role to its aggro target against the
 * squared maximum or minimum range. Having no target gives false.
 */
namespace BattleSystem
{
    /// <summary>
    /// 与仇恨目标的距离: OutMaxRange 时是否大于最大攻击距离, lessMinRange 时是否小于最小攻击距离
    /// </summary>
    public class AttackRangeChecker : AI.IStatusChecker
    {
        public enum eCheckMode
        {
            OutMaxRange,
            lessMinRange,
        }

        private readonly BattleRole role;
        private readonly eCheckMode mode;
        private double min;
        private double max;

        public AttackRangeChecker(BattleRole role, double min, double max, eCheckMode mode)
        {
            this.role = role;
            this.mode = mode;
            SetAttackRange(min, max);
        }

        /// <summary>
        /// Can be called later to change the ranges without building a new checker.
        /// </summary>
        public void SetAttackRange(double min, double max)
        {
            this.min = min;
            this.max = max;
        }

        public bool Check()
        {
            var target = role.Aggro.Target;
            if (target == null)
            {
                return false;
            }
            double distanceSquared = role.Pos.DistanceSquared(target.Pos);
            // Squaring avoids a square root. For example, with max 3 and the target 4 away,
            // OutMaxRange compares 16 > 9 and returns true.
            return mode == eCheckMode.OutMaxRange ? distanceSquared > max * max : distanceSquared < min * min;
        }
    }
}
