/*
 * Loads a mark mask and a list of effect configs from a script element and passes both to each
 * CheckMarkEffect that CreateInstance builds. If FromScript_mono has not run first, the effect
 * gets mask 0 and no configs.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class CheckMark : BattleEffectConfig.EffectConfigs
    {
        public uint MarkMask { get; private set; }
        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();
        public CheckMark(HashSet<string> assets) : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            // The script root must hold a 脚本参数 child. Only that child's direct children are
            // examined, and unknown tags are ignored.
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "指定ID":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // IDs are resolved at level 0, and the entry is marked passive when either
                        // the node or the caller is passive.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), true) as BattleEffectConfig);
                    }
                    break;
                case "判断标记":
                    // ReadIntMask turns the value attribute into a bit mask. A repeated 判断标记 tag
                    // overwrites the earlier mask instead of combining with it.
                    MarkMask = Mono.Xml.MonoXmlUtils.ReadIntMask(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            CheckMarkEffect instance = new CheckMarkEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The instance's list receives the same config references held here.
            instance.Effects.AddRange(Effects);
            instance.MarkMask = MarkMask;
            return instance;
        }
    }
}
