/*
 * Keeps only the targets within range of the caster, so the effect spreads around the caster in
 * every direction.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 圆形技能, 向四周发散
    /// </summary>
    public class CircularSkill : BattleEffectSkill
    {
        public CircularSkill(uint level, uint passiveLevel, uint extraLv, ISkillData config) : base(level, passiveLevel, extraLv, config)
        {
        }



        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            targets.RemoveAll(target =>
            {
                var distanceSquared = caster.Pos.DistanceSquared(target.Pos);
                // A zero attackRangeSquared keeps everyone. Otherwise the test is strict: with 9,
                // a target at squared distance 9 is dropped.
                return attackRangeSquared != 0 && !(distanceSquared < attackRangeSquared);
            });
        }
    }
}
