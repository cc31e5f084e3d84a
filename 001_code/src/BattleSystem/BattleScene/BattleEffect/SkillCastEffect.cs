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
            return Duration != 0 && base.OnEffectTrigger(target, data);
        }

        public override void OnEffectEnd(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectEnd(target, data);
            BattleAvatar caster = this.caster;
            if (this.OverridePos)
            {
                caster = new DummyRole();
                (caster as DummyRole).Init(base.caster);
                caster.Pos = target.Pos;
                caster.Dir = target.Dir;
            }
            if (!UserIsSelf)
            {
                caster = target;
            }
            foreach (IBattleSkill skill in Skills)
            {
                if (!(skill is IDirectivityAble))
                {
                    skill.Cast(caster, this.SkillDB);
                }
            }
        }
    }
}
