/*
 * Creates a CircularSkill from this data and lets the inherited Init configure it with the main,
 * passive and extra levels before returning it.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 环形技能的数据。
    /// </summary>
    public class CircularSkillData : BattleEffectSkillData
    {
        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            CircularSkill skill = new CircularSkill(level, passiveLevel, extraLv, this);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
