/*
 * Collects the effect configs named under 指定ID in a script element and gives them to each
 * DispelCounterEffect that CreateInstance builds. FromScript_mono must run first, or the effect
 * gets an empty list.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class DispelCounter : BattleEffectConfig.EffectConfigs
    {
        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();
        public DispelCounter(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                // 指定ID is the only tag read here; every other child of 脚本参数 is skipped.
                switch (child.Tag)
                {
                case "指定ID":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // Each ID node yields one entry at level 0, so three nodes give three
                        // configs in script order. The entry is passive when either the node or
                        // the caller is passive.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), true) as BattleEffectConfig);
                    }
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            DispelCounterEffect instance = new DispelCounterEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Shares the configs by reference rather than copying them.
            instance.Effects.AddRange(Effects);
            return instance;
        }
    }
}
