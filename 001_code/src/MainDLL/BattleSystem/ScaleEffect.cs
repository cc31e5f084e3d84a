/*
 * Scale effect holding a public scale factor that defaults to 1, with a zero level-scaled
 * duration. Its trigger returns true only when Duration is not exactly zero.
 */
namespace BattleSystem
{
    //scale effect
    public class ScaleEffect : ConfigurableEffect
    {
        public double scaleFactor = 1;

        public ScaleEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            DurationL = LevelVar<double>.ZERO;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return !(Duration == 0);
        }
    }
}
