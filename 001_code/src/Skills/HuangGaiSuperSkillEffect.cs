/*
 * Deals one damage hit to a target when the effect starts, with extra damage scaled by the
 * caster's ConsecrationHp. OnEffectStart resolves the level variables for the current levels and
 * runs the shared damage calculation and correction. It then applies shields, reports the hit,
 * writes the target's new Hp, and on a kill gives rage to the root caster. OnEffectTrigger does
 * nothing and returns false.
 */
using System;
using System.Linq;
namespace BattleSystem
{
    /// <summary>
    /// 黄盖必杀技特殊处理
    /// </summary>
    class HuangGaiSuperSkillEffect : ConfigurableEffect
    {
        public BattleRoleDef.eRoleAtkType AtkType;
        /// <summary>
        /// Working copies of the level variables below. They are recomputed at every start from
        /// Level, PassiveLevel, ExtraEffectLevel and the caster's FuseSkill.
        /// </summary>
        double atkFactor = 0;
        double fixDamage = 0;
        double targetArmorRate = 0;
        double extraPropFactor = 0;
        double hpToAtk = 0;
        public LevelVar<double> AtkFactor = LevelVar<double>.ZERO;
        public LevelVar<double> FixDamage = LevelVar<double>.ZERO;
        public LevelVar<double> TargetArmorRate = LevelVar<double>.ZERO;
        public BattleRoleDef.eRoleProp ExtraProp = BattleRoleDef.eRoleProp.Null;
        public LevelVar<double> ExtraPropFactor = LevelVar<double>.ZERO;
        public uint IgnorMask = 1u;
        public bool IgnoreDef = false;
        public LevelVar<double> HpToAtk = LevelVar<double>.ZERO;
        public HuangGaiSuperSkillEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB) { }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            atkFactor = AtkFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            fixDamage = FixDamage.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            targetArmorRate = TargetArmorRate.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            extraPropFactor = ExtraPropFactor.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            hpToAtk = HpToAtk.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
            uint collisionMask;
            double damageExtra = caster.Data.ConsecrationHp * hpToAtk;//根据贡品造成额外伤害
            // fixDamage is reassigned from FixDamage just above, so this bonus does not build up
            // across starts. For example, ConsecrationHp 200 with hpToAtk 0.5 adds 100.
            fixDamage += damageExtra;
            double damage = BattleUtils.CalculateDamage(caster.Data, target.Data, AtkType,
                    atkFactor, ExtraProp, extraPropFactor, fixDamage, targetArmorRate, IgnoreDef, null,
                    Level, PassiveLevel, ExtraEffectLevel);
            damage = BattleUtils.CorrectionDamage(caster.Data, target.Data, damage,
                    caster.Scene.Random, out collisionMask, IgnorMask, false, false);
            // Floors the hit at 1 before shields, however much the correction reduced it.
            damage = Math.Max(damage, 1);
            BattleRoleDef.BattleRoleHurtData hurtData = new BattleRoleDef.BattleRoleHurtData();
            if ((collisionMask & (uint)BattleDef.eDamageCollisionType.Block) != 0)
            {
                hurtData.IsBlock = true;
            }
            if ((collisionMask & (uint)BattleDef.eDamageCollisionType.Crit) != 0)
            {
                hurtData.IsCrit = true;
            }
            // The shield is applied after the block and crit flags are read, so the reported value
            // and the Hp loss both use the post-shield amount.
            damage = BattleUtils.ApplyShield(target, damage);
            // Damage dealt through a DummyRole is credited to its RootCaster.
            hurtData.Attacker = this.Caster is DummyRole ?
                                        (this.Caster as DummyRole).RootCaster : this.Caster;
            hurtData.HurtEffect = this;
            // Records whether the target was alive before the hit. Below, this is combined with Hp
            // reaching 0, so a target that was already at 0 does not count as a kill.
            bool killed = target.Data[BattleRoleDef.eRoleProp.Hp] > 0;
            // The event and receiveHarm get the value truncated to int, while Hp below uses the
            // unrounded double. For example, a damage of 123.9 reports 123, and Hp 500 becomes
            // 376.1, which is stored as 376.
            hurtData.Value = (int)damage;

            target.Data.receiveHarm += hurtData.Value;

            // The hit event fires before Hp is lowered, so listeners see the Hp from before the
            // hit.
            target.DispatchEvent(BattleDef.eEvent.RoleBeHit, target, hurtData);

            double hp = target.Data[BattleRoleDef.eRoleProp.Hp] - damage;
            // Clamps the new Hp to the range 0 to MaxHp.
            hp = Math.Max(0, Math.Min(hp, target.Data[BattleRoleDef.eRoleProp.MaxHp]));

            target.Data.Set(BattleRoleDef.eRoleProp.Hp, (long)hp, false);

            killed = killed && hp == 0;

            if (killed)
            {
                BattleAvatar root;
                if (caster is DummyRole)
                {
                    root = (caster as DummyRole).RootCaster;
                }
                else
                {
                    root = caster;
                }
                // add rage
                RageEffect rageEffect = new RageEffect(0, 0, 0, 0, null, null);
                rageEffect.Init(target);
                // The kill grants a fixed 100 through a rage effect with zero duration, which is
                // added to the root caster.
                rageEffect.DirectAdd = 100;
                rageEffect.DurationL = LevelVar<double>.ZERO;
                root.AddEffects(rageEffect);
                (target as BattleRole).KilledBy = root;
            }
        }
        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data) { return false; }
    }

}
