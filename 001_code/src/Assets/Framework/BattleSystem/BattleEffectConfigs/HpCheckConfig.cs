/*
 * Reads an HP check from XML and copies it onto an HpCheckEffect. The check has a level-scaled HP
 * factor, flags for greater-than and for including equality, a self-only flag and a list of effect
 * configs to check. The referenced effects are loaded through ConfigManager during parsing and
 * appended in document order.
 */
using System.Collections.Generic;
using System.Security;
using Mono.Xml;


namespace BattleSystem
{
    public class HpCheck : BattleEffectConfig.EffectConfigs
    {

        /// <summary>
        /// 只能检查自己
        /// </summary>
        public bool ToSelf
        {
            get { return _toSelf; }
        }

        /// <summary>
        /// 需要检查的效果
        /// </summary>
        public List<BattleEffectConfig> Effects
        {
            get { return _effects; }
        }

        /// <summary>
        /// 是否大于
        /// </summary>
        public bool More
        {
            get { return _more; }
        }

        /// <summary>
        /// 包含等于
        /// </summary>
        public bool Equal
        {
            get { return _isEqual; }
        }

        /// <summary>
        /// 生命系数
        /// </summary>
        public LevelVar<double> HpFactor
        {
            get { return _hpFactor; }
        }

        /// <summary>
        /// Readonly and filled only by parsing. Each 指定ID child adds one entry, so a repeated 指定ID
        /// element extends the list rather than replacing it.
        /// </summary>
        private readonly List<BattleEffectConfig> _effects = new List<BattleEffectConfig>();

        private bool _more = false;

        private LevelVar<double> _hpFactor = LevelVar<double>.ZERO;

        private bool _toSelf = false;

        private bool _isEqual = false;

        public HpCheck(HashSet<string> assets)
            : base(assets)
        {
        }

        public override void FromScript_mono(object script, bool passive)
        {
            var se = (SecurityElement)script;
            var parameter = se.SearchForChildByTag("脚本参数");
            foreach (SecurityElement ele in parameter.Children)
            {
                switch (ele.Tag)
                {
                    case "生命系数":
                        _hpFactor = MonoXmlUtils.ReadDoubleLevel(ele, "value",passive);
                        break;
                    case "是否大于":
                        _more = MonoXmlUtils.ReadBool(ele, "value");
                        break;
                    case "包含等于":
                        _isEqual = MonoXmlUtils.ReadBool(ele, "value");
                        break;
                    // ToSelf is read from the 效果对象 tag.
                    case "效果对象":
                        _toSelf = MonoXmlUtils.ReadBool(ele, "value");
                        break;
                    case "指定ID":
                        foreach (SecurityElement node in ele.Children)
                        {
                            bool passiveLevel;
                            bool extraLevel;
                            var id = MonoXmlUtils.ReadID(node, "id", out passiveLevel, out extraLevel);
                            // Loaded as passive when either the ID's own passive flag or this
                            // config's passive argument is set.
                            Effects.Add(ConfigManager.Instance.Get(ConfigManager.eConfigType.BattleEffectConfig, id, assets,0, passiveLevel ? true : passive) as BattleEffectConfig);
                        }
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            var inst = new HpCheckEffect(effect.ID, level, passiveLevel, extraLv , effect ,skillDB);
            inst.More = More;
            inst.IsEqual = Equal;
            // The factor is combined onto the instance's own HpFactor via Add instead of replacing
            // it.
            inst.HpFactor = inst.HpFactor.Add(_hpFactor);
            // Cover is forced to false for every instance built here, whatever the script says.
            inst.Cover = false;
            inst.ToSelf = ToSelf;
            // Entries are added one by one into the instance's list, so the instance does not
            // share this config's list object.
            foreach (var effectConfig in Effects)
            {
                inst.Effects.Add(effectConfig);
            }
            return inst;
        }
    }	
}
