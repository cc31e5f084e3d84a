/*
 * Builds a DirectivitySkill from this data and passes it with the main, passive and extra levels
 * to the inherited Init, which finishes its setup.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 指向技能的数据，适用于治疗等。
    /// </summary>
    public class DirectivitySkillData : BattleEffectSkillData
    {
        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            DirectivitySkill skill = new DirectivitySkill(level, passiveLevel, extraLv, this);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
