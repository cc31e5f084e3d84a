/*
 * Keeps a level-scaled return time for the dash-back skill and resolves it to a single value for
 * each new instance.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 冲刺之后返回的技能数据。
    /// </summary>
    public class DashBackSkillData : ISkillData
    {
        /// <summary>
        /// 冲刺返回的时间，秒为单位。
        /// </summary>
        private LevelVar<double> _backTime = LevelVar<double>.ZERO;

        public LevelVar<double> BackTime
        {
            get { return _backTime; }
        }

        /// <summary>
        /// 初始化冲刺后返回技能的数据。
        /// </summary>
        /// <param name="backTime">冲刺返回的时间，秒为单位。</param>
        public void Init(LevelVar<double> backTime)
        {
            // Combines with the current value through Add instead of overwriting it.
            _backTime = _backTime.Add(backTime);
        }

        /// <summary>
        /// 获取冲刺后返回类型技能的实例。
        /// </summary>
        /// <param name="level"></param>
        /// <param name="passiveLevel"></param>
        /// <returns></returns>
        public IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            // The level-scaled value is fixed here through Get, so the skill holds one seconds
            // value for these levels.
            return new DashBackSkill() { BackTime = _backTime.Get(level, passiveLevel, extraLv) };
        }
    }
}
