/*
 * Reads shield settings from a script XML element and turns them into ShieldEffect instances.
 * FromScript_mono fills the private fields from the children of the script-parameter element.
 * CreateInstance later adds those values onto a new ShieldEffect, so parsing must happen first or
 * the instance only gets the ZERO and Null defaults.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Shield : BattleEffectConfig.EffectConfigs
    {
        private LevelVar<double> _fixShield = LevelVar<double>.ZERO;
        private BattleRoleDef.eRoleProp _extraProp = BattleRoleDef.eRoleProp.Null;
        private LevelVar<double> _extraPropFactor = LevelVar<double>.ZERO;

        private LevelVar<uint> _allCount = LevelVar<uint>.ZERO;
        public LevelVar<uint> AllCount { get { return _allCount; } }
        public LevelVar<double> FixShield { get { return _fixShield; } }
        public BattleRoleDef.eRoleProp ExtraProp { get { return _extraProp; } }
        public LevelVar<double> ExtraPropFactor { get { return _extraPropFactor; } }

        public Shield(HashSet<string> assets) : base(assets) { }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            // Each child is matched by its tag, and unknown tags are skipped. If a tag appears
            // twice, the later one overwrites the earlier.
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "固定护盾":
                        _fixShield = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "value", passive);
                        break;

                    case "加成属性":
                        // The type attribute is parsed against eRoleProp and cast, and the factor
                        // is read from the same element, so both are set together.
                        _extraProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(scriptObj, "type", typeof(BattleRoleDef.eRoleProp));
                        _extraPropFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "factor", passive);
                        break;
                    case "次数":
                        _allCount = Mono.Xml.MonoXmlUtils.ReadUintLevel(scriptObj, "value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            ShieldEffect newEffect = new ShieldEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            // Configured values are combined with the instance's own values through Add and
            // assigned back, rather than replacing them.
            newEffect.FixShield = newEffect.FixShield.Add(_fixShield);
            newEffect.extraProp = ExtraProp;
            newEffect.ExtraPropFactor = newEffect.ExtraPropFactor.Add(ExtraPropFactor);
            // OR keeps any status bits the constructor already set and adds ShieldChange.
            newEffect.EffectStatusMask |= (uint)BattleDef.eEffectStatus.ShieldChange;
            newEffect.AllCount = newEffect.AllCount.Add(AllCount);
            return newEffect;
        }

    }
}
