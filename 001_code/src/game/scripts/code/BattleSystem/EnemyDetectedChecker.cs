/*
 * AI status check that is true when the role's aggro target exists and lies within the alert
 * range.
 */
namespace BattleSystem
{
    /// <summary>
    /// 仇恨目标存在且在警戒范围内(未设置时不限距离)
    /// </summary>
    public class EnemyDetectedChecker : AI.IStatusChecker
    {
        private readonly BattleRole role;
        /// <summary>
        /// MaxValue means no limit until SetAlertRange is called; a range of 5 stores 25.
        /// </summary>
        private double alertRangeSquared = double.MaxValue;

        public EnemyDetectedChecker(BattleRole role)
        {
            this.role = role;
        }

        public void SetAlertRange(double r)
        {
            alertRangeSquared = r * r;
        }

        public bool Check()
        {
            var target = role.Aggro.Target;
            return target != null && role.Pos.DistanceSquared(target.Pos) <= alertRangeSquared;
        }
    }
}
