/*
 * Narrows the skill's targets to the caster's current aggro target, discarding the incoming list,
 * or to no targets when there is none.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class AggroSkill : BattleEffectSkill
    {
        public AggroSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config)
            : base(level, passiveLevel, extraLv, config)
        {
        }

        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            targets.Clear();
            if ((caster as BattleRole).Aggro.Target != null)
            {
                targets.Add((caster as BattleRole).Aggro.Target);
            }
        }
    }
}
