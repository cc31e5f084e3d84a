/*
 * Parses a heal effect's settings from the config script: a scaling property with its factor,
 * extra property bonuses, fixed heal amounts and the rejuvenation settings. Most values are level
 * variables, read with the passive flag and resolved later by level. FromScript_mono must run
 * before CreateInstance, which hands the parsed state to each new HealEffect.
 */
using System.Collections.Generic;

namespace BattleSystem
{
    public class Heal : BattleEffectConfig.EffectConfigs
    {
        /// <summary>
        /// Stays Null until a 治疗属性 element appears. That element also sets the factor, and a
        /// repeated one overwrites both.
        /// </summary>
        private BattleRoleDef.eRoleProp _healProp = BattleRoleDef.eRoleProp.Null;
        private LevelVar<double> _healPropFactor = LevelVar<double>.ZERO;
        /// <summary>
        /// Gets one entry per 固定治疗 element, in document order, so several fixed amounts can
        /// coexist.
        /// </summary>
        private List<LevelVar<double>> _fixHeal = new List<LevelVar<double>>();
        private bool _ignoreRejuvenate = false;
        /// <summary>
        /// Defaults to a constant 1 when the script has no 回春系数 element.
        /// </summary>
        private LevelVar<double> _rejuvenateFactor = new ConstantLevelVar<double>(1);

        public List<HealEffect.ExtraPro> Extra { get; private set; }
        public LevelVar<double> RejuvenateFactor { get { return _rejuvenateFactor; } }
        public bool IgnoreRejuvenate { get { return _ignoreRejuvenate; } }
        public List<LevelVar<double>> FixHeal { get { return _fixHeal; } }
        public BattleRoleDef.eRoleProp HealProp { get { return _healProp; } }
        public LevelVar<double> HealPropFactor { get { return _healPropFactor; } }
        public Heal(HashSet<string> assets) : base(assets) { Extra = new List<HealEffect.ExtraPro>(); }
        public override void FromScript_mono(object script, bool passive)
        {
            System.Security.SecurityElement mono = (System.Security.SecurityElement)script;
            System.Security.SecurityElement argObject = mono.SearchForChildByTag("脚本参数");
            HealEffect.ExtraPro pro;
            foreach (System.Security.SecurityElement scriptObj in argObject.Children)
            {
                switch (scriptObj.Tag)
                {
                    case "治疗属性":
                        _healProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(scriptObj, "type", typeof(BattleRoleDef.eRoleProp));
                        _healPropFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "factor", passive);
                        break;

                    // Each child of this element becomes its own ExtraPro, holding one property
                    // and a factor list with one entry. For example, three children add three
                    // entries to Extra.
                    case "加成":
                        {
                            foreach (System.Security.SecurityElement item in scriptObj.Children)
                            {
                                pro = new HealEffect.ExtraPro();
                                pro.ExtraPropFactor = new List<LevelVar<double>>();
                                pro.ExtraProp = (BattleRoleDef.eRoleProp)Mono.Xml.MonoXmlUtils.ReadEnum(item, "type", typeof(BattleRoleDef.eRoleProp));
                                pro.ExtraPropFactor.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(item, "factor", passive));
                                Extra.Add(pro);
                            }
                        }
                        break;

                    case "固定治疗":
                        _fixHeal.Add(Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "value", passive));
                        break;

                    case "忽略回春":
                        _ignoreRejuvenate = Mono.Xml.MonoXmlUtils.ReadBool(scriptObj, "value");
                        break;

                    case "回春系数":
                        _rejuvenateFactor = Mono.Xml.MonoXmlUtils.ReadDoubleLevel(scriptObj, "value", passive);
                        break;
                }
            }
        }

        public override object CreateInstance(BattleEffectConfig effect, uint level, uint passiveLevel, uint extraLv, ConfigurableBehavior skillDB)
        {
            HealEffect newEffect = new HealEffect(effect.ID, level, passiveLevel, extraLv, effect, skillDB);
            newEffect.HealProp = HealProp;
            // HealPropFactor, each fixed heal and RejuvenateFactor pass through
            // GetSameNewObjLevelVar before they are handed over. The ExtraPro entries in Extra are
            // added to Pros as they are.
            newEffect.HealPropFactor = Mono.Xml.MonoXmlUtils.GetSameNewObjLevelVar<double>(HealPropFactor);
            for (int i = 0; i < _fixHeal.Count; i++)
            {
                newEffect.FixHeal.Add(Mono.Xml.MonoXmlUtils.GetSameNewObjLevelVar<double>(_fixHeal[i]));
            }
            newEffect.RejuvenateFactor = Mono.Xml.MonoXmlUtils.GetSameNewObjLevelVar<double>(RejuvenateFactor);
            newEffect.Pros.AddRange(Extra);
            return newEffect;
        }
    }
}
