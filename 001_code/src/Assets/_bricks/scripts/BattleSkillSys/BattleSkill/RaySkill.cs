/*
 * Keeps only the targets inside a straight band of Width in front of the caster, optionally
 * limited in length by attackRangeSquared, and removes every other candidate from the list.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    /// <summary>
    /// 射线技能
    /// </summary>
    public class RaySkill : BattleEffectSkill
    {
        public double Width=1;

        public RaySkill(uint level, uint passiveLevel, uint extraLv,ISkillData config)
            : base(level, passiveLevel, extraLv,config)
        {
        }

        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            targets.RemoveAll(target =>
            {
                var distance = caster.Pos.Distance(target.Pos);
                var direction = target.Pos - caster.Pos;
                direction /= distance;
                // This is the cosine of the angle between the caster's facing and the direction to
                // the target. It is clamped at 1 so rounding cannot make the square root below
                // negative.
                var cosT = Math.Min(caster.Dir.Dot(direction), 1);

                if (cosT>0)
                {
                    var sinT = Math.Sqrt(1 - cosT * cosT);
                    // A target is removed when its perpendicular offset is not under half the
                    // width, or, if a range is set, when its distance along the facing is out of
                    // range. For example, distance 5 at cos 0.8 gives sin 0.6 and an offset of 3,
                    // so it is kept only if Width exceeds 6.
                    return !(distance * sinT < Width / 2) || (attackRangeSquared != 0 && !(distance * cosT * distance * cosT < attackRangeSquared));
                }
                else
                {
                    // Targets level with or behind the caster (cosine at most 0) are always
                    // removed.
                    return true;
                }    
            });
        }
    }
}
