/*
 * Holds the sector's central angle as a level-scaled value and evaluates it into each SectorSkill.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 扇形技能的数据。
    /// </summary>
    public class SectorSkillData : BattleEffectSkillData
    {
        /// <summary>
        /// 扇形的圆心角。
        /// </summary>
        private LevelVar<double> _angle = new ConstantLevelVar<double>(90);

        public LevelVar<double> Angle
        {
            get { return _angle; }
        }

        /// <summary>
        /// 初始化扇形技能的数据。
        /// </summary>
        /// <param name="angle">扇形的圆心角。</param>
        public void Init(LevelVar<double> angle)
        {
            // The 90 default is combined with the given angle through Add, not overwritten.
            _angle = _angle.Add(angle);
        }

        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            SectorSkill skill = new SectorSkill(level, passiveLevel, extraLv, this);
            // Resolved for these levels before the inherited Init runs.
            skill.Angle = _angle.Get(level, passiveLevel, extraLv);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
