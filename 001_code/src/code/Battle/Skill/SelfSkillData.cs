/*
 * Creates a SelfSkill from this data and hands it to the inherited Init with the main, passive and
 * extra levels before returning it.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 检查自身状态的技能数据。
    /// </summary>
    public class SelfSkillData : BattleEffectSkillData
    {
        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            SelfSkill skill = new SelfSkill(level, passiveLevel, extraLv, this);
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
