/*
 * Creates a StatusEffect from the config and the levels. No script parameters are read, so this
 * config carries no extra state into the effect.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Status : BattleEffectConfig.EffectConfigs
    {

        public Status(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {

        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new StatusEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
        }

    }
}
