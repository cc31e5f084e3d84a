/*
 * Landing effect that sets its level-scaled duration to zero and whose trigger hook always returns
 * false. It adds no state beyond the base configurable effect.
 */
namespace BattleSystem
{
    //landing effect
    public class LandingEffect : ConfigurableEffect
    {
        public LandingEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(
            id, level, passiveLevel, extraLv, config, skillDB)
        {
            DurationL = LevelVar<double>.ZERO;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
