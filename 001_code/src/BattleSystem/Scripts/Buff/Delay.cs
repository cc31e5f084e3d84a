/*
 * Stores a delay time and a list of effect configs, read from the "脚本参数" element and copied onto a
 * new DelayEffect by CreateInstance. Each listed ID is resolved through ConfigManager, keeping the
 * order in which the children appear.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    public class Delay : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Zero unless "延迟时间" sets it; read as a level-dependent double.
        /// </summary>
        private LevelVar<double> _delayTime = LevelVar<double>.ZERO;

        public LevelVar<double> DelayTime
        {
            get { return _delayTime; }
        }

        /// <summary>
        /// The reference is readonly, so parsing can only append to it. Calling FromScript_mono
        /// twice on one config lists the effects twice.
        /// </summary>
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();

        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }

        public Delay(HashSet<string> assets)
            : base(assets)
        {

        }

        public override void FromScript_mono(System.Object script, bool passive)
        {
            SecurityElement element = (SecurityElement)script;
            SecurityElement parmElement = element.SearchForChildByTag("脚本参数");
            foreach (SecurityElement type in parmElement.Children)
            {
                switch (type.Tag)
                {
                    case "指定ID":
                        {
                            foreach (SecurityElement effectElement in type.Children)
                            {
                                bool hasLv;
                                bool hasPass;
                                uint effectID = Mono.Xml.MonoXmlUtils.ReadID(effectElement, "id", out hasLv, out hasPass);
                                // An ID that carries a level forces passive = true for its lookup;
                                // otherwise the caller's flag is used.
                                Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, effectID, assets, 0, hasLv ? true : passive, true) as BattleEffectConfig);
                            }
                        }
                        break;
                    case "延迟时间":
                        {
                            _delayTime = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(type, "value", passive);
                        }
                        break;
                }
            }

        }

        /// <summary>
        /// The delay time is added onto the instance's own starting value. The effect configs are
        /// appended by reference in the same order.
        /// </summary>
        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new DelayEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            inst.DelayTime = inst.DelayTime.Add(this.DelayTime);
            foreach (var effectConfig in Effects)
            {
                inst.Effects.Add(effectConfig);
            }

            return inst;
        }
    }
}
