/*
 * Loads two lists of battle effect configs from the script's parameter element, one under the
 * "指定ID" tag and one under "闪避ID", and hands both to each CheckHitEffect it creates. Per the
 * type's summary, the effect decides hit or miss and runs the matching behavior path; the first
 * list goes to Effects and the second to DodgeEffects. Referenced configs are fetched through
 * ConfigManager during parsing, so they are resolved once here and every instance points at the
 * same config objects.
 */
using System.Collections.Generic;
using BattleSystem;
using Mono.Xml;
using System.Security;
namespace BattleSystem
{
    /// <summary>
    /// 判断是否命中，若未命中，执行调用behavior的CastError，命中则执行behavior的CastSuccess
    /// </summary>
    public class CheckHit : BattleEffectConfig.EffectConfigs
    {
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();
        public List<BattleEffectConfig> Effects
        {
            get
            {
                return _effects;
            }
        }

        public List<BattleEffectConfig> DodgeEffects { get; private set; }

        public CheckHit(HashSet<string> assets)
            : base(assets)
        {
            DodgeEffects = new List<BattleEffectConfig>();
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var securityElement = (SecurityElement) script;
            var se = securityElement.SearchForChildByTag("脚本参数");

            foreach (SecurityElement child in se.Children)
            {
                switch (child.Tag)
                {
                    case "指定ID":
                        foreach (SecurityElement element in child.Children)
                        {
                            // When ReadID sets otherAsset, the nested config is loaded with
                            // passive true whatever the caller passed. Otherwise the caller's flag
                            // is used.
                            uint exId = element.ReadID("id", out var otherAsset, out _);

                            // The as cast adds a null entry if the lookup returns something that
                            // is not a BattleEffectConfig.
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, exId,
                                assets, 0, otherAsset?true:passive,true) as BattleEffectConfig);
                        }
                        break;
                    case "闪避ID":
                        foreach (SecurityElement element in child.Children)
                        {
                            uint exId = element.ReadID("id", out var otherAsset, out _);

                            // Each child element adds one entry, so the lists keep script order
                            // and may hold the same id more than once.
                            DodgeEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, exId,
                                assets, 0, otherAsset?true:passive,true) as BattleEffectConfig);
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv,
            ConfigurableBehavior skillDB)
        {
            var instance = new CheckHitEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);

            // AddRange appends references into the instance's own lists, so the lists are separate
            // per instance while the configs inside them are shared.
            instance.Effects.AddRange(Effects);
            instance.DodgeEffects.AddRange(DodgeEffects);

            return instance;
        }
    }
}
