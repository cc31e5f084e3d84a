/*
 * A cover-enabled, super-skill-pausing effect whose trigger returns Duration != 0. When a new
 * instance covers it, the newcomer keeps whichever of the two durations is longer.
 */
namespace BattleSystem
{
    public class SwitchEquipEffect : ConfigurableEffect
    {
        public string EquipId;

        public SwitchEquipEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            this.cover = true;
            this.SuperSkillPause = true;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
                return Duration != 0;
        }

        public override bool OnEffectCover(BattleEffect incomingEffect)
        {
            // Example: with 3 seconds left here and 2 incoming, the incoming effect gets 3; an
            // incoming 5 stays 5.
            incomingEffect.Duration = this.Duration > incomingEffect.Duration ? this.Duration : incomingEffect.Duration;
            return base.OnEffectCover(incomingEffect);
        }
    }
}
