/*
 * Stores the IncludeSelf flag and passes it to each DirectivityAoeSkill before the inherited Init
 * sets up the rest.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 指向技能，全屏无距离限制。
    /// </summary>
    public class DirectivityAoeSkillData : BattleEffectSkillData
    {
        /// <summary>
        /// 是否包含目标。
        /// </summary>
        private bool _includeSelf = true;

        public bool IncludeSelf
        {
            get { return _includeSelf; }
        }

        public void Init(bool includeSelf)
        {
            _includeSelf = includeSelf;
        }

        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            DirectivityAoeSkill skill = new DirectivityAoeSkill(level, passiveLevel, extraLv, this);
            // Set before the base Init runs; the flag is copied by value.
            skill.IncludeSelf = _includeSelf;
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
