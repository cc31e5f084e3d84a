/*
 * Holds the probability settings for an OddsEffect, read from the script-parameter element. One
 * list holds a level-dependent probability per "概率" element and the other two hold effect configs.
 * CreateInstance copies all three lists into a new OddsEffect in script order. How the
 * probabilities are matched to effects is decided by OddsEffect.
 */
using System;
using System.Collections.Generic;
using System.Security;
namespace BattleSystem
{
    public class Odds : BattleEffectConfig.EffectConfigs
    {
        public List<LevelVar<double>> Random
        {
            get
            {
                return _random;
            }
        }
        /// <summary>
        /// Every "概率" element appends, so several probabilities may be listed, and their order
        /// follows the document.
        /// </summary>
        List<LevelVar<double>> _random = new List<LevelVar<double>>();
        private List<BattleEffectConfig> Effects = new List<BattleEffectConfig>();
        /// <summary>
        /// Loaded from the "默认效果" element, separately from the main effects.
        /// </summary>
        private List<BattleEffectConfig> DefaultEffects = new List<BattleEffectConfig>();
        public Odds(HashSet<string> assets) : base(assets) { }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement xml = (SecurityElement)script;
            SecurityElement child = xml.SearchForChildByTag("脚本参数");
            foreach (SecurityElement item in child.Children)
            {
                switch (item.Tag)
                {
                    // Each child id loads a config, with the element's passive flag ORed with the
                    // caller's.
                    case "指定ID": //指定ID
                        foreach (SecurityElement key in item.Children)
                        {
                            bool passiveLevel, extraLevel;
                            uint id =
                                Mono.Xml.MonoXmlUtils.ReadID(key, "id", out passiveLevel, out extraLevel);
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id,
                                assets, 0, passiveLevel || passive, true) as BattleEffectConfig);
                        }
                        break;
                    case "默认效果":
                        foreach (SecurityElement key in item.Children)
                        {
                            bool passiveLevel, extraLevel;
                            uint id =
                                Mono.Xml.MonoXmlUtils.ReadID(key, "id", out passiveLevel, out extraLevel);
                            DefaultEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id,
                                assets, 0, passiveLevel || passive, true) as BattleEffectConfig);
                        }
                        break;
                    case "概率":
                        _random.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "value", passive));
                        break;
                }
            }
        }
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            OddsEffect odds = new OddsEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            odds.Odds.AddRange(Random);
            // Appending one by one has the same result as AddRange: the order is kept and no
            // entries are removed or merged.
            foreach (BattleEffectConfig e in Effects)
            {
                odds.Effects.Add(e);
            }
            odds.DefaultEffects.AddRange(DefaultEffects);
            return odds;
        }
    }
}
