/*
 * Adds a width to the shared effect data; Init sets both the width and the inherited attack range
 * for ray skills.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 射线技能的数据。
    /// </summary>
    public class RaySkillData : BattleEffectSkillData
    {
        /// <summary>
        /// Without Init, the width is a constant 1 at every level.
        /// </summary>
        private LevelVar<double> _width = new ConstantLevelVar<double>(1);
        public LevelVar<double> Width
        {
            get { return _width; }
        }

        /// <summary>
        /// 初始化射线技能的数据。
        /// </summary>
        /// <param name="width">射线技能的宽度。</param>
        /// <param name="range">射线技能的长度。</param>
        public void Init(LevelVar<double> width, LevelVar<double> range)
        {
            // Unlike the other Init methods here, both values are replaced outright rather than
            // combined with Add.
            _width = width;
            this.attackRange = range;
        }

        /// <summary>
        /// 获取射线技能的实例。
        /// </summary>
        /// <param name="level"></param>
        /// <param name="passiveLevel"></param>
        /// <returns></returns>
        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            RaySkill skill = new RaySkill(level, passiveLevel, extraLv, this);
            // Width is resolved to a single number for these levels before the base Init runs.
            skill.Width = _width.Get(level, passiveLevel, extraLv);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
