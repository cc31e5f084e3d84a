/*
 * Area skill centered on a chosen unit rather than the caster. TargetCheck reorders the list
 * around DirectivityTarget and trims it by distance from that unit, and Cast drops the target
 * afterwards.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 指向性aoe技能
    /// </summary>
    internal class DirectivityAoeSkill : BattleEffectSkill, IDirectivityAble
    {
        protected BattleAvatar directivityTarget;
        public bool IncludeSelf { get => includeSelf; set => includeSelf = value; }
        public BattleAvatar DirectivityTarget
        {
            get { return directivityTarget; }
            set { directivityTarget = value; }
        }
        private bool includeSelf = true;

        public DirectivityAoeSkill(uint level, uint passiveLevel, uint extraLv,ISkillData config)
            : base(level, passiveLevel, extraLv,config)
        {
            
        }

        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            // Removes the first occurrence of the chosen unit. It then appears once, at the front,
            // when IncludeSelf is true, and not at all otherwise.
            targets.Remove(DirectivityTarget);
            if (includeSelf)
            {
                targets.Insert(0, DirectivityTarget);
            }


            targets.RemoveAll(target =>
            {
                // Distances are measured from the chosen unit, not the caster. The unit itself
                // sits at distance 0, so it survives any nonzero range.
                var distanceSquared =DirectivityTarget.Pos.DistanceSquared(target.Pos);
                return attackRangeSquared != 0 && !(distanceSquared < attackRangeSquared);
            });
        }

        public override void Cast(BattleAvatar caster, ConfigurableBehavior skillDB)
        {
            base.Cast(caster, skillDB);
            directivityTarget = null;
        }
    }
}
