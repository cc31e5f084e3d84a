/*
 * Loads a level-scaled factor from an effect script and merges it into each ConsecrationEffect it
 * creates. The field starts at LevelVar<double>.ZERO, and FromScript_mono replaces it if the
 * script contains the matching tag. CreateInstance then combines it with the new effect's own
 * value.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;

namespace BattleSystem
{
    public class Consecration : BattleEffectConfig.EffectConfigs
    {
        public LevelVar<double> HpFactor
        {
            get { return _hpFactor; }
        }
        /// <summary>
        /// Stays at the zero value when the script omits the tag, and that zero is then merged into
        /// each effect.
        /// </summary>
        private LevelVar<double> _hpFactor = LevelVar<double>.ZERO;
        public Consecration(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement root = (System.Security.SecurityElement)script;
            System.Security.SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement child in parameter.Children)
            {
                switch (child.Tag) {
                case "生命消耗":
                    _hpFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ConsecrationEffect eff = new ConsecrationEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The result of Add is reassigned, so the effect ends up holding the merged value.
            eff.HpFactor = eff.HpFactor.Add(HpFactor);
            return eff;
        }
    }
}
