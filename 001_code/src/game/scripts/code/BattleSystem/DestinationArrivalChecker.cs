/*
 * AI status check that reports arrival once the role is within ArrivalDistance of a destination,
 * which SetDestination can replace at any time.
 */
namespace BattleSystem
{
    /// <summary>
    /// 是否已到达寻路终点: 距离不超过 ArrivalDistance (以每秒3的速度前进时, 两次AI判断之间约走1)
    /// </summary>
    public class DestinationArrivalChecker : AI.IStatusChecker
    {
        private const double ArrivalDistance = 1;

        private readonly BattleRole role;
        private Vector2f destination;

        public DestinationArrivalChecker(BattleRole role, double x, double y)
        {
            this.role = role;
            SetDestination(x, y);
        }

        public void SetDestination(double x, double y)
        {
            destination = new Vector2f(x, y);
        }

        public bool Check()
        {
            // Compares squared values so no square root is needed; a gap of 0.8 gives 0.64, which
            // is within 1 and counts as arrived.
            return role.Pos.DistanceSquared(destination) <= ArrivalDistance * ArrivalDistance;
        }
    }
}
