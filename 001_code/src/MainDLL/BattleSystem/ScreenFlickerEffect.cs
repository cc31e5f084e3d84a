/*
 * Screen flicker effect with red, green and blue components that default to 0. The constructor
 * sets a fixed duration of 0.72, and the trigger hook always returns false.
 */
namespace BattleSystem
{
    //screen flicker effect
    public class ScreenFlickerEffect : ConfigurableEffect
    {
        public double r = 0;
        public double g = 0;
        public double b = 0;

        public ScreenFlickerEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            Duration = 0.72f;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
