/*
 * Holds a level-scaled dash distance and dash duration, both starting at ZERO, and evaluates them
 * into a DashSkill for a given main, passive and extra level. Init must be called before
 * GetInstance, or both values stay at ZERO.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 冲刺类型技能的数据。
    /// </summary>
    public class DashSkillData : ISkillData
    {
        /// <summary>
        /// 冲刺距离。
        /// </summary>
        private LevelVar<double> _distanceOffset = LevelVar<double>.ZERO;
        public LevelVar<double> DistanceOffset
        {
            get { return _distanceOffset; }
        }

        /// <summary>
        /// 冲刺持续的时间，以秒为单位。
        /// </summary>
        private LevelVar<double> _dashTime = LevelVar<double>.ZERO;
        public LevelVar<double> DashTime
        {
            get { return _dashTime; }
        }

        /// <summary>
        /// 初始化冲刺技能数据。
        /// </summary>
        /// <param name="distanceOffset">冲刺距离。</param>
        /// <param name="dashTime">冲刺持续的时间，以秒为单位。</param>
        public void Init(LevelVar<double> distanceOffset, LevelVar<double> dashTime)
        {
            // Values are merged through Add rather than assigned, in the same way as the other
            // skill data Init methods.
            _distanceOffset = _distanceOffset.Add(distanceOffset);
            _dashTime = _dashTime.Add(dashTime);
        }

        /// <summary>
        /// 获取冲刺类型技能的实例。
        /// </summary>
        /// <param name="level"></param>
        /// <param name="passiveLevel"></param>
        /// <returns></returns>
        public IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            // Both fields are evaluated with the same three levels, so distance and time match one
            // skill level set.
            return new DashSkill() { DashTime = _dashTime.Get(level, passiveLevel, extraLv), DistanceOffset = _distanceOffset.Get(level, passiveLevel, extraLv) };
        }
    }
}
