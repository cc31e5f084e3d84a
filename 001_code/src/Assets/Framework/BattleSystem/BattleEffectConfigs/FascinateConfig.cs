/*
 * Configures an effect that takes no parameters: nothing is read from the script, and
 * CreateInstance only builds a FascinateEffect from the ID, the three levels and the skill data.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    public class Fascinate : BattleEffectConfig.EffectConfigs

    {
        public Fascinate(HashSet<string> assets)
            : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,ConfigurableBehavior skillDB)
        {
            return new FascinateEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
        }

    }	

}
