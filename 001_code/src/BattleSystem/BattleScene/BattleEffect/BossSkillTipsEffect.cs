
/*
 * A configured effect with no behaviour of its own: start only runs the base setup, and every
 * trigger returns false, unlike effects here that return Duration != 0.
 */
namespace BattleSystem
{
    public class BossSkillTipsEffect : ConfigurableEffect
    {
        public BossSkillTipsEffect(uint id, uint level, uint passiveLevel, uint extraLv, BattleEffectConfig config, ConfigurableBehavior skillDB) : base(id, level, passiveLevel, extraLv, config, skillDB)
        {

        }
        public override void OnEffectStart(BattleAvatar target, BattleRoleData data)
        {
            base.OnEffectStart(target, data);
        }

        public override bool OnEffectTrigger(BattleAvatar target, BattleRoleData data)
        {
            return false;
        }

    }
}
