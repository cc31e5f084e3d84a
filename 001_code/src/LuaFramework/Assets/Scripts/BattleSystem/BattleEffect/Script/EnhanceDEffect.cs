/*
 * Applies child damage and heal effects with a scaled factor when the effect starts. OnEffectStart
 * resolves the configured level values against the effect's levels and the caster's fuse skill. It
 * adds a bonus from stacks of another effect on the caster and clamps the sum when limits are
 * open. Each child DamageEffect or HealEffect is then created, given that factor, initialised with
 * the caster and added to the target. Trigger does nothing and reports false, so all the work
 * happens at start.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    internal class EnhanceDEffect : ConfigurableEffect
    {
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public LevelVar<double> DamageFactor = LevelVar<double>.ZERO;
        /// <summary>
        /// Final per-start factor; it is recomputed on every OnEffectStart from the LevelVar
        /// fields.
        /// </summary>
        private double damageFactor = 0;
        public bool RageLess = true;
        public bool OpenLimit = false;
        public LevelVar<double> Max = LevelVar<double>.ZERO;
        public LevelVar<double> Min = LevelVar<double>.ZERO;
        private double _max;
        private double _min;
        public LevelVar<uint> OtherId = LevelVar<uint>.ZERO;
        public LevelVar<double> OtherFactor = LevelVar<double>.ZERO;
        public bool OtherClean = false;
        private uint _otherId;
        private double _otherFactor;
        public EnhanceDEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            // Bounds are resolved only when limits are open, and they are read only under the same
            // flag below.
            if (OpenLimit)
            {
                _max = Max.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                _min = Min.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            }
            _otherId = OtherId.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            _otherFactor = OtherFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            damageFactor = DamageFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);

            double buffFactor = 0;
            // An id of 0 turns the stack bonus off entirely.
            if (_otherId != 0)
            {
                int count;
                (caster as BattleRole).CheckEffectById(_otherId, out count);
                buffFactor = count * _otherFactor;
                if (OtherClean)
                {
                    (caster as BattleRole).ClearEffect(_otherId);
                }
            }
            damageFactor += buffFactor;
            // Max is applied before Min, so if the minimum exceeds the maximum the minimum wins.
            // For example, 0.5 + 0.6 = 1.1 with max 1.0 and min 0.3 gives 1.0, while max 0.5 and
            // min 0.8 gives 0.8.
            if (OpenLimit)
            {
                damageFactor = Math.Min(damageFactor, _max);
                damageFactor = Math.Max(damageFactor, _min);
            }
            // A factor of exactly zero applies no child effects at all.
            if (damageFactor == 0)
            {
                return;
            }

            // Child types other than DamageEffect and HealEffect are created but never added to
            // the target.
            foreach (BattleEffectConfig effect in Effects)
            {
                BattleEffect battleEffect = effect.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
                if (battleEffect is DamageEffect)
                {
                    DamageEffect damageEffect = battleEffect as DamageEffect;
                    // The same factor is written to the attack, fixed-damage and max-HP parts
                    // before Init, so the damage is computed with the scaled values.
                    damageEffect.AtkFactor.SumFactor = damageFactor;
                    damageEffect.FixDamage.SumFactor = damageFactor;
                    damageEffect.MaxHpFactor.SumFactor = damageFactor;
                    damageEffect.RageLess = RageLess;
                    damageEffect.Init(caster);
                    target.AddEffects(damageEffect);
                }
                else if (battleEffect is HealEffect)
                {
                    HealEffect healEffect = battleEffect as HealEffect;
                    healEffect.HealPropFactor.SumFactor = damageFactor;
                    // Every fixed heal entry gets the factor, not only the first.
                    for (int j = 0; j < healEffect.FixHeal.Count; j++)
                    {
                        healEffect.FixHeal[j].SumFactor = damageFactor;
                    }
                    healEffect.Init(caster);
                    target.AddEffects(healEffect);
                }
            }
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
