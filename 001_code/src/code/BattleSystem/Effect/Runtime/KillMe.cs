/*
 * Reads a trigger area, a position mask, a faction, a level-scaled duration and a list of effect
 * configs from a script element, and applies them to each KillMeEffect that CreateInstance makes.
 * The instance receives an array copy of Effects taken at creation time.
 */
using System.Collections.Generic;
using System.Security;
namespace BattleSystem
{
    public class KillMe : BattleEffectConfig.EffectConfigs
    {
        public List<BattleEffectConfig> Effects;
        public Vector2f Range { get; private set; }
        public uint PosType { get; private set; }
        public uint Faction { get; private set; }
        public LevelVar<double> Duration { get; private set; }
        public KillMe(HashSet<string> assets) : base(assets)
        {
            Effects = new List<BattleEffectConfig>();
            // Duration starts at LevelVar ZERO, so CreateInstance adds nothing when the script has
            // no 持续时间 tag.
            Duration = LevelVar<double>.ZERO;
        }

        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement root = (System.Security.SecurityElement)script;
            SecurityElement parameter = root.SearchForChildByTag("脚本参数");
            foreach (SecurityElement child in parameter.Children)
            {
                switch (child.Tag)
                {
                case "触发条件":
                    // Range, the position mask and the faction all come from attributes of the
                    // same 触发条件 node. Without that tag they keep their default values.
                    Range = Mono.Xml.MonoXmlUtils.ReadVector(child, "范围");
                    PosType = Mono.Xml.MonoXmlUtils.ReadEnumMask(child, "站位", typeof(BattleRoleDef.eRolePosType));
                    Faction = Mono.Xml.MonoXmlUtils.ReadUint(child, "阵营");
                    break;
                case "持续时间":
                    Duration = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(child, "value", passive);
                    break;
                case "触发效果":
                    foreach (SecurityElement idNode in child.Children) {
                        bool passiveLevel;
                        bool extraLevel;
                        uint id = Mono.Xml.MonoXmlUtils.ReadID(idNode, "id", out passiveLevel, out extraLevel);
                        // Unlike the other config classes here, these IDs come from the 触发效果 tag
                        // and are requested with false as the last argument to Get. The passive
                        // flag is still ORed from the node and the caller.
                        Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, (passiveLevel || passive), false) as BattleEffectConfig);
                    }
                    break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            KillMeEffect instance = new KillMeEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // The result of Add is stored back, so the configured duration is added to whatever
            // DurationL the constructor set rather than replacing it.
            instance.DurationL = instance.DurationL.Add(Duration);
            instance.Range = Range;
            instance.PosType = PosType;
            instance.Faction = Faction;
            // ToArray takes a snapshot, so configs added to Effects later do not reach this
            // instance.
            instance.Effects = Effects.ToArray();
            return instance;
        }
    }
}
