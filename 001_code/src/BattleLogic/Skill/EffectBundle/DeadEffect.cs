/*
 * When triggered on a target that has the Death status but not Revive, builds a CircularSkill with
 * the resolved range, RelationType and Effects, and casts it from that target. The range is
 * resolved once at start from AttackRange, using this effect's levels and the caster's FuseSkill.
 * Other triggers fall back to the base behaviour.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    class DeadEffect : ConfigurableEffect
    {
        public LevelVar<double> AttackRange = LevelVar<double>.ZERO;
        public BattleRoleDef.eRoleRelationType RelationType = BattleRoleDef.eRoleRelationType.Allies;
        private double attackRange;
        public List<BattleEffectConfig> Effects = new List<BattleEffectConfig> ();

        public DeadEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB)
            : base (id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart (BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart (target, data);
            // OnEffectTrigger later uses this stored value rather than recomputing it.
            attackRange = AttackRange.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
        }

        public override bool OnEffectTrigger (BattleAvatar target, BattleRoleData data)
        {
            if(target.StatusCheck((uint)BattleRole.eRoleStatus.Death) && !target.StatusCheck((uint)BattleRole.eRoleStatus.Revive))
            {
                // A new skill is built on each qualifying trigger.
                CircularSkill circularSkill = new CircularSkill (Level, PassiveLevel, ExtraEffectLevel, null);
                circularSkill.AttackRange = attackRange;
                circularSkill.RelationType = RelationType;
                circularSkill.AddSkillEffects(Effects.ToArray ());
                circularSkill.Cast (target, SkillDB);
                // Returns false after casting instead of deferring to the base.
                return false;
            }

            return base.OnEffectTrigger (target, data);
        }
	}
}
