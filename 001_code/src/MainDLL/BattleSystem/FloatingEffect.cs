/*
 * Floating effect whose public Force starts at 10. When the effect starts, Force is replaced by
 * the ForceL value resolved from the effect's level, passive level, extra level and the caster's
 * fuse skill. Its level-scaled duration is zero and its trigger hook returns false.
 */
namespace BattleSystem
{
    //floating effect
    public class FloatingEffect : ConfigurableEffect
    {
        public double Force = 10;
        public LevelVar<double> ForceL = LevelVar<double>.ZERO;

        public FloatingEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(
            id, level, passiveLevel, extraLv, config, skillDB)
        {
            DurationL = LevelVar<double>.ZERO;
        }

        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
            // Runs after the base start and overwrites the default of 10 each time the effect
            // starts.
            Force = ForceL.Get(Level, PassiveLevel, ExtraEffectLevel, caster.Data.FuseSkill);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }
    }
}
