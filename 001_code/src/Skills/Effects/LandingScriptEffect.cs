/*
 * Builds a LandingEffect from the battle effect config and the levels. The script has no
 * parameters for it, so parsing does nothing and no state is carried into the effect.
 */
using System.Collections.Generic;
namespace BattleSystem
{
    public class Landing : BattleEffectConfig.EffectConfigs
    {

        public Landing(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {

        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            return new LandingEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
        }

    }
}
