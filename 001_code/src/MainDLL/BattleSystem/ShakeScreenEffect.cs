/*
 * Screen shake effect with x, y and z values that default to 1. The constructor sets a duration of
 * 0.2, and triggering it always returns false.
 */
namespace BattleSystem
{
    //screen shake effect
    public class ShakeScreenEffect : ConfigurableEffect
    {
        public double x = 1;
        public double y = 1;
        public double z = 1;

        public ShakeScreenEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            Duration = 0.2f;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
