/*
 * A straight-moving bullet that raises its public Fixed and Factor once for each new hit its hit
 * checker records. The per-hit steps are read once, at start, from FixedChange and FactorChange at
 * the bullet's levels and the caster's FuseSkill. Both steps default to zero, so without
 * configuration the values never change.
 */
using System;

namespace BattleSystem
{
    /// <summary>
    /// 可穿透的子弹
    /// 可根据穿透次数，计算每次穿透的Fix,FixFactor变化
    /// </summary>
    public class PunctureBullet : ConfigurableBullet
    {
        public LevelVar<double> FixedChange = LevelVar<double>.ZERO;
        public LevelVar<double> FactorChange = LevelVar<double>.ZERO;

        private UInt32 _hitCount = 0;
        private double fixedChange = 0;
        private double factorChange = 0;

        public double Fixed = 0;
        public double Factor = 0;

        public PunctureBullet(uint level, uint passiveLevel, uint extraLv, BulletConfig config, ConfigurableBehavior skillDB)
            : base(level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnDummyRoleStart()
        {
            base.OnDummyRoleStart();
            fixedChange = FixedChange.Get(Level, PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
            factorChange = FactorChange.Get(Level, PassiveLevel, ExtraEffectLevel, Caster.Data.FuseSkill);
        }

        public override bool Update()
        {
            // A negative TimePassed means the bullet has not started yet, so it neither moves nor
            // runs the base update.
            if (TimePassed < 0)
            {
                return true;
            }

            Pos += MoveDir * Speed * BattleDef.SecondsPerFrame;
            // Catches up on every hit recorded since the last frame. For example, with _hitCount 1
            // and hitChecker.Count 3, the loop runs twice and Fixed grows by 2 × fixedChange.
            while (_hitCount < hitChecker.Count)
            {
                Fixed += fixedChange;
                Factor += factorChange;

                _hitCount++;
            }

            return base.Update();
        }
    }
}
