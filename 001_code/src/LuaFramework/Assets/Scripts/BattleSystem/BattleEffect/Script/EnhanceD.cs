/*
 * Reads an XML script-parameter block into settings for an effect that scales child damage and
 * heal effects, and copies those settings into a new EnhanceDEffect in CreateInstance.
 * FromScript_mono must run before CreateInstance; otherwise the instance gets the constructor and
 * field defaults: zero factors and limits, OpenLimit false, RageLess true and no child effects.
 * Level-dependent values stay as LevelVar here and are resolved by the instance when it starts, so
 * one config can serve any skill level.
 */
using System.Collections.Generic;
using System.Security;

namespace BattleSystem
{
    internal class EnhanceD : BattleEffectConfig.EffectConfigs
    {
        public bool OpenLimit { get; private set; }
        public LevelVar<double> Max { get; private set; }
        public LevelVar<double> Min { get; private set; }

        /// <summary>
        /// Id of another effect whose stack count on the caster adds to the damage factor, paired
        /// with OtherFactor and OtherClean.
        /// </summary>
        public LevelVar<uint> OtherId { get; private set; }

        public LevelVar<double> OtherFactor { get; private set; }
        public bool OtherClean { get; private set; }

        /// <summary>
        /// 持有带来的BattleEffect列表
        /// </summary>
        private readonly List<BattleEffectConfig> _effects =
            new List<BattleEffectConfig>();

        /// <summary>
        /// Child effect configs that the instance creates and scales; entries are appended while
        /// parsing, so repeated id lists accumulate.
        /// </summary>
        public List<BattleEffectConfig> Effects
        {
            get
            {
                return _effects;
            }
        }

        /// <summary>
        /// 伤害附加系数，在数值计算的时候影响处理HP降低的值，起作用的也就攻击，锐气恢复，附加HP，附加加速类的进攻型效果
        /// </summary>
        private LevelVar<double> _damageFactor = LevelVar<double>.ZERO;

        /// <summary>
        /// 伤害附加系数，在数值计算的时候影响处理HP降低的值，起作用的也就攻击，锐气恢复，附加HP，附加加速类的进攻型效果
        /// </summary>
        public LevelVar<double> DamageFactor
        {
            get
            {
                return _damageFactor;
            }
        }
        /// <summary>
        /// buff目标是否回怒
        /// </summary>
        private bool _rageLess = true;

        /// <summary>
        /// buff目标是否回怒
        /// </summary>
        public bool RageLess
        {
            get
            {
                return _rageLess;
            }
        }

        /// <summary>
        /// 构造函数
        /// </summary>
        public EnhanceD(HashSet<string> assets) : base(assets)
        {
            // Zero levels and a closed limit mean that an absent "系数范围" or "Buff系数" element leaves
            // clamping and buff scaling inactive in the instance.
            OpenLimit = false;
            OtherId = LevelVar<uint>.ZERO;
            OtherFactor = LevelVar<double>.ZERO;
            Max = LevelVar<double>.ZERO;
            Min = LevelVar<double>.ZERO;
        }

        /// <summary>
        /// 演出型skill脚本 
        /// </summary>
        /// <param name="script"></param>
        /// <param name="passive"></param>
        public override void FromScript_mono(object script, bool passive)
        {
            SecurityElement xml = (SecurityElement)script;
            SecurityElement child = xml.SearchForChildByTag("脚本参数");

            // Later elements overwrite the scalar settings, but every "指定ID" element appends to
            // Effects.
            foreach (SecurityElement item in child.Children)
            {
                switch (item.Tag)
                {
                    // Each child resolves a config by id; the element's own passive flag is ORed
                    // with the caller's, so a passive skill always loads its children as passive.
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
                    case "附加系数":
                        _damageFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "factor", passive);
                        break;
                    case "是否回怒":
                        _rageLess = Mono.Xml.MonoXmlUtils.ReadBool(item, "value");
                        break;
                    // The open flag and both bounds come from one element; the instance reads Max
                    // and Min only when OpenLimit is true.
                    case "系数范围":
                        OpenLimit = Mono.Xml.MonoXmlUtils.ReadBool(item, "open");
                        Max = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "max", passive);
                        Min = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "min", passive);
                        break;
                    // The instance multiplies the caster's count of effect OtherId by OtherFactor,
                    // adds it to the damage factor, and removes those effects when OtherClean is
                    // set.
                    case "Buff系数":
                        OtherId = Mono.Xml.MonoXmlUtils.ReadUintLevel(item, "Id", passive);
                        OtherFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "factor", passive);
                        OtherClean = Mono.Xml.MonoXmlUtils.ReadBool(item, "clean");
                        break;
                }
            }
        }

        public override object CreateInstance(
            BattleEffectConfig effect,
            uint level,
            uint passiveLevel,
            uint extraLv,
            ConfigurableBehavior skillDB)
        {
            EnhanceDEffect enhance = new EnhanceDEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            enhance.Effects.AddRange(Effects);
            // The instance's fields start at LevelVar ZERO, so Add combines the configured value
            // with that zero default rather than with earlier settings.
            enhance.DamageFactor = enhance.DamageFactor.Add(DamageFactor);
            enhance.RageLess = RageLess;
            enhance.Max = enhance.Max.Add(Max);
            enhance.Min = enhance.Min.Add(Min);
            enhance.OpenLimit = OpenLimit;
            enhance.OtherFactor = enhance.OtherFactor.Add(OtherFactor);
            enhance.OtherId = enhance.OtherId.Add(OtherId);
            enhance.OtherClean = OtherClean;
            return enhance;
        }
    }
}
