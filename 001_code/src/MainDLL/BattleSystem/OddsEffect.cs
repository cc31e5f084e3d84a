/*
 * Rolls a chance once when the effect starts. Depending on the roll, it applies either the Effects
 * list or the DefaultEffects list to the target, each built at this effect's levels and
 * initialised with this effect's caster. The chance is the sum of the Odds entries for the current
 * levels. If the caster is a bullet whose config lists per-hit odds, that list replaces the sum.
 * Triggering does nothing and returns false.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class OddsEffect : ConfigurableEffect
    {
        public List<LevelVar<double>> Odds = new List<LevelVar<double>>();
        private double odds;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public List<BattleEffectConfig> DefaultEffects = new List<BattleEffectConfig>();

        public OddsEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            for (var i = 0; i < this.Odds.Count; i++)
            {
                // Each Odds entry is added into the odds field, so entries of 0.2 and 0.1 give
                // 0.3.
                this.odds += this.Odds[i].Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.caster.Data.FuseSkill);
            }

            if (this.caster is Bullet)
            {
                var cfg = (this.caster as ConfigurableBullet).Config;

                // The bullet's HitCount indexes OddsValue and is clamped to the last entry, so
                // with three entries the fourth and later hits use the third value; an empty list
                // leaves the summed odds in place.
                uint hitIndex = (this.caster as Bullet).HitCount;
                if (hitIndex >= cfg.OddsValue.Length)
                {
                    hitIndex = (uint)cfg.OddsValue.Length - 1;
                }

                if (cfg.OddsValue.Length > 0)
                {
                    this.odds = cfg.OddsValue[hitIndex];
                }
            }

            uint roll = (uint)target.Scene.Random.NextInt(1, 101);

            // Odds are scaled by 100 and compared with the roll, so odds of 0.3 take the Effects
            // branch for rolls up to 30.
            if (roll <= this.odds * 100)
            {
                foreach (var effectConfig in this.Effects)
                {
                    BattleEffect effect = effectConfig.CreateInstance(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.SkillDB) as BattleEffect;
                    effect.Init(this.caster);
                    target.AddEffects(effect);
                }
            }
            else
            {
                foreach (var effectConfig in this.DefaultEffects)
                {
                    BattleEffect effect = effectConfig.CreateInstance(this.Level, this.PassiveLevel, this.ExtraEffectLevel, this.SkillDB) as BattleEffect;
                    effect.Init(this.caster);
                    target.AddEffects(effect);
                }
            }
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
