/*
 * Status effect with cover turned on. Its trigger returns true unless Duration is exactly zero.
 */
namespace BattleSystem
{
    public class StatusEffect : ConfigurableEffect
    {
        public StatusEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config,
            ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {
            cover = true;
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            // The comparison is exact, so even a tiny nonzero duration still returns true.
            return !(Duration == 0);
        }
    }
}
