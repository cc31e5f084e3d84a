/*
 * Keeps only the targets inside a cone in front of the caster. A target must be within
 * attackRangeSquared, when that is nonzero, and within half of Angle on either side of the facing.
 */
using System;
using System.Collections.Generic ;

namespace BattleSystem
{
    /// <summary>
    /// 扇形技能
    /// </summary>
    public class SectorSkill : BattleEffectSkill
    {
        /// <summary>
        /// Stored in radians. Angle reads and writes it in degrees, and the constructor sets it to
        /// 90.
        /// </summary>
        protected double angleRadian;
        public double Angle
        {
            get { return angleRadian / Math.PI * 180; }
            set { angleRadian = value / 180 * Math.PI ; }//  角度制  RadianMeasure
        }

        public SectorSkill(uint level, uint passiveLevel,uint extraLv, ISkillData config)
            : base(level, passiveLevel, extraLv,config)
        {
            Angle = 90;
        }


        protected override void TargetCheck(BattleAvatar caster, List<BattleAvatar> targets)
        {
            targets.RemoveAll(target =>
            {
                var distanceSquared = caster.Pos.DistanceSquared(target.Pos);
                var direction=target.Pos-caster.Pos;
                direction.NormalizeLocal();//单位化direction
                var cosIntersection = caster.Dir.Dot(direction);//求cos
                var cosTheta = Math.Cos(angleRadian / 2.0);

                // A target stays only if the range is unlimited or it lies strictly inside it, and
                // its cosine is above cos(Angle/2). With the default 90, cos 45° ≈ 0.707, so a
                // target 50° off the facing is removed.
                return !(attackRangeSquared == 0 || distanceSquared < attackRangeSquared) || !(cosIntersection > cosTheta);
            });
        }
    }
}
