/*
 * Sets the carrier's skill cooldown once, when the effect starts. It reads the skill's configured
 * CD, scales it by a level-based factor and then by the carrier's own cooldown ratios, and hands
 * the result to the cooldown manager. The trigger does nothing and returns false.
 */
namespace BattleSystem
{
    using System;

    public class CDEffect : ConfigurableEffect
    {
        public LevelVar<double> CDFactor = LevelVar<double>.ZERO;
        public bool InCD = false;
        double cdFactor = 0;

        public CDEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            // Resolved once at start from the caster's levels, so later level changes do not alter
            // this application.
            this.cdFactor = this.CDFactor.Get(this.Level, this.PassiveLevel, this.ExtraEffectLevel, caster.Data.FuseSkill);
            // The target is cast to BattleRole throughout; if it has no Skill behaviour, no
            // cooldown is set.
            if ((target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.Skill] != null)
            {
                double initCd = ((target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.Skill] as SkillConfigBehavior).Config.CD.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
                double cd = initCd * cdFactor;
                // Unless InCD is set, the factor can only shorten the cooldown. With initCd 10,
                // factor 1.5 gives 15, which is capped to 10; factor 0.5 gives 5 either way.
                if (!this.InCD)
                    cd = Math.Min(cd, initCd);
                cd = cd * (target as BattleRole).Data.cdRatio[1][0] * (target as BattleRole).CdFactor;
                (target as BattleRole).CdManager.SetCd((target as BattleRole).BattleBehaviors[BattleRole.eBehaviorType.Skill].ID, cd);

            }
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
