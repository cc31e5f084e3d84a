/*
 * Casts a list of skills when the effect ends, not on each trigger. OnEffectEnd picks who casts
 * them: the original caster, a DummyRole standing at the carrier's position and facing, or the
 * carrier itself.
 */
namespace BattleSystem
{
    using System.Collections.Generic;

    public class SkillCastEffect : ConfigurableEffect
    {
        public List<IBattleSkill> Skills = new List<IBattleSkill>();

        public bool OverridePos = false;

        public bool UserIsSelf = true;

        public SkillCastEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv,config, skillDB)
        {
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // A zero Duration returns false without running the base trigger.
            return Duration != 0 && base.OnEffectTrigger(target, data);
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectEnd(target, data);
            BattleAvatar skillCaster = this.caster;
            if (this.OverridePos)
            {
                skillCaster = new DummyRole();
                (skillCaster as DummyRole).Init(base.caster);
                skillCaster.Pos = target.Pos;
                skillCaster.Dir = target.Dir;
            }
            // Applied after OverridePos, so UserIsSelf false makes the carrier the caster even
            // when a dummy was just created.
            if (!UserIsSelf)
            {
                skillCaster = target;
            }
            foreach (IBattleSkill skill in Skills)
            {
                // Skills implementing IDirectivityAble are never cast by this effect.
                if (!(skill is IDirectivityAble))
                {
                    skill.Cast(skillCaster, this.SkillDB);
                }
            }
        }
    }
}
