/*
 * Skill that targets only its caster and ignores any candidate list it receives.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 自身技能
    /// </summary>
    public class SelfSkill : BattleEffectSkill
    {
        public SelfSkill(uint level, uint passiveLevel,uint extraLv, ISkillData config)
            : base(level, passiveLevel,extraLv, config)
        {
        }


        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            // Clearing first makes the caster the single entry.
            targets.Clear();
            targets.Add(caster);
        }
    }
}
