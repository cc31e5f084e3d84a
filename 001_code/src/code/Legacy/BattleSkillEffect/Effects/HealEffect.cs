/*
 * Heals a target using amounts resolved once when the effect starts and reused on every trigger.
 * OnEffectStart evaluates the level-dependent factors against the caster's levels and fused
 * skills, then sums the fixed heal and folds in the caster's HealerAdd specials. OnEffectTrigger
 * runs BattleUtils.CalculateHeal, then adds and multiplies by the caster's CasterAdd and the
 * target's TargetAdd specials. It applies the rejuvenate multiplier and writes Hp capped at MaxHp.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class HealEffect : ConfigurableEffect
    {
        /// <summary>
        /// A prop paired with its level-based factors. The list of these is passed straight to
        /// CalculateHeal.
        /// </summary>
        public struct ExtraPro
        {
            public BattleRoleDef.eRoleProp ExtraProp;
            public List<LevelVar<double>> ExtraPropFactor;
        }

        /// <summary>
        /// Buff Factors
        /// </summary>
        public LevelVar<double> RejuvenateFactor = LevelVar<double>.ZERO;
        public BattleRoleDef.eRoleProp HealProp = BattleRoleDef.eRoleProp.Null;
        public LevelVar<double> HealPropFactor = LevelVar<double>.ZERO;
        public List<LevelVar<double>> FixHeal = new List<LevelVar<double>>();
        public bool IgnoreRejuvenate = false;
        public List<ExtraPro> Pros = new List<ExtraPro>();
        public double DirectAdd = 0;

        /// <summary>
        /// calced factors.
        /// </summary>
        private double fixHeal = 0;
        /// <summary>
        /// These defaults of 1.0 stay in effect when the matching configured LevelVar is ZERO.
        /// </summary>
        private double rejuvenateFactor = 1.0;
        private double healPropFactor = 1.0;

        public HealEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            if (RejuvenateFactor != LevelVar<double>.ZERO)
            {
                rejuvenateFactor = RejuvenateFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            }
            if (HealPropFactor != LevelVar<double>.ZERO)
            {
                healPropFactor = HealPropFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            }

            for (int i=0;i< FixHeal.Count; ++i)
            {
                // Accumulates onto the field, which starts at 0.
                fixHeal += FixHeal[i].Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            }
            fixHeal += DirectAdd;
            // The HealerAdd factor defaults to 1, so subtracting 1 turns it into an additive
            // bonus. Example: 1.0 plus a factor of 1.2 gives 1.2.
            healPropFactor += caster.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.HealerAdd, true) - 1;
            fixHeal += caster.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.HealerAdd);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            double heal = BattleUtils.CalculateHeal(caster.Data, target.Data, HealProp, healPropFactor, fixHeal, target as BattleRole, Pros, Level, PassiveLevel, ExtraEffectLevel);

            // 加上施术者的对应属性
            heal += caster.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.CasterAdd);
            // The flat bonus is added before the multiplier. Example: heal 100, add 20, factor 1.5
            // gives 180.
            heal *= caster.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.CasterAdd, true);

            double extraFactor = target.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.TargetAdd, true);
            heal = (heal + target.Data.GetSpecialProps((int)BattleRoleDef.eSpecialProp.TargetAdd)) * extraFactor;

            if (!IgnoreRejuvenate && target.StatusCheck(BattleDef.BattleStatus.Rejuvenate))
            {
                heal *= rejuvenateFactor;
            }
            double hp = target.Data[BattleRoleDef.eRoleProp.Hp] + heal;
            // Capped at MaxHp as read through Get, so buff factors apply to the cap.
            hp = Math.Min(hp, target.Data[BattleRoleDef.eRoleProp.MaxHp]);
            // Targets at 0 Hp are not healed. The event reports the uncapped heal truncated to
            // int.
            if (target.Data[BattleRoleDef.eRoleProp.Hp] > 0)
            {
                target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)hp);
                target.DispatchEvent(BattleDef.eEvent.RoleRecover, target, (int)heal, 0, this.ForceDisplay); 
            }

            // A zero Duration returns false after this single application.
            return Duration != 0;
        }

    }
}
