/*
 * Holds an effect mask and an added attack range, and turns them into a MarkTargetSkill for a
 * given main, passive and extra level.
 */
using System.Xml.Serialization;

namespace BattleSystem
{
    /// <summary>
    /// 标记目标类型技能。
    /// </summary>
    public class MarkTargetSkillData : BattleEffectSkillData
    {
        public uint EffectMask { get; set; }

        public void Init(LevelVar<double> attackRange)
        {
            // Combines the given range with the inherited one through Add instead of replacing it.
            this.attackRange = this.attackRange.Add(attackRange);
        }

        public override IBattleSkill GetInstance(uint level, uint passiveLevel, uint extraLv)
        {
            MarkTargetSkill skill = new MarkTargetSkill(level, passiveLevel, extraLv, this);
            skill.EffectMask = this.EffectMask;
            Init(skill, level, passiveLevel, extraLv);
            return skill;
        }
    }
}
