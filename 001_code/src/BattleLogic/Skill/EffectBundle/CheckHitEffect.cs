/*
 * Rolls a dodge for the target against the caster when the effect starts, then applies one of two
 * effect lists. On a dodge it raises a dodge event on the target and, if the caster is not
 * disposed, another on the caster. It then applies DodgeEffects and stops. On a hit it applies
 * Effects instead. Each config is instantiated at this effect's levels and initialised with the
 * caster before it is added to the target.
 */
using System;
using System.Collections.Generic;

namespace BattleSystem
{
    public class CheckHitEffect : ConfigurableEffect
    {
        private bool bDodge = false;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        public List<BattleEffectConfig> DodgeEffects = new List<BattleEffectConfig>();

        public CheckHitEffect(uint id, uint level,uint passiveLevel,uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);

            // The roll draws from the caster's scene Random.
            bDodge = BattleUtils.CheckDodge(target.Data, caster.Data, caster.Scene.Random);
            if (bDodge)
            {
                target.DispatchEvent(BattleDef.eEvent.RoleBeHitDodge, target);
                if (!this.caster.IsDispose)
                {
                    this.caster.DispatchEvent(BattleDef.eEvent.AtkBeDodge, caster);
                }
                foreach (BattleEffectConfig effectConfig in DodgeEffects)
                {
                    var effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
                    effect.Init(caster);
                    target.AddEffects(effect);
                }
                // Returning here keeps a dodged target from also receiving Effects.
                return;
            }
            foreach (BattleEffectConfig effectConfig in Effects)
            {
                var effect = effectConfig.CreateInstance(Level, PassiveLevel, ExtraEffectLevel, SkillDB) as BattleEffect;
                effect.Init(caster);
                target.AddEffects(effect);
            }
        }
        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {

            return false;
        }
    }
}
