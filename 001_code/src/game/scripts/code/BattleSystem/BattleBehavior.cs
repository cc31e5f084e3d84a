using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 行为(待机, 移动, 技能...)。同一时刻角色只执行一个行为, 由 BattleAvatar 驱动:
    /// 开始 -> 每帧活动 -> 结束(时长到了或活动返回 false) -> 回到默认行为
    /// </summary>
    public class BattleBehavior
    {
        /// <summary>
        /// 活动时间点(秒, 升序)。为空时每帧活动一次, time 为开始后经过的时间; 否则到达每个时间点时活动一次, time 为该时间点
        /// </summary>
        public List<double> AwakeTimes = new List<double>();

        public LevelVar<double> DurationL = LevelVar<double>.ZERO;

        public BattleBehavior(uint id)
        {
            ID = id;
        }

        public uint ID { get; set; }

        /// <summary>
        /// 时长(秒), 0 表示不限时
        /// </summary>
        public double Duration { get; set; }

        public virtual void OnBehaviorStart(BattleAvatar avatar)
        {
        }

        /// <summary>
        /// 返回 false 时行为结束
        /// </summary>
        public virtual bool OnBehaviorActivity(BattleAvatar avatar, double time)
        {
            return true;
        }

        /// <summary>
        /// 是否允许被 incomingBehavior 打断
        /// </summary>
        public virtual bool OnBehaviorInterrupt(BattleBehavior incomingBehavior)
        {
            return true;
        }

        /// <summary>
        /// 执行中的行为再次被执行(同一 ID)
        /// </summary>
        public virtual void OnBehaviorRefresh(BattleAvatar avatar, BattleBehavior incomingBehavior)
        {
        }

        public virtual void OnBehaviorEnd(BattleAvatar avatar)
        {
        }

        public virtual bool StartConditionCheck(BattleAvatar avatar)
        {
            return true;
        }
    }
}
