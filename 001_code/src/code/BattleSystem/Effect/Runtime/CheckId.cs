/*
 * Parses a trigger ID, a check-target flag and a list of effect configs from a script element,
 * then copies them onto each CheckIdEffect that CreateInstance builds. Values missing from the
 * script stay at their defaults: zero, false and an empty list.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class CheckId : BattleEffectConfig.EffectConfigs
    {
        public uint TriggerId { get; private set; }
        public bool CheckTarget { get; private set; }
        public List<BattleEffectConfig> Effects { get; private set; }

        public CheckId(HashSet<string> assets) : base(assets)
        {
            Effects = new List<BattleEffectConfig>();
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            // Children are matched by tag, so order does not matter. Tags other than the three
            // handled are skipped, and a repeated scalar tag keeps the last value read.
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "触发Id":
                    TriggerId = Mono.Xml.MonoXmlUtils.ReadUint(child, "value");
                    break;
                case "指定ID":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // For example, with passive false and the node marked passive, true is
                        // passed to Get. With both false, false is passed. Every ID node adds
                        // exactly one entry.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), true) as BattleEffectConfig);
                    }
                    break;
                case "检测目标":
                    CheckTarget = Mono.Xml.MonoXmlUtils.ReadBool(child, "value");
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            CheckIdEffect instance = new CheckIdEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            instance.TriggerId = TriggerId;
            // The new instance shares these config references. TriggerId and CheckTarget are plain
            // value copies.
            instance.Effects.AddRange(Effects);
            instance.CheckTarget = CheckTarget;
            return instance;
        }
    }
}
