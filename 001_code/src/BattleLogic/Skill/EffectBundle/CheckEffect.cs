/*
 * Picks which of two configured effect lists to apply to a target by passing it through a chain of
 * filters. Each filter returns the target when it passes and null when it fails, and every later
 * filter turns null into null, so one failure decides the outcome. When all filters pass, every
 * config in Effects is instantiated at this effect's levels, initialised with the caster and added
 * to the target; otherwise LoseEffects is applied the same way.
 */
using System.Collections.Generic;
using BattleSystem;

namespace BattleSystem
{
    class CheckEffect : ConfigurableEffect
    {
        public BattleRoleDef.eRoleRelationType relations = BattleRoleDef.eRoleRelationType.Self;

        /// <summary>
        /// Unlike the other three masks, a zero value here means no status is required.
        /// </summary>
        public uint ExistMasks;
        public uint SexMask;
        public uint AtkMask;
        public uint PosMask;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public List<BattleEffectConfig> LoseEffects = new List<BattleEffectConfig>();
        public CheckEffect(uint id, uint level, uint passiveLevel, uint extraLv,BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }
        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            // Filters run innermost first: position, attack type, sex, status, then relation. For
            // example, a target failing CheckPos yields null, which each later filter passes on
            // unchanged, so LoseEffects are applied.
            if (CheckRelations(CheckStatus(CheckSex(CheckAtkType(CheckPos(target))))) != null)
            {
                foreach (BattleEffectConfig effectConfig in Effects)
                {
                    var effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
                    effect.Init(caster);
                    target.AddEffects(effect);
                }
            }
            else
            {
                foreach (BattleEffectConfig effectConfig in LoseEffects)
                {
                    var effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
                    effect.Init(caster);
                    target.AddEffects(effect);
                }
            }
        }
        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // Always returns false, because all the work happens once in OnEffectStart.
            return false;
        }
        private BattleAvatar CheckStatus(BattleAvatar target)
        {
            if (target != null)
            {
                // For example, ExistMasks 0b0110 and StatusMask 0b0100 share a bit and pass, and
                // any StatusMask passes when ExistMasks is 0.
                if ((target.StatusMask & ExistMasks) != 0 || ExistMasks== 0)
                {
                    return target;
                }
            }
            return null;
        }
        private BattleAvatar CheckSex(BattleAvatar target)
        {
            // A SexMask of 0 makes the AND zero, so no target passes. The same holds for AtkMask
            // and PosMask in their checks.
            if (target != null && (target.Data.DB.Types[0] & SexMask )!= 0 )
            {
                return target;
            }
            return null;
        }

        private BattleAvatar CheckAtkType(BattleAvatar target)
        {
            if (target != null && (target.Data.DB.Types[4] & AtkMask )!= 0 )
            {
                return target;
            }
            return null;
        }
        private BattleAvatar CheckRelations(BattleAvatar target)
        {
            if (target != null)
            {
                // The faction comparisons are made against the caster held by this effect. All and
                // unknown values accept any non-null target.
                switch (relations)
                {
                    case BattleRoleDef.eRoleRelationType.Self:
                        return caster == target ? target : null;
                    case BattleRoleDef.eRoleRelationType.Enemy:
                        return caster.Faction != target.Faction ? target : null;
                    case BattleRoleDef.eRoleRelationType.AlliesExceptSelf:
                        return caster.Faction == target.Faction && caster != target ? target : null; 
                    case BattleRoleDef.eRoleRelationType.Allies:
						return caster.Faction == target.Faction ? target : null;
                    case BattleRoleDef.eRoleRelationType.AllExceptSelf:
						return caster != target ? target : null; 
                    case BattleRoleDef.eRoleRelationType.All:
                        return target;
                    default:
                        return target;
                }
            }
            // A null target comes back as null, which keeps the chain's failure result.
            return target;
        }

        private BattleAvatar CheckPos(BattleAvatar target)
        {
            if (target != null && (target.Data.DB.Types[3] & PosMask )!= 0 )
            {
                return target;
            }
            return null;
        }
    }

}
