/*
 * Resolves two lists of battle effect configs that the script references by id, one under 造成效果 and
 * one under 反馈效果. Both lists are passed to each TakeBackEffect it creates. The referenced configs
 * are fetched through ConfigManager while this config is being parsed, so FromScript_mono must
 * complete before CreateInstance has anything to hand over.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class TakeBack : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Filled from the 造成效果 children, in document order.
        /// </summary>
        private List<BattleEffectConfig> enemyEffects = new List<BattleEffectConfig>();
        /// <summary>
        /// Filled from the 反馈效果 children, in document order.
        /// </summary>
        private List<BattleEffectConfig> selfEffects = new List<BattleEffectConfig>();

        public List<BattleEffectConfig> EnemyEffects { get { return enemyEffects; } }
        public List<BattleEffectConfig> SelfEffects { get { return selfEffects; } }
        public TakeBack(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "造成效果":
                        {
                            foreach (System.Security.SecurityElement item in scriptObj.Children)
                            {
                                uint id = 0;
                                bool passiveLevelSign;
                                bool extraLevelSign;
                                // ReadID returns the id and sets two flags. When passiveLevelSign
                                // is set, the referenced config is requested in passive mode even
                                // if this one is not. Otherwise it takes this config's passive
                                // flag.
                                id = Mono.Xml.MonoXmlUtils.ReadID(item, "id", out passiveLevelSign, out extraLevelSign);
                                // The same assets set given to this config's constructor is passed
                                // on. Whatever the manager returns, after the as cast, is
                                // appended.
                                EnemyEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, passiveLevelSign ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;

                    case "反馈效果":
                        {
                            foreach (System.Security.SecurityElement item in scriptObj.Children)
                            {
                                uint id = 0;
                                bool passiveLevelSign;
                                bool extraLevelSign;
                                id = Mono.Xml.MonoXmlUtils.ReadID(item, "id", out passiveLevelSign, out extraLevelSign);
                                SelfEffects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets, 0, passiveLevelSign ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            TakeBackEffect newEffect = new TakeBackEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Only references are copied. Every created effect shares the config objects parsed
            // here.
            newEffect.EnemyEffects.AddRange(EnemyEffects);
            newEffect.SelfEffects.AddRange(SelfEffects);
            return newEffect;
        }

    }
}
