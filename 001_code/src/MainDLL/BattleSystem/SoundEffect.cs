/*
 * Sound effect carrying a sound path string, with a zero level-scaled duration and cover turned
 * off. Its trigger returns true only when Duration is not exactly zero.
 */
namespace BattleSystem
{
    public class SoundEffect : ConfigurableEffect
    {
        public string SoundPath;

        public SoundEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            DurationL = LevelVar<double>.ZERO;
            cover = false;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return !(Duration == 0);
        }
    }
}
