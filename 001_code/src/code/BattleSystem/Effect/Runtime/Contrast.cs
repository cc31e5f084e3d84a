/*
 * Parses which role property to compare, a direction flag and a list of effect configs from a
 * script element, and passes all three to each ContrastEffect that CreateInstance creates. Parsing
 * fills this object's state once; each later creation only copies it.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class Contrast : BattleEffectConfig.EffectConfigs
    {
        public BattleRoleDef.eRoleProp Prop { get; private set; }
        public bool Bigger { get; private set; }
        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();
        public Contrast(HashSet<string> assets) : base(assets)
        {
            // Without 大于小于 or 对比属性 tags, the effect keeps Bigger false and Prop Null.
            Bigger = false;
            Prop = BattleRoleDef.eRoleProp.Null;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            // Each child is matched by its tag, so the three tags may come in any order. Unknown
            // tags are ignored.
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "指定ID":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // IDs resolve at level 0. The node's passive flag and the caller's are
                        // ORed, so one true value is enough to load the config as passive.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), true) as BattleEffectConfig);
                    }
                    break;
                case "对比属性":
                    // The value attribute is read as an eRoleProp. If the tag appears twice, the
                    // later value wins.
                    Prop = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(child, "value", typeof(BattleRoleDef.eRoleProp));
                    break;
                case "大于小于":
                    Bigger = Mono.Xml.MonoXmlUtils.ReadBool(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ContrastEffect instance = new ContrastEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The new effect holds the same config objects as this one, while Bigger and Prop are
            // plain copies.
            instance.Effects.AddRange(Effects);
            instance.Bigger = Bigger;
            instance.Prop = Prop;
            return instance;
        }
    }
}
