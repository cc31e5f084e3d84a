/*
 * Deals super-skill damage on each trigger. Damage comes from the caster's and target's stats,
 * gets crit and block corrections, then shields, and is written to the target's HP. When that hit
 * takes the target from above zero to zero HP, the root caster is healed by a share of the
 * target's MaxHp and given rage. Level-dependent values are read once at start and reused by every
 * trigger.
 */
using System;

namespace BattleSystem
{
    public class DongZhuoSuperSkillEffect : ConfigurableEffect
    {
        public BattleRoleDef.eRoleAtkType AtkType;
        public LevelVar<double> AtkFactor = LevelVar<double>.ZERO;
        public LevelVar<double> FixDamage = LevelVar<double>.ZERO;
        public LevelVar<double> TargetArmorRate = LevelVar<double>.ZERO;
        public BattleRoleDef.eRoleProp ExtraProp = BattleRoleDef.eRoleProp.Null;
        public LevelVar<double> ExtraPropFactor = LevelVar<double>.ZERO;
        public uint IgnorMask = 1u;
        public bool IgnoreDef = false;
        public LevelVar<double> HealFactor = LevelVar<double>.ZERO;
        /// <summary>
        /// Resolved values of the LevelVar fields above, filled in OnEffectStart. OnEffectTrigger
        /// reads only these, so start must run before any trigger.
        /// </summary>
        double atkFactor, fixDamage, targetArmorRate, extraPropFactor, healFactor;

        public DongZhuoSuperSkillEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {

        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            this.atkFactor = this.AtkFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.fixDamage = this.FixDamage.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.targetArmorRate = this.TargetArmorRate.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.extraPropFactor = this.ExtraPropFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            this.healFactor = this.HealFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            uint corrections;
            // Base damage is built from attack type, attack factor, extra property, fixed damage
            // and armour rate. The correction pass may then change the value and set Block and
            // Crit bits in corrections.
            double value = BattleUtils.CalculateDamage(caster.Data, target.Data, 
                AtkType, atkFactor, ExtraProp, extraPropFactor, fixDamage, targetArmorRate, IgnoreDef, null, Level, PassiveLevel, ExtraEffectLevel);
            value = BattleUtils.CorrectionDamage(caster.Data, target.Data, value, caster.Scene.Random, out corrections, IgnorMask);

            // Every hit deals at least 1 before shields, even when corrections bring it lower.
            value = Math.Max(value, 1);
            BattleRoleDef.BattleRoleHurtData hurt = new BattleRoleDef.BattleRoleHurtData();
            if ((corrections & (uint)BattleDef.eDamageCollisionType.Block) != 0)
            {
                hurt.IsBlock = true;
            }

            if ((corrections & (uint)BattleDef.eDamageCollisionType.Crit) != 0)
            {
                hurt.IsCrit = true;
            }
            // Shields are applied after the crit and block flags are recorded but before the value
            // is stored, so hurt.Value and receiveHarm hold post-shield damage.
            value = BattleUtils.ApplyShield(target, value);

            hurt.Value = (int)value;
            // Damage is credited to the root caster when the effect was cast through a DummyRole.
            hurt.Attacker = this.Caster is DummyRole ? (this.Caster as DummyRole).RootCaster : this.Caster;
            hurt.HurtEffect = this;

            target.Data.receiveHarm += hurt.Value;
            target.DispatchEvent(BattleDef.eEvent.RoleBeHit, target, hurt);

            // Despite its name, this starts as true when the target was alive before the hit.
            // Combined below with newHp == 0, it means this hit killed the target, so a target
            // already at 0 never grants the heal.
            bool isDead = target.Data[BattleRoleDef.eRoleProp.Hp] > 0;

            double newHp = target.Data[BattleRoleDef.eRoleProp.Hp] - value;
            // HP is clamped to 0..MaxHp. For example, Hp 300 hit for 500 gives -200, which is
            // stored as 0.
            newHp = Math.Max(0, Math.Min(newHp, target.Data[BattleRoleDef.eRoleProp.MaxHp]));
            target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)newHp);

            isDead &= newHp == 0;
            if (isDead)
            {
                BattleAvatar rootCaster;
                if (caster is DummyRole)
                    rootCaster = (caster as DummyRole).RootCaster;
                else
                    rootCaster = caster;
                if (!rootCaster.IsDispose)
                {
                    // The heal scales with the victim's MaxHp: MaxHp 8000 and healFactor 0.25 give
                    // 2000. The caster is capped at its own MaxHp, but the RoleRecover event still
                    // reports the full 2000.
                    double healHp = target.Data[BattleRoleDef.eRoleProp.MaxHp] * healFactor;
                    double casterHp = rootCaster.Data[BattleRoleDef.eRoleProp.Hp] + healHp;
                    casterHp = Math.Min(casterHp, rootCaster.Data[BattleRoleDef.eRoleProp.MaxHp]);
                    rootCaster.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)casterHp);

                    rootCaster.DispatchEvent(BattleDef.eEvent.RoleRecover, rootCaster, (int)healHp, 0);
                    // A fresh rage effect adds 100 directly and has zero duration. It is
                    // initialised with the killed target as its caster.
                    RageEffect rageEffect = new RageEffect(0, 0, 0, 0, null, null);
                    rageEffect.Init(target);
                    rageEffect.DirectAdd = 100;
                    rageEffect.DurationL = LevelVar<double>.ZERO;
                    rootCaster.AddEffects(rageEffect);

                    (target as BattleRole).KilledBy = rootCaster;
                }

            }

            // A config with zero Duration reports false after this single hit; otherwise this
            // reports true.
            return Duration != 0;
        }
    }
}
